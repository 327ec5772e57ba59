/*
 * Drives one row of a status-testing panel: it holds a StatusUpdateScoringData record and lets the
 * user choose its subject by typing a key or stepping through a table, attach a detail key, and
 * adjust a score. Each change is written into that record, and then statusTestingScene is asked to
 * UpdateStatus. Populate must run first, because every other method reads scoringData. Subject
 * keys are checked against the spreadsheet "activities" or "places" table or the
 * CharacterInfoCategory enum, depending on scoringSubjectType, and a key that matches nothing
 * leaves the previous subject in place. currentItemNumber links typed keys and stepping.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class StatusTestingSubjectItem : MonoBehaviour
{
    public StatusTestingScene statusTestingScene;
    public RectTransform detailRegionRT;
    public Text contentText;
    public Text detailHeaderText;
    public InputField mainKeyInput;
    public InputField detailKeyInput;
    public Text detailPlaceholderText;
    public Text scoreText;
    public Toggle toggle;

    /// <summary>
    /// The record every handler edits; it stays null until Populate runs.
    /// </summary>
    private StatusUpdateScoringData scoringData;
    /// <summary>
    /// Zero-based position of the subject: the table row index minus one for activities and places,
    /// the enum value for judgements, and -1 for the 'home' location.
    /// </summary>
    private int currentItemNumber;

    /// <summary>
    /// Starts at 2 and is kept within -2 to 2, or within -2 to 3 for OtherActivity and Judgement
    /// subjects.
    /// </summary>
    private int score = 2;

    /// <summary>
    /// Hides the detail region, copies the current score into the record and shows the record's
    /// subject; if that subject matches no key, the content text is left as it was.
    /// </summary>
    public void Populate(StatusUpdateScoringData scoringData)
    {
        if (detailRegionRT != null)
        {
            SceneToolbox.SetActive(detailRegionRT.gameObject, false);
        }

        this.scoringData = scoringData;
        this.scoringData.score = score;

        UpdateContentText(scoringData.subject);
    }

    public void ScoreUpPressed()
    {
        int maxScoreForModel = 2;
        if (scoringData.scoringSubjectType == StatusUpdateScoringSubject.OtherActivity ||
            scoringData.scoringSubjectType == StatusUpdateScoringSubject.Judgement)
        {
            maxScoreForModel = 3;
        }

        // Example: for an Activity at 2, pressing up fails 3 <= 2 and nothing changes, while a
        // Judgement at 2 rises to 3.
        if (score + 1 <= maxScoreForModel)
        {
            score += 1;
            UpdateScore();
        }
    }

    public void ScoreDownPressed()
    {
        if (score - 1 >= -2)
        {
            score -= 1;
            UpdateScore();
        }
    }

    public void OnMainKeyChanged()
    {
        if (!string.IsNullOrEmpty(mainKeyInput.text))
        {
            // Keys get a '#' prefix, except location keys containing 'home' and judgement keys,
            // which are CharacterInfoCategory names; so 'park' becomes '#park', while 'home' stays
            // as typed.
            if (!mainKeyInput.text.StartsWith("#"))
            {
                bool updateText = true;
                if (scoringData.scoringSubjectType == StatusUpdateScoringSubject.Location &&
                    mainKeyInput.text.Contains("home"))
                {
                    updateText = false;
                }
                else if (scoringData.scoringSubjectType == StatusUpdateScoringSubject.Judgement)
                {
                    updateText = false;
                }

                if (updateText)
                {
                    mainKeyInput.text = "#" + mainKeyInput.text;
                }
            }

            UpdateContentText(mainKeyInput.text);
        }
    }

    public void OnDetailKeyChanged()
    {
        if (!string.IsNullOrEmpty(detailKeyInput.text))
        {
            if (!detailKeyInput.text.StartsWith("#"))
            {
                detailKeyInput.text = "#" + detailKeyInput.text;
            }

            UpdateDetailText(detailKeyInput.text);
        }
    }

    /// <summary>
    /// Records whether this row's data is used, then has the scene recompute the status.
    /// </summary>
    public void OnToggleChanged(bool enabled)
    {
        scoringData.useData = enabled;

        statusTestingScene.UpdateStatus();
    }

    void UpdateScore()
    {
        scoringData.score = score;
        scoreText.text = score.ToString();

        statusTestingScene.UpdateStatus();
    }

    /// <summary>
    /// Turning the row off also unchecks the toggle, so a disabled row is left unchecked.
    /// </summary>
    public void SetEnabled(bool enabled)
    {
        if (enabled == false)
        {
            toggle.isOn = false;
        }

        toggle.enabled = enabled;
    }

    void UpdateContentText(string newKey)
    {
        // Restored at the end when no branch accepts newKey.
        string oldSubject = scoringData.subject;

        bool updateContent = false;
        switch (scoringData.scoringSubjectType)
        {
            case StatusUpdateScoringSubject.Activity:
            case StatusUpdateScoringSubject.OtherActivity:
                SpreadsheetTable activitiesTable = SpreadsheetDatabase.Instance.GetTable("activities");
                SpreadsheetTableRow activityRow = activitiesTable.GetRowByKey(newKey);
                if (activityRow != null)
                {
                    updateContent = true;
                    contentText.text = GameText.GetString(newKey);
                    scoringData.subject = newKey;

                    // Column 3 of an activity row holds its tag, which decides whether a detail
                    // key applies: interest tags ask for an interest key, 'eating' asks for a food
                    // key, and any other tag hides the detail region.
                    string tag = activityRow.GetValueFromColumnIndex(3);
                    // Row index minus one, matching ChangeCurrentItem, which adds one back when it
                    // reads a row.
                    currentItemNumber = activitiesTable.GetRowIndexByKey(newKey) - 1;

                    if (ToolBox.StringCompare(tag, "interest-do") ||
                        ToolBox.StringCompare(tag, "interest-research"))
                    {
                        // This branch and the eating branch use detailRegionRT with the same null
                        // check used below.
                        if (detailRegionRT != null)
                        {
                            SceneToolbox.SetActive(detailRegionRT.gameObject, true);
                        }
                        detailPlaceholderText.text = "Enter #interestNameXX";
                        detailHeaderText.text = "Interest Key";
                    }
                    else if (ToolBox.StringCompare(tag, "eating"))
                    {
                        if (detailRegionRT != null)
                        {
                            SceneToolbox.SetActive(detailRegionRT.gameObject, true);
                        }
                        detailPlaceholderText.text = "e.g. British01";
                        detailHeaderText.text = "Food Key";
                    }
                    else if(detailRegionRT != null)
                    {
                        SceneToolbox.SetActive(detailRegionRT.gameObject, false);
                    }
                }
                break;

            case StatusUpdateScoringSubject.Location:
                SpreadsheetTable locationsTable = SpreadsheetDatabase.Instance.GetTable("places");
                SpreadsheetTableRow locationRow = locationsTable.GetRowByKey(newKey);

                if (locationRow != null)
                {
                    updateContent = true;
                    contentText.text = LocationHelper.GetLocationNameFromKey(newKey);
                    scoringData.subject = newKey;

                    currentItemNumber = locationsTable.GetRowIndexByKey(newKey) - 1;
                }
                else if (ToolBox.StringCompare(newKey, "home"))
                {
                    updateContent = true;
                    contentText.text = LocationHelper.GetLocationNameFromKey(newKey);
                    scoringData.subject = newKey;

                    currentItemNumber = -1;
                }
                break;

            case StatusUpdateScoringSubject.Judgement:
                try
                {
                    // Enum.Parse also accepts numeric strings, so IsDefined rejects numbers that
                    // have no named member; either failure is caught and leaves the subject
                    // unchanged. The stored subject is the enum's name, not the typed text.
                    CharacterInfoCategory category = (CharacterInfoCategory)Enum.Parse(typeof(CharacterInfoCategory), newKey);
                    if (!Enum.IsDefined(typeof(CharacterInfoCategory), category))
                    {
                        throw new ArgumentException(newKey);
                    }
                    contentText.text = category.ToString();
                    scoringData.subject = contentText.text;
                    currentItemNumber = (int)category;
                    updateContent = true;
                }
                catch
                {
                    updateContent = false;
                }
                break;
        }
        
        if(updateContent == true)
        {
            // A new subject drops any detail key that belonged to the old one.
            scoringData.associatedKey = string.Empty;
            statusTestingScene.UpdateStatus();
        }
        else
        {
            scoringData.subject = oldSubject;
        }
    }

    /// <summary>
    /// Applies a detail key to an activity subject: the key's GameText must not contain 'ERROR',
    /// and the current subject must still be an activities row. On success the key becomes
    /// associatedKey and its text replaces the content text. Otherwise UpdateContentText re-applies
    /// the current subject, which clears associatedKey and restores the subject's own text.
    /// </summary>
    void UpdateDetailText(string newDetailKey)
    {
        bool updateDetails = false;
        switch (scoringData.scoringSubjectType)
        {
            case StatusUpdateScoringSubject.Activity:
            case StatusUpdateScoringSubject.OtherActivity:
                SpreadsheetTable activitiesTable = SpreadsheetDatabase.Instance.GetTable("activities");
                SpreadsheetTableRow activityRow = activitiesTable.GetRowByKey(scoringData.subject);
                
                string detailText = GameText.GetString(newDetailKey);
                if (!detailText.Contains("ERROR") && activityRow != null)
                {
                    updateDetails = true;
                    string tag = activityRow.GetValueFromColumnIndex(3);

                    if (ToolBox.StringCompare(tag, "interest-do") ||
                        ToolBox.StringCompare(tag, "interest-research"))
                    {
                        scoringData.associatedKey = newDetailKey;
                        contentText.text = GameText.GetString(newDetailKey);
                    }
                    else if (ToolBox.StringCompare(tag, "eating"))
                    {
                        scoringData.associatedKey = newDetailKey;
                        contentText.text = GameText.GetString(newDetailKey);
                    }
                    else if (detailRegionRT != null)
                    {
                        SceneToolbox.SetActive(detailRegionRT.gameObject, false);
                    }
                }
                break;
        }

        if(updateDetails == true)
        {
            statusTestingScene.UpdateStatus();
        }
        else
        {
            UpdateContentText(scoringData.subject);
        }
    }

    /// <summary>
    /// Moves currentItemNumber by change, wraps it into the valid range and shows that item. For
    /// tables, positions 0 to Length - 2 map to arrayData rows 1 to Length - 1, so row 0 is never
    /// shown; with 10 rows, stepping back from 0 gives 8, which reads row 9.
    /// </summary>
    public void ChangeCurrentItem(int change)
    {
        currentItemNumber += change;
        switch (scoringData.scoringSubjectType)
        {
            case StatusUpdateScoringSubject.Activity:
            case StatusUpdateScoringSubject.OtherActivity:
                SpreadsheetTable activitiesTable = SpreadsheetDatabase.Instance.GetTable("activities");
                int maxIndex = activitiesTable.arrayData.Length - 2;
                if(currentItemNumber < 0)
                {
                    currentItemNumber = maxIndex;
                }
                else if(currentItemNumber > maxIndex)
                {
                    currentItemNumber = 0;
                }

                int row = currentItemNumber + 1;
                string[] rowData = activitiesTable.arrayData[row];
                UpdateContentText(rowData[0]);
                break;

            case StatusUpdateScoringSubject.Location:
                SpreadsheetTable locationsTable = SpreadsheetDatabase.Instance.GetTable("places");
                maxIndex = locationsTable.arrayData.Length - 2;
                if (currentItemNumber < 0)
                {
                    currentItemNumber = maxIndex;
                }
                else if (currentItemNumber > maxIndex)
                {
                    currentItemNumber = 0;
                }

                row = currentItemNumber + 1;
                rowData = locationsTable.arrayData[row];
                UpdateContentText(rowData[0]);
                break;

            case StatusUpdateScoringSubject.Judgement:
                // Judgement positions wrap over 0 to 20; a value with no named
                // CharacterInfoCategory member becomes a numeric string that UpdateContentText
                // rejects, so the subject stays as it was.
                maxIndex = 20;
                if (currentItemNumber < 0)
                {
                    currentItemNumber = maxIndex;
                }
                else if (currentItemNumber > maxIndex)
                {
                    currentItemNumber = 0;
                }


                UpdateContentText(((CharacterInfoCategory)currentItemNumber).ToString());
                break;
        }
    }
}
