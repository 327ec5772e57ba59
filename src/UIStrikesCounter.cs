/*
 * Shows a row of strike icons: one lit for each strike held, the rest faded to 20% alpha, with the
 * count capped at the number of images. strikes is the current count and lastStrikes the count
 * last drawn. When they differ, UpdateStrikeUI animates the icon just gained and RemoveStrikeUI
 * the icon just lost. AddStrike defers its redraw and the onStrikeAdded callback until the strike
 * animation completes. ResetStrikes removes strikes one at a time in a coroutine, then calls its
 * callback.
 */
using System.Collections;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

public class UIStrikesCounter : MonoBehaviour
{
    public System.Action onStrikeAdded;
    public Image[] strikeImages;
    public AnimationPlayer strikeAnimation;

    private int strikes;
    private int lastStrikes;

    public string strikeSoundName = "love_negative_strike";
    public string removeStrikeSoundName = "rewards_heart_appear_positive";

    public void SetInitialStrikes(int amount)
    {
        strikes = amount;
        if (strikes > strikeImages.Length)
        {
            strikes = strikeImages.Length;
        }

        lastStrikes = strikes;

        SceneToolbox.SetActive(strikeAnimation.gameObject, false);
        UpdateStrikeUI();
    }

    public void AddStrike()
    {
        // Redrawing first sets lastStrikes to strikes, so after the increment exactly one icon
        // differs for the completion redraw to animate.
        UpdateStrikeUI();

        strikes++;
        // At the cap, strikes stays equal to lastStrikes, so no icon animates, although the
        // animation and sound still play.
        if (strikes > strikeImages.Length)
        {
            strikes = strikeImages.Length;
        }

        SceneToolbox.SetActive(strikeAnimation.gameObject, true);
        strikeAnimation.Play(AnimationDirection.Forward, OnMistakeAnimationComplete);

        MasterAudio.PlaySoundAndForget(strikeSoundName);
    }

    private void OnMistakeAnimationComplete(string animationName)
    {
        SceneToolbox.SetActive(strikeAnimation.gameObject, false);
        // Worked example: lastStrikes 1, strikes 2 draws icon 0 lit and icon 1 faded, then scales
        // icon 1 from zero and tints it white.
        UpdateStrikeUI();

        if (onStrikeAdded != null)
        {
            onStrikeAdded();
        }
    }

    public void ResetStrikes(System.Action onResetComplete)
    {
        StartCoroutine(ResetStrikesSequence(onResetComplete));
    }

    private IEnumerator ResetStrikesSequence(System.Action onResetComplete)
    {
        // Timing: a 1s pause, 0.5s per removed strike, then 0.5s; three strikes take 3s before the
        // callback.
        yield return new WaitForSeconds(1.0f);

        while (strikes > 0)
        {
            lastStrikes = strikes;
            strikes--;
            RemoveStrikeUI();

            yield return new WaitForSeconds(0.5f);
        }

        lastStrikes = strikes;

        yield return new WaitForSeconds(0.5f);

        if (onResetComplete != null)
        {
            onResetComplete();
        }
    }

    /// <summary>
    /// Worked example: lastStrikes 2, strikes 1 draws icons 0 and 1 lit, then pops icon 1 to 1.25
    /// scale and back while fading it.
    /// </summary>
    private void RemoveStrikeUI()
    {
        Color lostStrikeColour = Color.white;
        lostStrikeColour.a = 0.2f;

        for (int i = 0; i < strikeImages.Length; i++)
        {
            if (i < lastStrikes)
            {
                strikeImages[i].color = Color.white;
            }
            else
            {
                strikeImages[i].color = lostStrikeColour;
            }
        }

        if (lastStrikes != strikes)
        {
            strikeImages[strikes].color = Color.white;
            strikeImages[strikes].transform.localScale = SceneToolbox.UIVec3One();
            LeanTween.scale(strikeImages[strikes].gameObject, new Vector3(1.25f, 1.25f, 1f), 0.125f).setEase(LeanTweenType.easeOutQuad).setLoopPingPong(1);
            LeanTween.color(strikeImages[strikes].rectTransform, lostStrikeColour, 0.25f);

            MasterAudio.PlaySoundAndForget(removeStrikeSoundName);
        }
    }

    private void UpdateStrikeUI()
    {
        Color lostStrikeColour = Color.white;
        lostStrikeColour.a = 0.2f;

        for (int i = 0; i < strikeImages.Length; i++)
        {
            if (i < lastStrikes)
            {
                strikeImages[i].color = Color.white;
            }
            else
            {
                strikeImages[i].color = lostStrikeColour;
            }
        }

        if (lastStrikes != strikes)
        {
            strikeImages[strikes - 1].color = lostStrikeColour;
            strikeImages[strikes - 1].transform.localScale = SceneToolbox.UIVec3Zero();
            LeanTween.scale(strikeImages[strikes - 1].gameObject, SceneToolbox.UIVec3One(), 0.65f).setEase(LeanTweenType.easeOutElastic);
            LeanTween.color(strikeImages[strikes - 1].rectTransform, Color.white, 0.25f);
        }

        lastStrikes = strikes;
    }
}
