/*
 * Holds the game's debug switches as static fields shared across the code, and keeps them in
 * PlayerPrefs. Init loads each switch from a "debug_" key with its default, and Save writes the
 * same keys back and flushes them. Apply pushes the current values into tutorials, messaging,
 * audio, pricing, coins and progression. Start applies once and then sets hasStarted, which limits
 * the starting coin bonus to that first Apply. SetMiniGameDifficulty copies the debug difficulty
 * onto every couple's characters when running in debug outside the main scene.
 */
using UnityEngine;


public class GameDebug : MonoBehaviour
{
    /// <summary>
    /// Apply uses this to toggle the safe-zone display, so it must be assigned before Start runs.
    /// </summary>
    public TopDebugScreen debugScreen;

    #region Debug Settings
    public static bool enableTutorials = true;
    public static bool enableBlockingFollowUpMessages = true;

    public static bool showDebugOverlay = true;
    public static bool showSafeFrame = false;
    public static bool enableSFX = true;
    public static bool enableMusic = true;

    public static bool everythingIsFree = false;
    public static bool startWithCoinBonus = false;
    /// <summary>
    /// Added only when startWithCoinBonus is set, and cast to uint when added, so keep it
    /// non-negative.
    /// </summary>
    public static int startingBonusCoinAmount = 0;

    public static bool enableLiveFeedPosts = true;

    public static bool debugJobInterviews = false;
    public static bool skipEndOfDayAndWeekBlock = false;
    public static bool skipInitialStatup = false;
    public static bool skipPanicScenariosInChat = false;
    public static bool forcePanicScenariosInChat = false;
    public static bool skipTypeUnlocking = false;
    public static int miniGameDifficultyLevel = 1;
    /// <summary>
    /// This default must match the fallback passed to GetString in Init.
    /// </summary>
    public static string locationKey = "#location001";
    public static bool unlockEverything = false;
    public static bool replayScenes = false;
	public static bool skipAvatarCreation = false;

    /// <summary>
    /// An empty string means no config name is set.
    /// </summary>
    public static string configOnLoad = string.Empty;

    #endregion
    void Awake()
    {

    }
    // Use this for initialization
    void Start()
    {
        Apply();
        hasStarted = true;
    }

    public void Init() {
        // Each read falls back to the same default as the field initializer when the key was never
        // saved, so a fresh install matches the static defaults.
        enableTutorials = GetBool("debug_enableTutorials", true);
        enableBlockingFollowUpMessages = GetBool("debug_enableBlockingFollowUpMessages", true);
        showDebugOverlay = GetBool("debug_showDebugOverlay", true);
        showSafeFrame = GetBool("debug_showSafeFrame", false);
        enableSFX = GetBool("debug_enableSFX", true);
        enableMusic = GetBool("debug_enableMusic", true);
        everythingIsFree = GetBool("debug_everythingIsFree", false);
        startWithCoinBonus = GetBool("debug_startWithCoinBonus", false);
        startingBonusCoinAmount = GetInt("debug_startingBonusCoinAmount", 0);
        enableLiveFeedPosts = GetBool("debug_enableLiveFeedPosts", true);
        debugJobInterviews = GetBool("debug_debugJobInterviews", false);
        // The key names differ from the field names here and for skipInitialStatup. Save uses the
        // identical keys, so change both places together.
        skipEndOfDayAndWeekBlock = GetBool("debug_skipEndDayAndWeek", false);
        skipInitialStatup = GetBool("debug_skipInitialStartup", false);
        skipPanicScenariosInChat = GetBool("debug_skipPanicScenariosInChat", false);
        forcePanicScenariosInChat = GetBool("debug_forcePanicScenariosInChat", false);
        skipTypeUnlocking = GetBool("debug_skipTypeUnlocking", false);
        miniGameDifficultyLevel = GetInt("debug_miniGameDifficulty", 1);
        locationKey = GetString("debug_locationKey", "#location001");
        unlockEverything = GetBool("debug_unlockEverything", false);
        replayScenes = GetBool("debug_replayScenes", false);
        configOnLoad = GetString("debug_configOnLoad", string.Empty);
        skipAvatarCreation = GetBool("debug_skipAvatarCreation", false);
    }

