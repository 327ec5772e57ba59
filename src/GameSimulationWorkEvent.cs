/*
 * Decides whether a character's workday is bad, good or ordinary. Both thresholds come from the
 * "workday_scoring" spreadsheet table, looked up by job score and success level. A roll from 0 to
 * 99 below the bad threshold is a bad day, and one at or above 100 minus the good threshold is a
 * good day. Any other roll does nothing. A bad or good day sets activityScore, runs work scoring
 * and posts a status tagged with how the character feels about the job.
 */
using System;

public class GameSimulationWorkEvent : GameSimulationEventBase
{
    public int workCharacterID;

    public GameSimulationWorkEvent(System.DateTime eventTime, int characterID)
    {
        this.dateTime = eventTime;
        this.workCharacterID = characterID;
    }

    public override void ProcessEvent(GameState gameState)
    {
        Character character = gameState.GetCharacterByID(this.workCharacterID);
        if (character != null && gameState.DoesCharacterLiveInTown(this.workCharacterID))
        {
            CharacterScoring characterScoring = ActivityHelper.characterScoring;
            int jobScore = characterScoring.ScoreOccupation(character, character);
            int badDayThreshold = this.GetBadWorkdayThreshold(jobScore, character.Occupation.successLevel);
            if (gameState.IsCharacterInFirstCouple(character))
            {
                // A threshold of 0 means no roll can be below it, so characters in the first
                // couple never get a bad workday.
                badDayThreshold = 0;
            }
            // With a good threshold of 15 this is 85, so rolls 85 to 99 (15 of the 100 values) are
            // good; the bad check runs first and wins if the ranges overlap.
            int goodDayThreshold = 100 - this.GetGoodWorkdayThreshold(jobScore, character.Occupation.successLevel);
            int roll = UnityEngine.Random.Range(0, 100);
            if (roll < badDayThreshold)
            {
                this.HandleWorkDayUpdate(character, jobScore, true);
            }
            else if (roll >= goodDayThreshold)
            {
                this.HandleWorkDayUpdate(character, jobScore, false);
            }
        }
    }

    private void HandleWorkDayUpdate(Character character, int jobScore, bool isBadDay)
    {
        // The magnitude is 1 or 2 and is negated for a bad day, giving -2, -1, 1 or 2.
        int workdayScore = !Probabilities.ScoreWorkdayStrongly() ? 1 : 2;
        if (isBadDay)
        {
            workdayScore *= -1;
        }
        character.State.currentActivityTracking.activityScore = workdayScore;
        GameSimulationScoring.WorkUpdate(character, this.dateTime);
        SocialMediaPostingCriteria socialMediaPostingCriteria = new SocialMediaPostingCriteria();
        // Job scores outside -2 to 3 add no criterion.
        switch (jobScore)
        {
            case -2:
                socialMediaPostingCriteria.Add("hates_job");
                break;
            case -1:
                socialMediaPostingCriteria.Add("dislikes_job");
                break;
            case 0:
                socialMediaPostingCriteria.Add("indifferent_job");
                break;
            case 1:
                socialMediaPostingCriteria.Add("likes_job");
                break;
            case 2:
            case 3:
                socialMediaPostingCriteria.Add("loves_job");
                break;
        }
        int postIndex = GameTools.socialMediaPosting.PostWorkStatus(character, this.dateTime, socialMediaPostingCriteria, workdayScore);
        // The debug record is written only when a post was actually made.
        if (postIndex > -1)
        {
            SimulationDebug.WriteSocialPostForHour(character, this.dateTime.Hour, postIndex);
        }
    }

    /// <summary>
    /// Row 0 is skipped as a header, and column 0 of each row holds the job score. The columns then
    /// alternate good and bad per success level, so level 3 bad reads column 2 + (3 - 1) * 2 = 6.
    /// With no matching row the threshold is 0.
    /// </summary>
    private int GetWorkdayThreshold(int jobScore, int characterSuccessLevel, int startColumn)
    {
        SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("workday_scoring");
        int rowIndex = -1;
        for (int i = 1; i < table.arrayData.Length; i++)
        {
            if (int.Parse(table.arrayData[i][0]) == jobScore)
            {
                rowIndex = i;
                break;
            }
        }
        if (rowIndex >= 0)
        {
            return int.Parse(table.arrayData[rowIndex][startColumn + (characterSuccessLevel - 1) * 2]);
        }
        return 0;
    }

    private int GetGoodWorkdayThreshold(int jobScore, int characterSuccessLevel)
    {
        return this.GetWorkdayThreshold(jobScore, characterSuccessLevel, 1);
    }

    private int GetBadWorkdayThreshold(int jobScore, int characterSuccessLevel)
    {
        return this.GetWorkdayThreshold(jobScore, characterSuccessLevel, 2);
    }
}
