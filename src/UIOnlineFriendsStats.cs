/*
 * Shows the player's and a friend's promotion points and coins earned side by side, colouring each
 * pair by which value is higher.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIOnlineFriendsStats : MonoBehaviour 
{
	public TextMeshProUGUI yourPromotionPointsBestText;
	public TextMeshProUGUI otherPromotionPointsBestText;
    public TextMeshProUGUI yourCoinsEarnedBestText;
    public TextMeshProUGUI otherCoinsEarnedBestText;
	
    /// <summary>
    /// A stat missing from either dictionary counts as 0, so an absent key can still win or tie.
    /// </summary>
    public void Populate(OnlinePlayer yourOnlinePlayer, OnlinePlayer otherOnlinePlayer)
    {
        int yourPromotionPoints = 0;
        int otherPromotionPoints = 0;
        yourOnlinePlayer.statsDict.TryGetValue("promotion_points", out yourPromotionPoints);
        otherOnlinePlayer.statsDict.TryGetValue("promotion_points", out otherPromotionPoints);

        SetTextColor(yourPromotionPointsBestText, yourPromotionPoints, otherPromotionPointsBestText, otherPromotionPoints);

        int yourCoinsEarned = 0;
        int otherCoinsEarned = 0;
        yourOnlinePlayer.statsDict.TryGetValue("coins_earned", out yourCoinsEarned);
        otherOnlinePlayer.statsDict.TryGetValue("coins_earned", out otherCoinsEarned);

        SetTextColor(yourCoinsEarnedBestText, yourCoinsEarned, otherCoinsEarnedBestText, otherCoinsEarned);
    }

    /// <summary>
    /// The higher value turns green and the lower one red, and a tie turns both yellow. For
    /// example, 300 against 250 makes yours green and the other red.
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
