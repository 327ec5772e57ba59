/*
 * Builds one row of an achievement testing list. Populate fills the labels from the "achievements"
 * spreadsheet row for a key and decides whether progress controls appear. The button methods then
 * change either the real linked stat or a local counter. Label updates and the hiding of controls
 * on unlock arrive through the player's achievement events, which Populate subscribes to and
 * OnDestroy unsubscribes from.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AchievementsTestingItem : MonoBehaviour
{
    public TextMeshProUGUI keyText;
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI progressText;

    public Button unlockButton;
    public Button progressDownButton;
    public Button progressUpButton;

    int current = 0;
    /// <summary>
    /// Stays -1 when the Target column doesn't parse as an integer.
    /// </summary>
    int target = -1;

    string associatedStatName;

    string key;

    public void Populate(string achievementKey)
    {
        key = achievementKey;

        SpreadsheetTable spreadsheet = SpreadsheetDatabase.Instance.GetTable("achievements");
        SpreadsheetTableRow row = spreadsheet.GetRowByKey(achievementKey);
        keyText.text = achievementKey;
        nameText.text = GameText.GetString(key);

        bool hasProgress = false;

        // A Target of "5" shows "0/5" and the up/down buttons; a blank or non-numeric value leaves
        // only the unlock button.
        if (int.TryParse(row.GetValueFromColumn("Target"), out target))
        {
            hasProgress = true;

            //set up displayed progress
            current = 0;

            associatedStatName = GameWorld.GameState.player.achievements.GetStatIDForAchievement(achievementKey);
            UpdateProgressText(current, target);
        }
        else
        {
            target = -1;
        }

        SceneToolbox.SetActive(unlockButton.gameObject, true);
        SceneToolbox.SetActive(progressDownButton.gameObject, hasProgress);
        SceneToolbox.SetActive(progressUpButton.gameObject, hasProgress);
        SceneToolbox.SetActive(progressText.gameObject, hasProgress);

        //Attach callback
        GameWorld.GameState.player.achievements.onAchievementUnlocked -= OnAchievementUnlocked;
        GameWorld.GameState.player.achievements.onAchievementProgressChanged -= OnAchievementUpdated;
        GameWorld.GameState.player.achievements.onAchievementUnlocked += OnAchievementUnlocked;
        GameWorld.GameState.player.achievements.onAchievementProgressChanged += OnAchievementUpdated;
    }

    private void OnDestroy()
    {
        GameWorld.GameState.player.achievements.onAchievementUnlocked -= OnAchievementUnlocked;
        GameWorld.GameState.player.achievements.onAchievementProgressChanged -= OnAchievementUpdated;
    }

    public void ProgressDownButton()
    {
        //we want to mess with the actual progress
        if (!string.IsNullOrEmpty(associatedStatName))
        {
            // With a linked stat the label is not changed here; it follows the achievement
            // system's progress event.
            GameWorld.GameState.stats.UpdateStat(associatedStatName, -1, null);
        }
        else //just messing about
        {
            current--;
            UpdateProgressText(current, target);
        }
    }

    public void ProgressUpButton()
    {
        //we want to mess with the actual progress
        if(!string.IsNullOrEmpty(associatedStatName))
        {
            GameWorld.GameState.stats.UpdateStat(associatedStatName, null);
        }
        else //just messing about
        {
            current++;
            UpdateProgressText(current, target);

            // Unlocks only on an exact match: with target 3, the third press unlocks.
            if (current == target)
            {
                GameWorld.GameState.player.achievements.UnlockAchievement(key);
            }
        }
            
    }

    public void UnlockButton()
    {
        GameWorld.GameState.player.achievements.UnlockAchievement(key);
    }

    private void OnAchievementUnlocked(string achievementKey)
    {
        // Events arrive for every achievement, so only this row's key is acted on.
        if(achievementKey.StringCompare(key))
        {
            SceneToolbox.SetActive(unlockButton.gameObject, false);
            SceneToolbox.SetActive(progressDownButton.gameObject, false);
            SceneToolbox.SetActive(progressUpButton.gameObject, false);
            SceneToolbox.SetActive(progressText.gameObject, false);
        }
    }

    /// <summary>
    /// These parameters hide the fields of the same names, so the event's values are shown and the
    /// local counter is left as it was.
    /// </summary>
    private void OnAchievementUpdated(string achievementKey, int current, int target)
    {
        if (achievementKey.StringCompare(key))
        {
            UpdateProgressText(current, target);
        }
    }

    private void UpdateProgressText(int current, int target)
    {
        progressText.text = string.Format("{0}/{1}", current, target);
    }
}
