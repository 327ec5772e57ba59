/*
 * Drives the spin button's power meter. Show makes the button visible and starts a ping-pong tween
 * that moves powerSlider from 0 to 1 over 0.9 seconds and back. Clicked hides the button's
 * visuals, pauses the meter and fades it out before deactivating the button. GetSpinPower reads
 * the slider, so after Clicked it returns the frozen value.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class WheelOfFortuneSpinButton : MonoBehaviour 
{
    public Image backgroundImage;
    public TextMeshProUGUI text;

    public Slider powerSlider;
    public CanvasGroup powerCanvasGroup;
    private LTDescr powerTween;

    //=========================================================================================

    public void Show()
    {
        SceneToolbox.SetActive(gameObject, true);
        backgroundImage.enabled = true;
        text.enabled = true;

        powerCanvasGroup.alpha = 1;

        // Cancels the previous tween so that repeated Show calls do not leave several tweens
        // writing to the slider.
        if(powerTween != null)
        {
            LeanTween.cancel(powerTween.uniqueId);
        }

        powerTween = LeanTween.value(0, 1, 0.9f);
        powerTween.setOnUpdate((float value) =>
        {
            powerSlider.value = value;
        });
        powerTween.setLoopPingPong();
        powerTween.setEaseInOutCubic();
    }

    public void Clicked()
    {
        backgroundImage.enabled = false;
        text.enabled = false;

        float slideValue = powerSlider.value;
        if(powerTween != null)
        {
            powerTween.pause();
        }

        // The fade starts after a 0.35 s delay and lasts 0.5 s, so the button is deactivated about
        // 0.85 s after the click.
        LTDescr fadeOutTween = TweenHelper.TweenAlpha(powerCanvasGroup, 1, 0, 0.5f);
        fadeOutTween.setOnComplete(() =>
        {
            SceneToolbox.SetActive(gameObject, false);
        });
        fadeOutTween.setDelay(0.35f);
    }

    public float GetSpinPower()
    {
        return powerSlider.value;
    }
}
