using System;

/// <summary>
/// The problems a character has: the current ones and the solved ones (kept so that a solved
/// problem is not raised again unless its opinion type can recur).
/// </summary>
public class CharacterProblems
{
    public BetterList<CharacterProblem> problemList = new BetterList<CharacterProblem>();
    public BetterList<CharacterProblem> solvedProblemsList = new BetterList<CharacterProblem>();

    public bool hasReportedWorrying;
    public int numberOfTimesWorriedToday;

    public CharacterProblems()
    {
    }

    /// <summary>
    /// Starts a problem for the opinion, recording a first None action with the love score and
    /// the level of the relationship with the opinion's target. A solved problem of a type that
    /// can recur comes back (wasPreviouslyAProblem); one that cannot gives null. An existing
    /// problem for the opinion is returned as it is.
    /// </summary>
    public CharacterProblem AddNewProblem(CharacterOpinion opinion, int loveScore, int targetRelationshipLevel, DateTime dateTime)
    {
        CharacterProblem problem = GetProblemForOpinion(opinion);
        if (problem != null)
        {
            return problem;
        }

        CharacterProblem solvedProblem = FindProblem(solvedProblemsList, opinion);
        if (solvedProblem != null)
        {
            if (!opinion.CanReoccurAsProblem())
            {
                return null;
            }

            solvedProblemsList.Remove(solvedProblem);
        }

        problem = new CharacterProblem();
        problem.problemId = GameWorld.GameState.GenerateID();
        problem.problemOpinion = opinion;
        problem.problemStatus = ProblemStatus.Undiscovered;
        problem.problemStartDate = dateTime;
        problem.wasPreviouslyAProblem = solvedProblem != null;
        problem.ActionTaken(CharacterProblem.ProblemActionType.None, loveScore, targetRelationshipLevel, dateTime);

        problemList.Add(problem);
        return problem;
    }

    /// <summary>
    /// Removes a current problem; a solved one moves to the solved list.
    /// </summary>
    public void RemoveProblem(CharacterProblem problem, bool solved)
    {
        problemList.Remove(problem);

        if (solved && !solvedProblemsList.Contains(problem))
        {
            solvedProblemsList.Add(problem);
        }
    }

    public void RemoveSolvedProblemOpinion(CharacterOpinion opinion)
    {
        for (int i = solvedProblemsList.size - 1; i >= 0; i--)
        {
            if (solvedProblemsList[i].problemOpinion.Equals(opinion))
            {
                solvedProblemsList.RemoveAt(i);
            }
        }
    }

    public bool HasProblemAlreadyBeenSolved(CharacterOpinion opinion)
    {
        return FindProblem(solvedProblemsList, opinion) != null;
    }

    public CharacterProblem GetProblemByID(int problemId)
    {
        for (int i = 0; i < problemList.size; i++)
        {
            if (problemList[i].problemId == problemId)
            {
                return problemList[i];
            }
        }

        return null;
    }

    public CharacterProblem GetProblemForOpinion(CharacterOpinion opinion)
    {
        return FindProblem(problemList, opinion);
    }

    public CharacterProblem GetProblemForOpinionType(OpinionType opinionType)
    {
        return GetProblemForOpinionType(opinionType, false);
    }

    /// <summary>
    /// The first problem of the type whatever its group; includeSolved also looks in the solved
    /// list when no current problem matches.
    /// </summary>
    public CharacterProblem GetProblemForOpinionType(OpinionType opinionType, bool includeSolved)
    {
        CharacterProblem problem = FindProblem(problemList, opinionType, null, null);
        if (problem == null && includeSolved)
        {
            problem = FindProblem(solvedProblemsList, opinionType, null, null);
        }

        return problem;
    }

    /// <summary>
    /// As above, within one opinion group; an empty associatedString matches any.
    /// </summary>
    public CharacterProblem GetProblemForOpinionType(OpinionType opinionType, string groupName, string associatedString, bool includeSolved)
    {
        CharacterProblem problem = FindProblem(problemList, opinionType, groupName ?? string.Empty, associatedString);
        if (problem == null && includeSolved)
        {
            problem = FindProblem(solvedProblemsList, opinionType, groupName ?? string.Empty, associatedString);
        }

        return problem;
    }

    public BetterList<CharacterProblem> GetCopyOfCurrentProblems()
    {
        BetterList<CharacterProblem> copy = new BetterList<CharacterProblem>();
        for (int i = 0; i < problemList.size; i++)
        {
            copy.Add(Cloner.DeepCopy(problemList[i]));
        }

        return copy;
    }

    /// <summary>
    /// Problems that are still problems and have not gone away unseen.
    /// </summary>
    public int GetNumberOfActiveProblems()
    {
        int count = 0;
        for (int i = 0; i < problemList.size; i++)
        {
            if (problemList[i].isProblem && problemList[i].problemStatus != ProblemStatus.Disappeared)
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Problems the player knows about and has not acted on yet.
    /// </summary>
    public int GetNumberOfUnadvisedProblems()
    {
        int count = 0;
        for (int i = 0; i < problemList.size; i++)
        {
            if (problemList[i].problemStatus == ProblemStatus.SharedWithPlayer && !problemList[i].HasBeenAdvisedOn())
            {
                count++;
            }
        }

        return count;
    }

    public int GetNumberOfUnknownProblems()
    {
        int count = 0;
        for (int i = 0; i < problemList.size; i++)
        {
            if (problemList[i].problemStatus == ProblemStatus.Undiscovered && problemList[i].isProblem)
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// The severity ratings of all current problems added up; the schedule turns it into hours
    /// of worrying.
    /// </summary>
    public int GetCombinedProblemSeverityRating()
    {
        int total = 0;
        for (int i = 0; i < problemList.size; i++)
        {
            if (problemList[i].isProblem)
            {
                total += problemList[i].GetProblemSeverityRating();
            }
        }

        return total;
    }

    /// <summary>
    /// Drops opinion changes older than the opinions keep (see CharacterOpinion.Normalize).
    /// </summary>
    public void Normalize(Character character, DateTime dateTime)
    {
        for (int i = 0; i < problemList.size; i++)
        {
            problemList[i].problemOpinion.Normalize(dateTime);
        }
    }

    private static CharacterProblem FindProblem(BetterList<CharacterProblem> list, CharacterOpinion opinion)
    {
        for (int i = 0; i < list.size; i++)
        {
            if (list[i].problemOpinion == opinion || list[i].problemOpinion.Equals(opinion))
            {
                return list[i];
            }
        }

        return null;
    }

    private static CharacterProblem FindProblem(BetterList<CharacterProblem> list, OpinionType opinionType, string groupName, string associatedString)
    {
        for (int i = 0; i < list.size; i++)
        {
            CharacterOpinion opinion = list[i].problemOpinion;
            if (opinion.opinionType != opinionType)
            {
                continue;
            }

            if (groupName != null && !ToolBox.StringCompare(opinion.group, groupName))
            {
                continue;
            }

            if (!string.IsNullOrEmpty(associatedString) && !ToolBox.StringCompare(opinion.associatedString, associatedString))
            {
                continue;
            }

            return list[i];
        }

        return null;
    }
}
