using UnityEngine;
using TMPro;

/// <summary>
/// Shown by the title scene when the device save and an older cloud save both exist: it shows the
/// level and game date of each, and the one the player picks becomes the save the game starts
/// from. The other is dropped, so the title scene's StartGame then goes on without asking again.
/// </summary>
public class UITitleSceneSavePicker : MonoBehaviour
{
    public TextMeshProUGUI localSaveText;
    public TextMeshProUGUI cloudSaveText;

    private TitleSceneSaveManager saveManager;

    public void Populate(TitleSceneSaveManager titleSceneSaveManager)
    {
        saveManager = titleSceneSaveManager;

        SceneToolbox.SetActive(gameObject, true);

        localSaveText.text = GetSaveDescription(saveManager.mainSaveData);
        cloudSaveText.text = GetSaveDescription(saveManager.cloudSaveData);
    }

    public void LocalSaveChosen()
    {
        saveManager.cloudSaveData = null;
        SaveChosen();
    }

    public void CloudSaveChosen()
    {
        saveManager.mainSaveData = saveManager.cloudSaveData;
        saveManager.cloudSaveData = null;
        SaveChosen();
    }

    private void SaveChosen()
    {
        SceneToolbox.SetActive(gameObject, false);

        GetComponentInParent<TitleSceneRoot>().StartGame();
    }

    /// <summary>
    /// For example "Level 12, Tuesday 3 May 2016".
    /// </summary>
    private string GetSaveDescription(SaveData saveData)
    {
        return GameText.Hardcoded("Level ") + saveData.gameState.player.GetLevel() + ", "
            + saveData.gameState.gameTime.CurrentDateTime.ToString("dddd d MMMM yyyy");
    }
}
