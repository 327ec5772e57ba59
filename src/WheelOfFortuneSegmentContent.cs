/*
 * Shows a segment's icon and an optional coin label. SetCoins is virtual so that a subclass can
 * also react to the amount.
 */
using UnityEngine;
using TMPro;

public class WheelOfFortuneSegmentContent : MonoBehaviour
{
    public UIImage iconImage;
    public RectTransform coinsParentRT;
    public TextMeshProUGUI coinsText;

    //=========================================================================================

    public void SetIcon(string spriteName)
    {
        iconImage.ChangeSprite(spriteName);
    }

    public virtual void SetCoins(int amount)
    {
        // If coinsParentRT is unassigned the label is left untouched. Otherwise a positive amount
        // shows "+amount" (5 gives "+5") and zero or less hides it.
        if(coinsParentRT != null)
        {
            if(amount > 0)
            {
                SceneToolbox.SetActive(coinsParentRT.gameObject, true);
                coinsText.text = "+" + amount;
            }
            else
            {
                SceneToolbox.SetActive(coinsParentRT.gameObject, false);
            }
        }
    }
}
