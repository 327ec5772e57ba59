/*
 * A pachinko bin that reports balls entering its trigger to the game and shows a heart or
 * broken-heart icon. Populate moves its front images under the game's shared front object, and
 * ResetForEndOfGame puts them back. wasGoodBin records the state at Populate, so ResetForRound can
 * undo a ChangeToGoodBin made during the round.
 */
using UnityEngine;
using UnityEngine.UI;

public class PachinkoBin : MonoBehaviour
{
    [HideInInspector]
    public PachinkoGame game;

    public UIImage backingLightImage;
    public UIImage iconImage;
    public GameObject[] frontImagesArray;

    private bool wasGoodBin = false;
    public bool isGoodBin = true;

    public void Populate()
    {
        for (int i = 0; i < frontImagesArray.Length; ++i)
        {
            Vector3 worldPosition = frontImagesArray[i].transform.position;

            // Only the immediate parent's scale is folded in. With parent scale 2 and image scale
            // 0.5, the image gets scale 1 under binsFrontObject.
            Vector3 parentScale = frontImagesArray[i].transform.parent.localScale;
            Vector3 scale = new Vector3(parentScale.x * frontImagesArray[i].transform.localScale.x,
                parentScale.y * frontImagesArray[i].transform.localScale.y,
                1);

            SceneToolbox.SetParent(frontImagesArray[i], game.binsFrontObject);
            frontImagesArray[i].transform.position = worldPosition;
            frontImagesArray[i].transform.localScale = scale;
        }

        wasGoodBin = isGoodBin;
    }

    public void ResetForEndOfGame()
    {
        for (int i = 0; i < frontImagesArray.Length; ++i)
        {
            Vector3 worldPosition = frontImagesArray[i].transform.position;

            Vector3 parentScale = frontImagesArray[i].transform.parent.localScale;
            Vector3 binScale = this.transform.localScale;

            // Dividing by the bin's scale undoes Populate when the image returns under the bin.
            // With binsFrontObject at scale 1, image scale 1 and bin scale 2 give 0.5.
            Vector3 scale = new Vector3(parentScale.x * frontImagesArray[i].transform.localScale.x / binScale.x,
                parentScale.y * frontImagesArray[i].transform.localScale.y / binScale.y,
                1);

            SceneToolbox.SetParent(frontImagesArray[i], this.gameObject);
            frontImagesArray[i].transform.position = worldPosition;
            frontImagesArray[i].transform.localScale = scale;
        }
    }

    public void ResetForRound()
    {
        SetLightOn(false);

        // Only a bin turned good during the round reverts. Bins that started good stay good.
        if (!wasGoodBin && isGoodBin)
        {
            iconImage.ChangeSprite("heart_broken");
            iconImage.SetNativeSize();
            isGoodBin = false;
        }
    }

    public void ChangeToGoodBin()
    {
        if (!isGoodBin)
        {
            iconImage.ChangeSprite("heart");
            iconImage.SetNativeSize();
            isGoodBin = true;

            iconImage.transform.localScale = Vector3.zero;
            LTDescr tween = LeanTween.scale(iconImage.gameObject, Vector3.one, 0.5f);
            tween.setEase(LeanTweenType.easeOutBack);
            // easeOutBack with overshoot 2 makes the heart pop past full size before settling.
            tween.setOvershoot(2);
        }
    }

    public void SetLightOn(bool on)
    {
        if (on)
            backingLightImage.ChangeSprite("face_back_lit");
        else
            backingLightImage.ChangeSprite("face_back");
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        // Any 2D trigger entering the bin counts, whatever the collider belongs to.
        game.BallLandedInBin(this);
    }
}
