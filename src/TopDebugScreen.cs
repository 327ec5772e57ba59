/*
 * Runs the debug overlay. It switches one screen on and off and pauses the game while that screen
 * is open. In a scene whose root is a KittyvilleSceneRoot it pauses the game clock and remembers
 * whether the game was already paused. In other scenes it sets the global time scale. Each
 * sub-screen button hides everything, records the screen as current, shows it (filling it where
 * needed) and marks the overlay as open, so the next toggle closes that screen. A flag set by a
 * level change makes closing the overlay run a progression check. ShowMessage also flashes a timed
 * text message.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FullSerializer;
using TMPro;
using UnityEngine.SceneManagement;

public class TopDebugScreen : MonoBehaviour
{
    public UISimulationDebug simulationDebug;
    public UIRelationshipDebug relationshipDebug;
    public OpinionViewerDebug opinionViewerDebug;
    public LoadGameDebug loadGameDebug;
    public RunScenarioDebug runScenarioDebug;

    public RectTransform mainMenuRT;

    /// <summary>
    /// This screen is the one OnShowDebugPressed shows or hides.
    /// </summary>
    RectTransform currentScreenRT;

    bool showingDebug = false;

    /// <summary>
    /// Public so other debug components can set it, but not stored by Unity serialization.
    /// </summary>
    [System.NonSerialized]
    public bool debugPlayerLevelChanged = false;

    public SafeZone safeZone;
    public FPSCounter fpsCounter;

    public TextMeshProUGUI debugMessageText;

    public TMP_InputField savePathInput;

    /// <summary>
    /// This is captured only when the overlay opens, so closing it puts the game back in its
    /// earlier pause state.
    /// </summary>
    bool gameWasPaused;

    void Start()
    {
        // Everything starts hidden, with the main menu as current, so the first toggle opens the
        // main menu.
        HideAll();

        SceneToolbox.SetActive(fpsCounter.gameObject, false);
        currentScreenRT = mainMenuRT;

        SceneToolbox.SetActive(debugMessageText.gameObject, false);

        savePathInput.text = Application.persistentDataPath;
    }

    public void ShowSafeZone(bool show)
    {
        safeZone.ShowSafeZone(show);
    }

    public void OnShowDebugPressed()
    {
        // The as cast gives null in other scene types, which sends those scenes to the time-scale
        // branch.
        KittyvilleSceneRoot sceneRoot = Top.Instance.sceneRoot as KittyvilleSceneRoot;

        if (sceneRoot != null && showingDebug == false)
        {
            gameWasPaused = sceneRoot.gameSimulationController.IsPaused;
        }

        showingDebug = !showingDebug;

        SceneToolbox.SetActive(currentScreenRT.gameObject, showingDebug);

        // if debug is showing, stop the clock
        if (sceneRoot != null)
        {
            // Example: if the game was paused before opening, closing calls SetTimePaused(false ||
            // true) and the game stays paused.
            sceneRoot.uiKittyvilleOverlay.gameClock.SetTimePaused(showingDebug || gameWasPaused);

            if (!showingDebug && debugPlayerLevelChanged)
            {
                // The flag is cleared before the check, so the progression check runs once per
                // change.
                debugPlayerLevelChanged = false;

                sceneRoot.CheckProgression();
            }
        }
        else
        {
            if (showingDebug)
            {
                Time.timeScale = 0.0f;
            }
            else
            {
                Time.timeScale = 1.0f;
            }
        }
    }

    public void CloseButtonPressed()
    {
        // This toggles, so it closes only when the overlay is open.
        OnShowDebugPressed();
    }

    public void ScheduleTimelineDebugButtonPressed()
    {
        HideAll();

        currentScreenRT = simulationDebug.GetComponent<RectTransform>();

        SceneToolbox.SetActive(simulationDebug.gameObject, true);

        // The schedule screen is filled each time it opens.
        simulationDebug.Populate();

        showingDebug = true;
    }

    public void CharacterRelationshipsDebugButtonPressed()
    {
        HideAll();

        currentScreenRT = relationshipDebug.GetComponent<RectTransform>();

        SceneToolbox.SetActive(relationshipDebug.gameObject, true);

        showingDebug = true;
    }

    public void OpinionViewerDebugButtonPressed()
    {
        HideAll();

        currentScreenRT = opinionViewerDebug.GetComponent<RectTransform>();

        SceneToolbox.SetActive(opinionViewerDebug.gameObject, true);

        showingDebug = true;
    }

    public void LoadDebugButtonPressed()
    {
        HideAll();

        currentScreenRT = loadGameDebug.GetComponent<RectTransform>();

        SceneToolbox.SetActive(loadGameDebug.gameObject, true);

        loadGameDebug.Populate(false);

        showingDebug = true;
    }

    public void RunScenarioDebugButtonPressed()
    {
        HideAll();

        currentScreenRT = runScenarioDebug.GetComponent<RectTransform>();

        SceneToolbox.SetActive(runScenarioDebug.gameObject, true);

        runScenarioDebug.Populate();

        showingDebug = true;
    }

    public void NewConfigGameDebugButtonPressed()
    {
        HideAll();

        currentScreenRT = loadGameDebug.GetComponent<RectTransform>();

        SceneToolbox.SetActive(loadGameDebug.gameObject, true);

        // This opens the same screen as LoadDebugButtonPressed and differs only in the Populate
        // argument.
        loadGameDebug.Populate(true);

        showingDebug = true;
    }

    public void TestMiniGamesPressed()
    {
        HideAll();

        // The overlay may have stopped the global time scale, so it is restored before leaving.
        Time.timeScale = 1.0f;

        SceneManager.LoadScene("MiniGamesTesting");
    }

    public void TestAchievementsPressed()
    {
        HideAll();

        // The overlay may have stopped the global time scale, so it is restored before leaving.
        Time.timeScale = 1.0f;

        // The world is initialised and a new game started before the scene loads.
        GameWorld.Instance.Initialise();
        SimulationDebug.StartNewGame();

        SceneManager.LoadScene("AchievementsTesting");
    }

    public void ToggleFPSPressed()
    {
        SceneToolbox.SetActive(fpsCounter.gameObject, !fpsCounter.gameObject.activeSelf );
    }

    public void HideAll()
    {
        // Only the flag and the screens change here; the clock and the time scale keep their
        // current state.
        showingDebug = false;

        SceneToolbox.SetActive(mainMenuRT.gameObject, false);

        SceneToolbox.SetActive(simulationDebug.gameObject, false);
        SceneToolbox.SetActive(relationshipDebug.gameObject, false);
        SceneToolbox.SetActive(opinionViewerDebug.gameObject, false);
        SceneToolbox.SetActive(loadGameDebug.gameObject, false);
        SceneToolbox.SetActive(runScenarioDebug.gameObject, false);
    }

    public void ReturnToMainMenu()
    {
        HideAll();

        currentScreenRT = mainMenuRT;

        SceneToolbox.SetActive(mainMenuRT.gameObject, true);

        showingDebug = true;
    }

    public void ShowMessage(string message)
    {
        debugMessageText.text = message;
        SceneToolbox.SetActive(debugMessageText.gameObject, true);

        // This cancels an earlier flash that is still running, so a new message restarts the
        // timing.
        StopAllCoroutines();

        StartCoroutine(ShowMessageCoroutine());
       
    }

    /// <summary>
    /// The message shows for 1 second, then goes through three 0.5 s off / 0.5 s on cycles, and
    /// hides after 4 seconds in total. WaitForSeconds uses scaled time, so while Time.timeScale is
    /// 0 the flashing is held.
    /// </summary>
    IEnumerator ShowMessageCoroutine()
    {
        yield return new WaitForSeconds(1.0f);

        for (int flashes = 0; flashes < 3; flashes++)
        {
            SceneToolbox.SetActive(debugMessageText.gameObject, false);
            yield return new WaitForSeconds(0.5f);
            SceneToolbox.SetActive(debugMessageText.gameObject, true);
            yield return new WaitForSeconds(0.5f);
        }

        SceneToolbox.SetActive(debugMessageText.gameObject, false);
    }
}
