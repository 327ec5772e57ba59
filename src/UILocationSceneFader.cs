/*
 * Fades a full-screen canvas group to opaque over 0.75 seconds, then reveals the header, subtext
 * and continue prompt in turn. FadeOut fades it back to transparent over 0.5 seconds and
 * deactivates it. onFadeComplete fires both after the reveal sequence and after fade-out.
 */
using System;
using System.Collections;

using TMPro;

using UnityEngine.UI;
using UnityEngine;

public class UILocationSceneFader : MonoBehaviour
{
    public Action onFadeComplete;
    public Action onClickToContinue;

    public TextMeshProUGUI headerText;
    public TextMeshProUGUI subText;
    public TextMeshProUGUI continueText;

    public CanvasGroup faderCanvasGroup;

    private bool showTapToContinue;
    private bool canContinue;

    /// <summary>
    /// All three texts are hidden, and canContinue is cleared, so nothing shows until the fade-in
    /// completes.
    /// </summary>
    public void FadeIn(string headerStr = "", string subStr = "", bool tapToContinue = false)
    {
        SceneToolbox.SetActive(gameObject, true);
        SceneToolbox.SetActive(headerText.gameObject, false);
        SceneToolbox.SetActive(subText.gameObject, false);
        SceneToolbox.SetActive(continueText.gameObject, false);

        headerText.text = headerStr;
        subText.text = subStr;

        showTapToContinue = tapToContinue;
        canContinue = false;

        LTDescr fadeIn = TweenHelper.TweenAlpha(faderCanvasGroup, 0, 1, 0.75f);
        fadeIn.setOnComplete(OnFadeInComplete); // Opaque
    }

    public void FadeOut()
    {
        LTDescr fadeOut = TweenHelper.TweenAlpha(faderCanvasGroup, 1, 0, 0.5f);
        fadeOut.setOnComplete(OnFadeOutComplete);
    }

    // Bound to UI Callback
    public void Continue()
    {
        // Only accepted after the prompt has been visible for 0.15 seconds; the flag is cleared so
        // a second tap does nothing.
        if(canContinue)
        {
            SceneToolbox.SetActive(continueText.gameObject, false);
            canContinue = false;
            onClickToContinue?.Invoke();
        }
    }

    private void OnFadeInComplete()
    {
        StartCoroutine(ShowTextCoroutine());
    }

    private IEnumerator ShowTextCoroutine()
    {
        // Empty texts are skipped. With both texts and the prompt, onFadeComplete fires 0.45
        // seconds after the fade-in ends.
        if (!string.IsNullOrEmpty(headerText.text))
        {
            SceneToolbox.SetActive(headerText.gameObject, true);
            TweenHelper.TweenAlpha(headerText, 0f, 1f, 0.15f);
            yield return new WaitForSeconds(0.15f);
        }

        if (!string.IsNullOrEmpty(subText.text))
        {
            SceneToolbox.SetActive(subText.gameObject, true);
            TweenHelper.TweenAlpha(subText, 0f, 1f, 0.15f);
            yield return new WaitForSeconds(0.15f);
        }

        if (showTapToContinue)
        {
            SceneToolbox.SetActive(continueText.gameObject, true);
            yield return new WaitForSeconds(0.15f);
            canContinue = true;
        }

        onFadeComplete?.Invoke();
    }

    private void OnFadeOutComplete()
    {
        SceneToolbox.SetActive(gameObject, false);
        onFadeComplete?.Invoke();
    }
}
