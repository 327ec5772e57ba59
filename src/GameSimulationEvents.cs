/*
 * Defines the base for simulation events, each stamped with a time and applied to the game state
 * through ProcessEvent. It also defines a holder for one character's interaction outcome, which
 * tracks a judgement about a character and a judgement about an activity. Each judgement counts as
 * present only when its marker field is set, and Reset returns both to the absent state so the
 * holder can be reused.
 */
using System;

public abstract class GameSimulationEventBase
{
    public DateTime dateTime;

    public abstract void ProcessEvent(GameState gameState);
}

public class GameSimulationCharacterInteraction
{
    public class CharacterJudgement
    {
        public CharacterInfoCategory infoCategory;
        public string associatedKey = string.Empty;
        public int score;
    }

    public class ActivityJudgement
    {
        public string activityKey = string.Empty;
        public string associatedKey = string.Empty;
        public int score;
    }

    public int characterID;

    public GameSimulationCharacterInteraction.CharacterJudgement characterJudgement = new GameSimulationCharacterInteraction.CharacterJudgement();

    public GameSimulationCharacterInteraction.ActivityJudgement activityJudgement = new GameSimulationCharacterInteraction.ActivityJudgement();

    public void Reset()
    {
        this.characterID = 0;
        this.characterJudgement.infoCategory = CharacterInfoCategory.None;
        this.characterJudgement.associatedKey = string.Empty;
        this.characterJudgement.score = 0;
        this.activityJudgement.activityKey = string.Empty;
        this.activityJudgement.associatedKey = string.Empty;
        this.activityJudgement.score = 0;
    }

    public bool HasActivityJudgement()
    {
        // A null activity key and an empty one both count as no activity judgement.
        return !string.IsNullOrEmpty(this.activityJudgement.activityKey);
    }

    public bool HasCharacterJudgement()
    {
        // CharacterInfoCategory.None marks the character judgement as absent, and Reset restores
        // it.
        return this.characterJudgement.infoCategory != CharacterInfoCategory.None;
    }

    public bool HasAnyJudgement()
    {
        return this.HasActivityJudgement() || this.HasCharacterJudgement();
    }
}
