/*
 * Provides quick debug actions: manual save and load, autosave load, new game, adding coins, and
 * raising the player level. Loads and new games hide the parent debug screen first. A level change
 * is flagged on that screen so the progression check runs when it closes.
 */
using UnityEngine;

public class TopQuickDebugMenu : MonoBehaviour
{

    public void SaveGame()
    {
        // Saves under the same name that LoadGame reads.
        SaveHelper.SaveGame("GameA_ManualSave", false);
    }

    public void LoadGame()
    {
        LoadGame(false);
    }

    public void LoadAutosave()
    {
        LoadGame(true);
    }

    void LoadGame(bool autoSave)
    {
        string saveFilename = autoSave ? SaveHelper.autoSaveFilename : "GameA_ManualSave";

        SaveData data;

        // The menu is hidden only when loading succeeds; on failure nothing changes.
        if (SaveHelper.LoadGame(saveFilename, out data))
        {
            HideDebugMenu();

            Top.Instance.LoadSaveData(data, true); 
        }
    }

    public void NewGame()
    {
        HideDebugMenu();
        Top.Instance.NewGame(true);
    }

    public void AddPlayerCoins(int value)
    {
        GameWorld.GameState.AddCoins(value, true);
        Top.Instance.UpdateCoins(true);
    }

    public void IncreasePlayerLevel()
    {
        int oldLevel = GameWorld.GameState.player.GetLevel();

        // This is the XP total needed for the next display level, so the update below sets the
        // total to exactly that amount. For example, a total of 450 with 600 required adds 150.
        int newLevel = GameWorld.GameState.player.GetLevelXP(GameWorld.GameState.player.GetDisplayLevel() + 1);

        GameWorld.GameState.player.UpdateXP(newLevel - GameWorld.GameState.player.xpTotal);

        int currentLevel = GameWorld.GameState.player.GetLevel();

        // Each level crossed is notified. Going from 3 to 5 notifies 4 and then 5.
        for (int i = oldLevel + 1; i <= currentLevel; i++)
        {
            GameWorld.GameState.player.progression.notificationsRequired.LevelUnlocked(i);
        }

        TopDebugScreen topDebugScreen = this.GetComponentInParent<TopDebugScreen>();

        topDebugScreen.debugPlayerLevelChanged = true;
    }

    public void ClearCloudSaves()
    {
        Debug.Log("Clear cloud save not supported on this platform");
    }

    void HideDebugMenu()
    {
        TopDebugScreen topDebugScreen = this.GetComponentInParent<TopDebugScreen>();
        topDebugScreen.HideAll();
    }
}
