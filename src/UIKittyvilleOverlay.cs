/*
 * Manages the HUD overlay that holds the game clock, social timeline and live feed. Populate fills
 * all three and decides the clock's paused state, while BringIn animates them onto the screen: the
 * clock slides up into place and the timeline slides in from the side. Hide removes the timeline
 * and feed and, when asked, the clock as well.
 */
using System.Collections;
using DarkTonic.MasterAudio;
using UnityEngine;

public class UIKittyvilleOverlay : MonoBehaviour
{
    public UIGameClock gameClock;
    public UISocialTimelineOverlay socialTimeline;
    public UILiveFeed liveFeed;

    public void BringIn(float delay)
    {
        SceneToolbox.SetActive(gameClock.gameObject, false);
        SceneToolbox.SetActive(socialTimeline.gameObject, false);
        SceneToolbox.SetActive(liveFeed.gameObject, false);

        // Everything is hidden first so nothing shows in its final position before the animation
        // begins.
        StartCoroutine(BringInSequence(delay));
    }

    private IEnumerator BringInSequence(float delay)
    {
        yield return new WaitForSeconds(0.25f);
        SceneToolbox.SetActive(gameClock.gameObject, true);
        SceneToolbox.SetActive(socialTimeline.gameObject, true);
        SceneToolbox.SetActive(liveFeed.gameObject, true);
        Vector3 clockPos = gameClock.transform.localPosition;
        // The clock starts 200 units below its saved position and tweens back up to it.
        gameClock.transform.localPosition += new Vector3(0,-200,0);
        // The coroutine has already waited 0.25 seconds, so that is taken off the delay; a delay
        // of 1 starts the tweens 0.75 seconds later, one second after BringIn.
        LeanTween.moveLocal(gameClock.gameObject, clockPos, 0.5f).setEase(LeanTweenType.easeOutQuad).setDelay(delay - 0.25f);

        // This saves the world position, but the start point is set in local space and the tween
        // then returns to the saved world point.
        Vector3 popoutPos = socialTimeline.transform.position;
        socialTimeline.transform.localPosition = new Vector3(75,0,0);
        LeanTween.move(socialTimeline.gameObject, popoutPos, 1.0f).setEase(LeanTweenType.easeOutQuad).setDelay(delay - 0.25f);

        MasterAudio.PlaySoundAndForget("frontend_hud_appear", 1, null, 0.25f);
    }

    public void Populate()
    {
        SceneToolbox.SetActive(gameObject, true);

        gameClock.Populate();
        socialTimeline.Populate();
        liveFeed.Populate();

        // If neither kitty feature is unlocked, the timeline and feed are hidden but the clock
        // stays visible.
        if (!GameWorld.GameState.player.progression.kittyFeedUnlocked && !GameWorld.GameState.player.progression.kittyBoxUnlocked)
        {
            Hide(false);
        }

        SetActiveAndInteractable(true, false);
    }

    /// <summary>
    /// The active flag only controls the clock's visibility. pauseClock true forces a pause;
    /// otherwise the clock pauses only when the simulation is blocked at the current hour and
    /// minute and the traffic cars are not moving.
    /// </summary>
    public void SetActiveAndInteractable(bool active, bool pauseClock = false)
    {
        if (pauseClock)
        {
            gameClock.SetTimePaused(pauseClock);
        }
        else
        {
            // The scene root has to be a KittyvilleSceneRoot for the simulation and traffic
            // lookups below to work.
            KittyvilleSceneRoot sceneRoot = Top.Instance.sceneRoot as KittyvilleSceneRoot;
            bool paused = sceneRoot.gameSimulationController.gameSimulation.IsSimulationBlockedAtTime(GameWorld.GameTime.CurrentHour, GameWorld.GameTime.CurrentDateTime.Minute);
            paused &= !sceneRoot.kittyvilleController.traffic.areCarsMoving;
            gameClock.SetTimePaused(paused);
        }

        SceneToolbox.SetActive(gameClock.gameObject, active);
    }

    /// <summary>
    /// The parameterless overload always leaves the clock showing.
    /// </summary>
    public void Hide()
    {
        Hide(false);
    }

    public void Hide(bool includeClock)
    {
        socialTimeline.Hide();
        liveFeed.Hide();

        if (includeClock)
        {
            SceneToolbox.SetActive(gameClock.gameObject, false);
        }
    }

}
