using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows both players' best-week stats side by side. A key missing on either side counts as 0.
/// </summary>
public class UIOnlineFriendsStats : MonoBehaviour 
{
	public TextMeshProUGUI yourPromotionPointsBestText;
	public TextMeshProUGUI otherPromotionPointsBestText;
    public TextMeshProUGUI yourCoinsEarnedBestText;
    public TextMeshProUGUI otherCoinsEarnedBestText;
	
    public void Populate(OnlinePlayer yourOnlinePlayer, OnlinePlayer otherOnlinePlayer)
    {
        int yourValue = 0;
        int otherValue = 0;
        yourOnlinePlayer.statsDict.TryGetValue("promotion_points", out yourValue);
        otherOnlinePlayer.statsDict.TryGetValue("promotion_points", out otherValue);

        SetTextColor(yourPromotionPointsBestText, yourValue, otherPromotionPointsBestText, otherValue);

        int yourValue2 = 0;
        int otherValue2 = 0;
        yourOnlinePlayer.statsDict.TryGetValue("coins_earned", out yourValue2);
        otherOnlinePlayer.statsDict.TryGetValue("coins_earned", out otherValue2);

        SetTextColor(yourCoinsEarnedBestText, yourValue2, otherCoinsEarnedBestText, otherValue2);
    }

    /// <summary>
    /// The higher value turns green and the lower turns red. Equal values, including both being 0,
    /// turn both yellow.
    /// </summary>
    void SetTextColor(TextMeshProUGUI yourText, int yourValue, TextMeshProUGUI otherText, int otherValue)
    {
        yourText.text = yourValue.ToString();
        otherText.text = otherValue.ToString();

        if (yourValue > otherValue)
        {
            yourText.color = Color.green;
            otherText.color = Color.red;
        }
        else if (otherValue > yourValue)
        {
            yourText.color = Color.red;
            otherText.color = Color.green;
        }
        else
        {
            yourText.color = Color.yellow;
            otherText.color = Color.yellow;
        }
    }
}
