/*
 * Shows a floating "+amount" popup. Spawn places it at a world position and raises it 60 local
 * units over 0.6 s while the text fades in. It then fades the whole group out and deactivates it,
 * so the object can be spawned again.
 */
using TMPro;
using UnityEngine;

public class PachinkoBonusCoin : MonoBehaviour
{
    public TextMeshProUGUI text;

	public void Populate(int amount)
    {
        text.text = "+" + amount;
    }

    public void Spawn(Vector3 position)
    {
        SceneToolbox.SetActive(gameObject, true);
        // The previous fade-out leaves the group at alpha 0, so reusing the popup needs this
        // reset.
        GetComponent<CanvasGroup>().alpha = 1f;

        transform.position = position;
        float endPos = gameObject.transform.localPosition.y + 60;
        LTDescr tween = LeanTween.moveLocalY(gameObject, endPos, 0.6f);
        tween.setEase(LeanTweenType.easeOutCubic);

        LTDescr textTween = TweenHelper.TweenAlpha(text, 0, 1, 0.3f);
        textTween.setEase(LeanTweenType.easeOutCubic);
        textTween.setOnComplete(OnTextTweenAlphaInComplete);
    }

    void OnTextTweenAlphaInComplete()
    {
        CanvasGroup cg = GetComponent<CanvasGroup>();
        LTDescr textTween = TweenHelper.TweenAlpha(cg, 1, 0, 0.3f);
        // Holds the fully visible popup for 0.35 s before the 0.3 s fade.
        textTween.setDelay(0.35f);
        textTween.setEase(LeanTweenType.easeInCubic);
        textTween.setOnComplete(OnTweenAlphaOutComplete);
    }

    void OnTweenAlphaOutComplete()
    {
        SceneToolbox.SetActive(gameObject, false);
    }


}
