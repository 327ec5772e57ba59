/*
 * Keeps the opinions that one character holds about another (identified by characterID) and routes
 * updates through the owner's problem list. UpdateOpinion resolves which CharacterOpinion instance
 * to use: an opinion already tied to a problem wins, then a match in opinionList, then a new one.
 * The result is either reset or given the new delta depending on whether its problem was solved,
 * and worstValue and lastUpdated are then maintained for it. Normalize forwards to each opinion's
 * own 14-day expiry, and Find does lookups with a looser match on the associated string.
 */
using System;
using UnityEngine;
using FullSerializer;

/// <summary>
/// A named bucket of opinions.
/// </summary>
public class CharacterOpinionCategory
{
    public string name;
    public BetterList<CharacterOpinion> opinions = new BetterList<CharacterOpinion>();
}

public class CharacterOpinions
{
    /// <summary>
    /// FullSerializer serialises this private field because of fsProperty, so the target ID
    /// survives save and load.
    /// </summary>
    [fsProperty]
    private int characterID = 0;

    public BetterList<CharacterOpinion> opinionList = new BetterList<CharacterOpinion>();

    /// <summary>
    /// Must be set before UpdateOpinion creates opinions; otherwise new opinions get
    /// targetCharacterID 0.
    /// </summary>
    public void SetCharacterID(int id)
    {
        this.characterID = id;
    }


    public CharacterOpinion UpdateOpinion(Character opinionOwner, string groupName, OpinionType opinionType, float valueChange, DateTime dateTime)
    {
        return UpdateOpinion(opinionOwner, groupName, opinionType, string.Empty, valueChange, dateTime);
    }

    /// <summary>
    /// Returns the instance that was updated, which may be a problem's problemOpinion rather than a
    /// member of opinionList.
    /// </summary>
    public CharacterOpinion UpdateOpinion(Character opinionOwner, string groupName, OpinionType opinionType, string associatedString, float valueChange, DateTime dateTime)
    {
        CharacterProblem problemWithOpinionType = opinionOwner.Relationships.problems.GetProblemForOpinionType(opinionType, groupName, associatedString, false);

        CharacterOpinion theOpinion = null;

        if (problemWithOpinionType != null)
        {
            //this opinion is already part of a problem, so it will have a valid problemOpinion
            theOpinion = problemWithOpinionType.problemOpinion;
        }
        else
        {
            for (int i = 0; i < opinionList.size; ++i)
            {
                // Matching here requires the exact associated string; an empty string only matches
                // opinions whose associated string is also empty.
                if (this.opinionList[i].opinionType == opinionType && ToolBox.StringCompare(groupName, this.opinionList[i].group) && ToolBox.StringCompare(this.opinionList[i].associatedString, associatedString))
                {
                    theOpinion = this.opinionList[i];
                    break;
                }
            }

            if (theOpinion == null)
            {
                theOpinion = new CharacterOpinion(opinionType);
                theOpinion.associatedString = associatedString;
                theOpinion.group = groupName;
                theOpinion.targetCharacterID = this.characterID;

                // A second lookup with the last argument true; if it yields a problem, that
                // problem's problemOpinion replaces the newly built one, so the problem and this
                // list share a single instance.
                problemWithOpinionType = opinionOwner.Relationships.problems.GetProblemForOpinionType(opinionType, groupName, associatedString, true);

                //this opinion may not be valid - if this is not a linked problem opinion, so we need to make sure the real problem knows about this opinion its referencing
                if (problemWithOpinionType != null)
                {
                    theOpinion = problemWithOpinionType.problemOpinion;
                }

                // Don't add this opinion if it has been solved.

                bool hasProblemAlreadyBeenSolved = opinionOwner.Relationships.problems.HasProblemAlreadyBeenSolved(theOpinion);
                // A solved problem's opinion is only kept in the list if its type can come back as
                // a problem.
                if (!hasProblemAlreadyBeenSolved || theOpinion.CanReoccurAsProblem())
                {
                    opinionList.Add(theOpinion);
                }
                else
                {
                    problemWithOpinionType = opinionOwner.Relationships.problems.GetProblemForOpinionType(opinionType, groupName, associatedString, true);
                    theOpinion = problemWithOpinionType.problemOpinion;
                }


            }
        }

        // For solved, non-recurring opinions, any incoming delta is discarded and the history is
        // wiped instead.
        if (opinionOwner.Relationships.problems.HasProblemAlreadyBeenSolved(theOpinion) && !theOpinion.CanReoccurAsProblem())
        {
            theOpinion.Reset();
        }
        else
        {
            // A zero delta is not logged, but lastUpdated below is still moved to dateTime.
            if (valueChange != 0)
            {
                theOpinion.LogValueChange(valueChange, dateTime);
            }
        }

        // worstValue starts at 0, so it only records negative totals.
        if (theOpinion.value < theOpinion.worstValue)
        {
            theOpinion.worstValue = theOpinion.value;
        }

        theOpinion.lastUpdated = dateTime;

        return theOpinion;
    }

    public void Normalize(Character character, DateTime dateTime)
    {
        for (int i = 0; i < opinionList.size; ++i)
        {
            opinionList[i].Normalize(dateTime);
        }
    }

    public CharacterOpinion Find(string groupName, OpinionType opinionType)
    {
        return this.Find(groupName, opinionType, string.Empty);
    }

    /// <summary>
    /// Returns the first match in list order. An empty or null associatedString matches any
    /// associated string, unlike the exact match in UpdateOpinion.
    /// </summary>
    public CharacterOpinion Find(string groupName, OpinionType opinionType, string associatedString)
    {
        for (int i = 0; i < opinionList.size; ++i)
        {
            if (this.opinionList[i].opinionType == opinionType && ToolBox.StringCompare(this.opinionList[i].group, groupName))
            {
                if (!string.IsNullOrEmpty(associatedString) && !ToolBox.StringCompare(this.opinionList[i].associatedString, associatedString))
                {
                    continue;
                }
                return this.opinionList[i];
            }
        }

        return null;
    }
}