    public void Save()
    {
        SetBool("debug_enableTutorials", enableTutorials);
        SetBool("debug_enableBlockingFollowUpMessages", enableBlockingFollowUpMessages);
        SetBool("debug_showDebugOverlay", showDebugOverlay);
        SetBool("debug_showSafeFrame", showSafeFrame);
        SetBool("debug_enableSFX", enableSFX);
        SetBool("debug_enableMusic", enableMusic);
        SetBool("debug_everythingIsFree", everythingIsFree);
        SetBool("debug_startWithCoinBonus", startWithCoinBonus);
        SetInt("debug_startingBonusCoinAmount", startingBonusCoinAmount);
        SetBool("debug_enableLiveFeedPosts", enableLiveFeedPosts);
        SetBool("debug_debugJobInterviews", debugJobInterviews);
        SetBool("debug_skipEndDayAndWeek", skipEndOfDayAndWeekBlock);
        SetBool("debug_skipInitialStartup", skipInitialStatup);
        SetBool("debug_skipPanicScenariosInChat", skipPanicScenariosInChat);
        SetBool("debug_forcePanicScenariosInChat", forcePanicScenariosInChat);
        SetBool("debug_skipTypeUnlocking", skipTypeUnlocking);
        SetInt("debug_miniGameDifficulty", miniGameDifficultyLevel);
        SetString("debug_locationKey", locationKey);
        SetBool("debug_unlockEverything", unlockEverything);
        SetBool("debug_replayScenes", replayScenes);
        SetString("debug_configOnLoad", configOnLoad);
        SetBool("debug_skipAvatarCreation", skipAvatarCreation);

        // Flushes the preference writes to disk now instead of waiting for the application to
        // quit.
        PlayerPrefs.Save();
    }

    public void Apply()
    {
        // The receiving classes hold suppression switches, so these flags are passed inverted.
        Tutorial.supressTutorials = !enableTutorials;
        PrivateMessageInbox.supressInactionMessageBlocking = !enableBlockingFollowUpMessages;

        debugScreen.ShowSafeZone(showSafeFrame);

        // mute & umute sfx bus
        if (Application.isPlaying)
        {
            // The SFX bus is muted or unmuted only while the application is playing; in edit mode
            // this step is skipped.
            if (!enableSFX)
            {
                DarkTonic.MasterAudio.MasterAudio.MuteBus("SFXBus");
            }
            else
            {
                DarkTonic.MasterAudio.MasterAudio.UnmuteBus("SFXBus", true);
            }
        }
        PriceHelper.isEverythingFree = everythingIsFree;

        // hasStarted is false only during the Apply call from Start, so later Apply calls never
        // add the bonus again. An amount of 500 adds 500 coins once, and the kitty pause button
        // refreshes its count.
        if (!hasStarted && startWithCoinBonus)
        {
            GameWorld.GameState.player.coins += (uint)startingBonusCoinAmount;

            if (Application.isPlaying) Top.Instance.kittyPauseButton.UpdateCoins(GameWorld.GameState.player.coins, true);
        }

        // This only ever sets these values; turning unlockEverything off again does not revert
        // them.
        if (unlockEverything)
        {
            GameWorld.GameState.player.progression.hasGiftShop = true;
            GameWorld.GameState.player.progression.loveJuiceLevel = 2;
        }
    }

    /// <summary>
    /// showDebugOverlay resets to true here, matching its field and Init default.
    /// startingBonusCoinAmount and locationKey are left unchanged.
    /// </summary>
    public void ResetToDefaults()
    {
        enableTutorials = true;
        enableBlockingFollowUpMessages = true;
        showDebugOverlay = true;
        showSafeFrame = false;
        enableSFX = true;
        enableMusic = true;
        everythingIsFree = false;
        startWithCoinBonus = false;
        enableLiveFeedPosts = true;
        debugJobInterviews = false;
        skipEndOfDayAndWeekBlock = false;
        skipInitialStatup = false;
        skipPanicScenariosInChat = false;
        forcePanicScenariosInChat = false;
        skipTypeUnlocking = false;
        miniGameDifficultyLevel = 1;
        unlockEverything = false;
        replayScenes = false;
        configOnLoad = string.Empty;
        skipAvatarCreation = false;
    }

    #region PlayerPrefs Helpers
    /// <summary>
    /// Booleans are stored as ints 1 or 0, and any stored value other than 1 reads back as false.
    /// </summary>
    public static bool GetBool(string key, bool defaultValue)
    {
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
    }

    public static void SetBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    public static int GetInt(string key, int defaultValue)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    public static string GetString(string key, string defaultValue)
    {
        return PlayerPrefs.GetString(key, defaultValue);
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }
    #endregion

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// This is static, so it stays true for the rest of the session once any GameDebug instance has
    /// started.
    /// </summary>
    public static bool hasStarted = false;
    int numberOfDebugClicks;
    float debugTimer;

    public static void SetMiniGameDifficulty()
    {
        //set the minigame level for both characters
        if (Top.Instance.isDebug && !Top.Instance.StartedFromMainScene)
        {
            Debug.Log("Using debug mini game difficulty of " + miniGameDifficultyLevel);
            var couples = GameWorld.GameState.couples;
            for (int i = 0; i < couples.Count; i++)
            {
                CharacterCouple couple = couples[i];
                // Both partners in every couple get the same level; difficulty 2 sets successLevel
                // to 2 on all of them.
                couple.character1.Occupation.successLevel = miniGameDifficultyLevel;
                couple.character2.Occupation.successLevel = miniGameDifficultyLevel;
            }
        }
    }
}
