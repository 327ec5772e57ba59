/*
 * Shows a row of round lights. Populate shows the first roundsToShow lights, switches on those up
 * to currentRound and hides the rest. It then pops the container in from zero scale over 0.25
 * seconds. When that tween ends, the current round's light starts pulsing its alpha in an endless
 * ping-pong.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGameRounds : MonoBehaviour
{
    public RectTransform uiParentRT;
    public GameObject[] lightsArray;
    public Image[] lightOnImageArray;
    /// <summary>
    /// Index of the light that pulses once the pop-in finishes; set to currentRound minus 1.
    /// </summary>
    private int currentRoundIndex;

    public void Populate(int roundsToShow, int currentRound)
    {
        SceneToolbox.SetActive(gameObject, true);

        if(currentRound > roundsToShow)
        {
            // Over-large values become roundsToShow. For example, roundsToShow 5 and
            // currentRound 7 give 5.
            currentRound = roundsToShow;
        }

        for(int i = 0; i < lightsArray.Length; ++i)
        {
            // Stops any pulse left from an earlier Populate on this light.
            LeanTween.cancel(lightOnImageArray[i].gameObject);

            if(i < roundsToShow)
            {
                SceneToolbox.SetActive(lightsArray[i], true);
                SceneToolbox.SetActive(lightOnImageArray[i].gameObject, i < currentRound);

                if(i < currentRound)
                {
                    // Restores full alpha, since a stopped pulse may have left the light partly
                    // faded.
                    lightOnImageArray[i].color = ToolBox.ColorAlpha(lightOnImageArray[i].color, 1.0f);
                }
            }
            else
            {
                SceneToolbox.SetActive(lightsArray[i], false);
            }
        }

        // For example, currentRound 3 pulses lightOnImageArray[2], the third light.
        currentRoundIndex = currentRound - 1;
        uiParentRT.localScale = SceneToolbox.UIVec3Zero();
        LeanTween.scale(uiParentRT.gameObject, SceneToolbox.UIVec3One(), 0.25f).setEase(LeanTweenType.easeOutBack).setOnComplete(AnimateCurrentRoundLight);
    }

    public void Hide()
    {
        SceneToolbox.SetActive(gameObject, false);
    }

    private void AnimateCurrentRoundLight()
    {
        LTDescr lightTween = LeanTween.alpha(lightOnImageArray[currentRoundIndex].rectTransform, 0.0f, 1.0f);
        lightTween.setLoopPingPong();
    }
}
