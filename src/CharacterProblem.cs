using System;

/// <summary>
/// A problem a character has with an opinion (about a partner, a friend or themself), and the
/// actions taken about it. The first action, None, is recorded when the problem starts, so
/// GetLastActionTaken always has an answer.
/// </summary>
public class CharacterProblem
{
    public enum ProblemActionType
    {
        None,
        DoNothing,
        AdviceFollowed,
        AdviceFollowedByOtherCharacter,
        SpeakWithOtherCharacter,
        Inaction,
        CompromiseExpired,
        HypnotherapyScheduled,
        HypnotherapyApplied,
        HypnotherapyExpired,
        SalonScheduled,
        SalonUsed,
        ComingOutScheduled,
        ComingOutPassed,
        LoveJuice
    }

    /// <summary>
    /// One action: when it was taken, the problem's opinion value and the love score and
    /// relationship level at that moment, and whether the character has answered it yet.
    /// </summary>
    public class ProblemAction
    {
        public ProblemActionType actionType;
        public DateTime dateActionTaken;
        public float opinionValue;
        public int loveScore;
        public int relationshipLevel;
        public bool hasCharacterResponded;
    }

    public int problemId;
    public CharacterOpinion problemOpinion;
    public ProblemStatus problemStatus = ProblemStatus.Undiscovered;
    public DateTime problemStartDate;
    public bool wasPreviouslyAProblem;
    public bool hasCompromiseBeenMade;
    /// <summary>
    /// The opinion value when the last action changed the problem's status; the case file shows
    /// whether it has grown or shrunk since.
    /// </summary>
    public float opinionValueAtLastStatusChange;
    public BetterList<ProblemAction> actionsTaken = new BetterList<ProblemAction>();

    public CharacterProblem()
    {
    }

    /// <summary>
    /// A problem lasts while its opinion stays below 0.
    /// </summary>
    public bool isProblem
    {
        get { return problemOpinion != null && problemOpinion.value < 0f; }
    }

    public void ActionTaken(ProblemActionType actionType, int loveScore, int relationshipLevel, DateTime dateTime)
    {
        ProblemAction action = new ProblemAction();
        action.actionType = actionType;
        action.dateActionTaken = dateTime;
        action.opinionValue = problemOpinion.value;
        action.loveScore = loveScore;
        action.relationshipLevel = relationshipLevel;
        actionsTaken.Add(action);

        opinionValueAtLastStatusChange = problemOpinion.value;

        if (actionType == ProblemActionType.AdviceFollowed || actionType == ProblemActionType.AdviceFollowedByOtherCharacter)
        {
            hasCompromiseBeenMade = true;
        }
    }

    public ProblemAction GetLastActionTaken()
    {
        if (actionsTaken.size == 0)
        {
            return null;
        }

        return actionsTaken[actionsTaken.size - 1];
    }

    public ProblemAction GetLastActionTakenByPlayer()
    {
        for (int i = actionsTaken.size - 1; i >= 0; i--)
        {
            if (IsPlayerAction(actionsTaken[i].actionType))
            {
                return actionsTaken[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Advised on while the player's advice is the last action: after none, "do nothing", the character's inaction,
    /// an expired remedy or a coming out that passed, the problem waits for the player's action again (the office
    /// then asks the problem's action status, OfficeProblemsController's "actionProblem").
    /// </summary>
    public bool HasBeenAdvisedOn()
    {
        ProblemAction action = GetLastActionTaken();
        return action != null && IsPlayerAction(action.actionType) && action.actionType != ProblemActionType.DoNothing
            && action.actionType != ProblemActionType.ComingOutPassed;
    }

    /// <summary>
    /// Solved by the player when the problem is over and the player acted on it, either through
    /// an action on the problem or through advice the character still holds for it.
    /// </summary>
    public bool DidPlayerSolveProblem(Character character)
    {
        if (isProblem)
        {
            return false;
        }

        if (GetLastActionTakenByPlayer() != null)
        {
            return true;
        }

        BetterList<Advice> adviceList = character.State.adviceTracking.currentAdviceList;
        for (int i = 0; i < adviceList.size; i++)
        {
            if (adviceList[i].problemID == problemId)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 0..5: how many of the five severity thresholds the opinion has passed.
    /// </summary>
    public int GetProblemSeverityRating()
    {
        float size = Math.Abs(Math.Min(problemOpinion.value, 0f));
        int[] thresholds = new int[]
        {
            Thresholds.GetProblemSeverity1Threshold(), Thresholds.GetProblemSeverity2Threshold(),
            Thresholds.GetProblemSeverity3Threshold(), Thresholds.GetProblemSeverity4Threshold(),
            Thresholds.GetProblemSeverity5Threshold()
        };

        int rating = 0;
        for (int i = 0; i < thresholds.Length; i++)
        {
            if (size >= Math.Abs(thresholds[i]))
            {
                rating = i + 1;
            }
        }

        return rating;
    }

    /// <summary>
    /// Sort order for problem lists: undiscovered problems first, then the more severe first.
    /// </summary>
    public static int CompareUndiscoveredAndSeverity(CharacterProblem a, CharacterProblem b)
    {
        bool aUndiscovered = a.problemStatus == ProblemStatus.Undiscovered;
        bool bUndiscovered = b.problemStatus == ProblemStatus.Undiscovered;
        if (aUndiscovered != bUndiscovered)
        {
            return aUndiscovered ? -1 : 1;
        }

        return b.GetProblemSeverityRating().CompareTo(a.GetProblemSeverityRating());
    }

    private static bool IsPlayerAction(ProblemActionType actionType)
    {
        switch (actionType)
        {
            case ProblemActionType.None:
            case ProblemActionType.Inaction:
            case ProblemActionType.CompromiseExpired:
            case ProblemActionType.HypnotherapyExpired:
                return false;
            default:
                return true;
        }
    }
}
