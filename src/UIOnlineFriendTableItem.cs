/*
 * One leaderboard row: Populate shows a player's online name, one-based rank, stat value and
 * picture and keeps the OnlinePlayer. Clicked then hands that player to the nearest parent
 * UIOnlineFriendLeaderboard to open the comparison view.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIOnlineFriendTableItem : MonoBehaviour 
{
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI rankText;
    public TextMeshProUGUI valueText;
    public UIImage backingImage;
    public RawImage pictureRawImage;

    OnlinePlayer onlinePlayer;

    public void Populate(OnlinePlayer player, int rank, int value)
    {
        onlinePlayer = player;

        nameText.text = player.onlineName;
        rankText.text = rank.ToString();
        valueText.text = value.ToString();
        pictureRawImage.texture = player.pictureTexture;
    }

    public void Clicked()
    {
        UIOnlineFriendLeaderboard parentLeaderboard = this.GetComponentInParent<UIOnlineFriendLeaderboard>();
        parentLeaderboard.ShowFriendComparison(onlinePlayer);
    }


}
