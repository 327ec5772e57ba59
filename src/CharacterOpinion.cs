/*
 * Tracks one character's opinion on a single subject as a list of timestamped changes, with the
 * current value being their sum. LogValueChange appends a change and then trims the oldest entries
 * so the sum's magnitude stays within maxOpinionValue. Normalize drops entries that are 14 or more
 * days old. RecalculateValue re-sums the list after each of these edits, and it is the only place
 * value is set apart from Reset and the copy constructor. Equals compares the subject (target,
 * type, associated string, group) and ignores the value and the history. The last three predicates
 * sort OpinionType values into fixed sets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterOpinion
{
    /// <summary>
    /// One logged delta and when it happened; the list of these is the authoritative state, and
    /// value is derived from it.
    /// </summary>
    public struct OpinionChange
    {
        public float value;
        public DateTime dateTime;
    }
    /// <summary>
    /// Cap on the magnitude of value in either direction; LogValueChange trims history until
    /// |value| is no greater than this.
    /// </summary>
    public static float maxOpinionValue = 16f;

    /// <summary>
    /// Sum of every OpinionChange in opinionChanges, refreshed by RecalculateValue; it is not
    /// updated on its own when the list is edited directly.
    /// </summary>
    public float value
    {
        get;
        private set;
    }

    public int targetCharacterID = 0;
    public OpinionType opinionType = OpinionType.Chores;

    public string associatedString = string.Empty;

    public string group = string.Empty;

    /// <summary>
    /// Lowest value seen so far; it starts at 0, so it only moves once the opinion goes negative,
    /// and only Reset puts it back.
    /// </summary>
    public float worstValue = 0f;

    /// <summary>
    /// Kept oldest first: Add appends at the end and the top-up entry is inserted at index 0 with
    /// an older date, which Normalize's front-only scan relies on.
    /// </summary>
    public BetterList<OpinionChange> opinionChanges = new BetterList<OpinionChange>();

    public DateTime lastUpdated;

    /// <summary>
    /// Only the Chores constructor path fills this from Thresholds; other types keep 0 unless
    /// copied from another opinion.
    /// </summary>
    public float threshold;

    public CharacterOpinion() : this(OpinionType.Chores)
    {
        
    }

    public CharacterOpinion(OpinionType opinionType)
    {
        this.opinionType = opinionType;

        if (opinionType == OpinionType.Chores)
        {
            threshold = Thresholds.ChoresProblem();
        }
        
    }

    /// <summary>
    /// Copies the history entry by entry into this instance's own list; OpinionChange is a struct,
    /// so later edits to either list's entries do not affect the other.
    /// </summary>
    public CharacterOpinion(CharacterOpinion other)
    {
        this.targetCharacterID = other.targetCharacterID;
        this.opinionType = other.opinionType;
        this.associatedString = other.associatedString;
        this.group = other.group;
        this.value = other.value;
        this.worstValue = other.worstValue;
        this.lastUpdated = other.lastUpdated;
        this.opinionChanges.Clear();
        this.opinionChanges.AddRange(other.opinionChanges);
        this.threshold = other.threshold;
    }


    /// <summary>
    /// Two opinions are the same subject when target, type, associated string and group all match,
    /// even if their values and histories differ.
    /// </summary>
    public override bool Equals(object obj)
    {
        CharacterOpinion otherOpinion = obj as CharacterOpinion;

        if (otherOpinion != null && 
            this.targetCharacterID == otherOpinion.targetCharacterID &&
            this.opinionType == otherOpinion.opinionType &&
            this.associatedString == otherOpinion.associatedString &&
            this.group == otherOpinion.group)
        {
            return true;
        }

        return false;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    /// <summary>
    /// Records a delta, re-sums, and if the total now exceeds the cap, drops the oldest changes and
    /// tops the total back up to exactly the cap. Example with cap 16: history [5, 6, 4] totals 15,
    /// and adding 3 gives 18; removing the 5 leaves 13, so a +3 entry carrying the removed 5's date
    /// is inserted at the front, and the total becomes 16.
    /// </summary>
    public void LogValueChange(float changeValue, DateTime time)
    {
        OpinionChange change = new OpinionChange();
        change.value = changeValue;
        change.dateTime = time;
        opinionChanges.Add(change);

        RecalculateValue();

        // Uses the absolute value, so a strongly negative opinion is capped at -16 the same way.
        if (Mathf.Abs(value) > maxOpinionValue)
        {
            //the date of the value we're going to remove 
            DateTime removedValueTime = time;

            while ((Mathf.Abs(value) > maxOpinionValue))
            {
                // Remembers the date of the last entry removed so the top-up entry can take its
                // place chronologically.
                removedValueTime = opinionChanges[0].dateTime;

                opinionChanges.RemoveAt(0);

                RecalculateValue();
            }

            //if we're still under, but close to caping out...
            if (Mathf.Abs(value) < maxOpinionValue)
            {
                //...then we want to top up the value with this new data

                //first see how much we're short
                float missingValue = maxOpinionValue - Mathf.Abs(value);

                //then add in an opinion change to make up for it
                OpinionChange replacementValue = new OpinionChange();

                // The top-up takes the sign of the new change, not of the old total. A single +20
                // change empties the list in the loop and then comes back as one +16 entry.
                replacementValue.value = missingValue * Mathf.Sign(changeValue);
                replacementValue.dateTime = removedValueTime;

                opinionChanges.Insert(0, replacementValue);

                RecalculateValue();
            }
        }
    }

    /// <summary>
    /// Expires history older than 14 days relative to dateTime and re-sums only if something was
    /// removed, so value stays as it is otherwise.
    /// </summary>
    public void Normalize(DateTime dateTime)
    {
        bool removedValues = false;

        // Stops at the first entry younger than 14 days; newer entries behind an out-of-order
        // older one are not examined.
        while (opinionChanges.size > 0 && (dateTime - opinionChanges[0].dateTime).TotalDays >= 14.0)
        {
            removedValues = true;
            opinionChanges.RemoveAt(0);
        }

        if (removedValues)
        {
            RecalculateValue();
        }

    }

    /// <summary>
    /// Recomputes value from scratch as a plain sum; an empty list gives 0.
    /// </summary>
    public void RecalculateValue()
    {

        float opinionValue = 0f;

        for (int i = 0; i < opinionChanges.size; ++i)
        {
            opinionValue = opinionValue + opinionChanges[i].value;
        }

        value = opinionValue;
    }

    /// <summary>
    /// Clears the history and both the current and worst values, but leaves the subject fields and
    /// lastUpdated as they are.
    /// </summary>
    public void Reset()
    {

        opinionChanges.Clear();
        value = 0f;
        worstValue = 0f;
    }

    /// <summary>
    /// True for enum integer values 1 through 12 inclusive; 0 and anything above 12 are false.
    /// </summary>
    public bool IsJudgementOpinion()
    {
        int opinionTypeAsInt = (int)this.opinionType;
        if (opinionTypeAsInt > 0 && opinionTypeAsInt <= 12)
        {
            return true;
        }
        return false;
    }

    public bool CanBeInstantlyNormalized()
    {
        if (this.opinionType == OpinionType.EyeColour ||
            this.opinionType == OpinionType.HairColour ||
            this.opinionType == OpinionType.Hairstyle ||
            this.opinionType == OpinionType.Facial ||
            this.opinionType == OpinionType.Clothes ||
            this.opinionType == OpinionType.Occupation ||
            this.opinionType == OpinionType.Location ||
            this.opinionType == OpinionType.House ||
            this.opinionType == OpinionType.Work ||
            this.opinionType == OpinionType.InterestsWithFriends ||
            this.opinionType == OpinionType.InnerTypeNotRevealed)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A separate set from CanBeInstantlyNormalized: Occupation and Location are not here, while
    /// BadHabit, Sleep and MissedMeals are.
    /// </summary>
    public bool CanReoccurAsProblem()
    {
        if (this.opinionType == OpinionType.EyeColour ||
           this.opinionType == OpinionType.HairColour ||
           this.opinionType == OpinionType.Hairstyle ||
           this.opinionType == OpinionType.Facial ||
           this.opinionType == OpinionType.Clothes ||
           this.opinionType == OpinionType.House ||
           this.opinionType == OpinionType.Work ||
           this.opinionType == OpinionType.InterestsWithFriends ||
           this.opinionType == OpinionType.BadHabit ||
           this.opinionType == OpinionType.Sleep ||
           this.opinionType == OpinionType.MissedMeals)
        {
            return true;
        }
        return false;
    }
}
