/*
 * Runs a full-screen fader for a time-skip sequence. The overlay is faded in, the main and
 * inspection texts are faded in, a continue prompt is shown, and then the text and overlay are
 * faded out. FadeInCoroutine resets the skipped and waitingForInput flags, so it begins a
 * sequence. While SetButtonState has enabled skipping, the main button jumps to the finished look:
 * it stops this component's coroutines, cancels tweens, snaps the alphas and sets skipped so later
 * fade-ins snap too. After ShowContinueText, the same button instead acknowledges, clearing
 * WaitingForInput for whatever is polling it.
 */
using System.Collections;
using DarkTonic.MasterAudio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UITimeSkipOverlay : MonoBehaviour
{
    public CanvasGroup mainCanvasGroup;
    public CanvasGroup textCanvasGroup;
    public Button mainButton;

    public TextMeshProUGUI skipText;
    public TextMeshProUGUI faderDateText;
    public TextMeshProUGUI faderTimeText;
    public TextMeshProUGUI inspectionText;

    public UIClickToContinue clickToContinue;

    private bool canSkip;
    private bool skipped;
    private bool waitingForInput;
    /// <summary>
    /// Remembered so a skip restores the date and time texts to the visibility chosen in
    /// FadeInMainTextCoroutine.
    /// </summary>
    private bool dateAndTimeShown = true;

    public bool Skipped
    {
        get
        {
            return skipped;
        }
    }

    public bool WaitingForInput
    {
        get
        {
            return waitingForInput;
        }
    }

    /// <summary>
    /// Fades the main group in over 0.5s with every text hidden; the button stays disabled until
    /// SetButtonState turns it on.
    /// </summary>
    public IEnumerator FadeInCoroutine()
    {
        SceneToolbox.SetActive(gameObject, true);

        SceneToolbox.SetActive(clickToContinue.gameObject, false);
        skipped = false;
        waitingForInput = false;
        dateAndTimeShown = true;

        mainCanvasGroup.alpha = 0.0f;
        textCanvasGroup.alpha = 0.0f;

        float fadeInTime = 0.5f;

        LeanTween.alphaCanvas(mainCanvasGroup, 1.0f, fadeInTime);

        inspectionText.alpha = 0.0f;

        faderTimeText.alpha = 0.0f;
        faderDateText.alpha = 0.0f;

        mainButton.interactable = false;

        yield return new WaitForSeconds(fadeInTime);
    }

    public void SetMainText(string hoursLaterStr, string dateStr, string timeStr = "")
    {
        skipText.text = hoursLaterStr;
        faderDateText.text = dateStr;
        faderTimeText.text = timeStr;
    }

    /// <summary>
    /// canSkip mirrors interactable here, but ShowContinueText later clears it while the button
    /// stays usable, which switches what a press does.
    /// </summary>
    public void SetButtonState(bool on)
    {
        mainButton.interactable = on;
        canSkip = on;
    }

    public IEnumerator FadeInMainTextCoroutine(bool showDateAndTime)
    {
        dateAndTimeShown = showDateAndTime;

        // After a skip, the texts jump to their final alphas with no waiting.
        if (skipped)
        {
            textCanvasGroup.alpha = 1.0f;
            faderDateText.alpha = showDateAndTime ? 1 : 0;
            faderTimeText.alpha = showDateAndTime ? 1 : 0;
        }
        else
        {
            float fadeTime = 0.2f;

            LeanTween.alphaCanvas(textCanvasGroup, 1.0f, fadeTime);

            // Play a sound here.
            MasterAudio.PlaySound("ui_timeskip_major");

            // Skipped is checked again after each wait, because StopAllCoroutines only halts
            // coroutines started on this component; if one was started elsewhere, these checks cut
            // its remaining steps.
            if (!skipped)
            {
                yield return new WaitForSeconds(0.75f);
            }

            if (!skipped)
            {
                if (showDateAndTime)
                {
                    TweenHelper.TweenAlpha(faderDateText, 0f, 1f, fadeTime);
                    TweenHelper.TweenAlpha(faderTimeText, 0f, 1f, fadeTime);
                    yield return new WaitForSeconds(0.75f);
                }
            }
        }
    }

    public IEnumerator FadeInInspectionTextCoroutine(string text)
    {
        inspectionText.text = text;

        // As with the main text, a skip shows the inspection text at once.
        if (skipped)
        {
            inspectionText.alpha = 1.0f;
        }
        else
        {
            float fadeTime = 0.25f;

            TweenHelper.TweenAlpha(inspectionText, 0f, 1f, fadeTime);

            yield return new WaitForSeconds(fadeTime);
        }
    }

    public void ShowContinueText()
    {
        // From here a press acknowledges instead of skipping, because canSkip is false.
        canSkip = false;
        waitingForInput = true;
        SceneToolbox.SetActive(clickToContinue.gameObject, true);
    }

    public IEnumerator FadeOutTextCoroutine()
    {
        float fadeTime = 0.2f;
        LeanTween.alphaCanvas(textCanvasGroup, 0.0f, fadeTime);
        yield return new WaitForSeconds(fadeTime);
    }

    public IEnumerator FadeOutCoroutine()
    {
        float fadeTime = 0.4f;
        LeanTween.alphaCanvas(mainCanvasGroup, 0.0f, fadeTime);
        yield return new WaitForSeconds(fadeTime);

        // Deactivated only after the 0.4s fade has finished.
        SceneToolbox.SetActive(gameObject, false);
    }

    public void MainButtonPressed()
    {
        if (canSkip)
        {
            // Stop any coroutines and tweens and go straight to the end.
            StopAllCoroutines();
            LeanTween.cancel(mainCanvasGroup.gameObject);
            LeanTween.cancel(textCanvasGroup.gameObject);
            LeanTween.cancel(inspectionText.gameObject);
            LeanTween.cancel(faderTimeText.gameObject);
            LeanTween.cancel(faderDateText.gameObject);

            mainCanvasGroup.alpha = 1.0f;
            textCanvasGroup.alpha = 1.0f;
            faderTimeText.alpha = dateAndTimeShown ? 1.0f : 0.0f;
            faderDateText.alpha = dateAndTimeShown ? 1.0f : 0.0f;
            // Only an inspection text whose fade had started is forced to full, so one not yet
            // reached stays hidden.
            if (inspectionText.alpha != 0.0f)
            {
                inspectionText.alpha = 1.0f;
            }

            skipped = true;
        }
        else
        {
            // Acknowledging disables the button and hides the prompt; callers see it through
            // WaitingForInput turning false.
            mainButton.interactable = false;
            waitingForInput = false;
            SceneToolbox.SetActive(clickToContinue.gameObject, false);
        }
    }
}
