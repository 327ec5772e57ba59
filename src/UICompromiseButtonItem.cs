/*
 * Shows a compromise cost together with an emote icon that rates how good that cost is.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICompromiseButtonItem : MonoBehaviour
{
    public Text costText;

    [SerializeField] private UIImage iconImage = null;

    public void Populate(int cost)
    {
        SceneToolbox.SetActive(gameObject, true);
        costText.text = cost.ToString();
        
        // Starts at the worst emote and upgrades at each threshold reached, so the highest
        // threshold passed decides the emote. This relies on the thresholds rising from Bad to
        // VeryGood.
        string emoteText = "angry_2";
        if (cost >= Thresholds.BadLoveScore())
        {
            emoteText = "angry_1";
        }
        if (cost >= Thresholds.NormalLoveScore())
        {
            emoteText = "neutral";
        }
        if (cost >= Thresholds.GoodLoveScore())
        {
            emoteText = "happy_1";
        }
        if (cost >= Thresholds.VeryGoodLoveScore())
        {
            emoteText = "happy_2";
        }

        iconImage.ChangeSprite(emoteText);
    }

    public void Hide()
    {
        SceneToolbox.SetActive(gameObject, false);
    }
}
