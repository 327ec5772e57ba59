/*
 * Shows a line of text in a bubble whose tail sprite marks it as spoken or as a thought. Speech
 * and Thought differ only in which tail sprite name they apply; both then activate the bubble
 * through ShowBubble, with the pop-in on by default in the one-argument forms.
 */
using TMPro;
using UnityEngine;

public class UISpeechBubble : MonoBehaviour
{
    public TextMeshProUGUI speechText;
    public UIImage tailImage;

    public string nameIdentifier = "client";

    public string speechTailSpriteName = "speech_tail";
    public string thoughtTailSpriteName = "thought_tail";

    public void Hide()
    {
        SceneToolbox.SetActive(this.gameObject, false);
    }

    public void Speech(string text)
    {
        Speech(text, true);
    }

    public void Speech(string text, bool animate)
    {
        speechText.text = text;
        // Both sprite names are fields that can be set per instance, so each bubble can use its
        // own tail art.
        tailImage.ChangeSprite(speechTailSpriteName);
        ShowBubble(animate);
    }

    public void Thought(string text)
    {
        Thought(text, true);
    }

    public void Thought(string text, bool animate)
    {
        speechText.text = text;
        tailImage.ChangeSprite(thoughtTailSpriteName);
        ShowBubble(animate);
    }

    /// <summary>
    /// When animate is true the bubble pops in from scale zero over 0.5 seconds; otherwise it appears at full scale.
    /// Any earlier tween is cancelled first.
    /// </summary>
    private void ShowBubble(bool animate)
    {
        SceneToolbox.SetActive(this.gameObject, true);

        // Cancelling also matters when not animating: otherwise a pop-in still running would keep
        // changing the scale after it is set to full size.
        LeanTween.cancel(this.gameObject);
        if (!animate)
        {
            this.transform.localScale = SceneToolbox.UIVec3One();
            return;
        }
        this.transform.localScale = SceneToolbox.UIVec3Zero();
        LTDescr tween = LeanTween.scale(this.gameObject, SceneToolbox.UIVec3One(), 0.5f);
        tween.setEase(LeanTweenType.easeOutBack);
    }
}
