/*
 * Holds two scheduled simulation events that run when their time comes and write social feed
 * posts. The birthday event posts a character's birthday status. If that post succeeds, the
 * partner and then each friend comment on it, and each comment is pushed 5 to 10 minutes after the
 * one before. The chores event scores the character's new activity and posts that the planned
 * chores were cancelled, filling in the cancelled activity's wording from the activities
 * spreadsheet table. It then may add a critical comment and a chores-problem update from the
 * partner.
 */
using System;
using FullSerializer;
using UnityEngine;

/// <summary>
/// Simulation event responsible for characters making birthday posts/comments.
/// </summary>
public class GameSimulationBirthdayEvent : GameSimulationEventBase
{
    public int characterID;

    public GameSimulationBirthdayEvent(DateTime eventTime, int characterID)
    {
        this.dateTime = eventTime;
        this.characterID = characterID;
    }

    public override void ProcessEvent(GameState gameState)
    {
        var character = gameState.GetCharacterByID(this.characterID);
        if (character != null && gameState.DoesCharacterLiveInTown(this.characterID))
        {
            // The partner may be null. The code checks for this before the partner comments, so a
            // character without a partner still gets friend comments.
            var partner = gameState.GetCharacterByID(character.Relationships.partnerID);
            var criteria = new SocialMediaPostingCriteria();
            int postID = GameTools.socialMediaPosting.PostBirthdayStatus(
                character, this.dateTime, criteria, 2);

            // Only a returned post ID above -1 leads to comments, since every comment needs a post
            // to attach to.
            if (postID > -1)
            {
                float minutesOfDelayBeforeComment = UnityEngine.Random.Range(5f, 10f);
                // This changes the event's own dateTime, so the delays add up. Example: a post at
                // 12:00 gets a partner comment at about 12:07, and a friend comment about 5 to 10
                // minutes after that.
                this.dateTime += System.TimeSpan.FromMinutes(minutesOfDelayBeforeComment);
                // One criteria object is reused for all comments, so it is cleared each time
                // before "comment" is added.
                criteria.Clear();
                criteria.Add("comment");
                if (partner != null)
                {
                    // The partner's comment passes 2 in the last argument, where friends pass 1.
                    GameTools.socialMediaPosting.PostBirthdayComment(partner, postID, this.dateTime, criteria, 2);
                }
                // The count check skips fetching the relationship list when the character has no
                // friends.
                if (character.Relationships.GetNumberOfFriendRelationships() > 0)
                {
                    var relationshipList = character.Relationships.GetListOfRelationships();
                    for (int i = 0; i < relationshipList.Count; ++i)
                    {
                        // Only Friend relationships comment. A friend whose ID no longer resolves
                        // to a character is skipped.
                        if (relationshipList[i].relationshipType == CharacterRelationshipType.Friend)
                        {
                            var friend = gameState.GetCharacterByID(relationshipList[i].characterID);
                            if (friend != null)
                            {
                                minutesOfDelayBeforeComment = UnityEngine.Random.Range(5f, 10f);
                                this.dateTime += System.TimeSpan.FromMinutes(minutesOfDelayBeforeComment);
                                criteria.Clear();
                                criteria.Add("comment");
                                GameTools.socialMediaPosting.PostBirthdayComment(friend, postID, this.dateTime, criteria, 1);
                            }
                        }
                    }
                }
            }
        }
    }
}

/// <summary>
/// The event of a character who had chores planned posting a feed story about cancelled
/// chore plans due to a calendar event.
/// </summary>
public class GameSimulationChoresCancelledByPlayerEvent : GameSimulationEventBase
{
    public int characterID;
    /// <summary>
    /// The fsProperty attribute from FullSerializer makes these private fields part of the
    /// serialized event, so both activities survive a save and load.
    /// </summary>
    [fsProperty] private ScheduleActivity oldActivity;
    [fsProperty] private ScheduleActivity newActivity;

    public GameSimulationChoresCancelledByPlayerEvent(DateTime eventTime, int characterID, ScheduleActivity newActivity, ScheduleActivity oldActivity)
    {
        this.dateTime = eventTime;
        this.characterID = characterID;
        this.newActivity = newActivity;
        this.oldActivity = oldActivity;
    }

    public override void ProcessEvent(GameState gameState)
    {
        var character = gameState.GetCharacterByID(this.characterID);
        if (character != null && gameState.DoesCharacterLiveInTown(this.characterID))
        {
            // The score update uses the new activity that replaced the chores, not the old chores
            // activity.
            GameSimulationScoring.SoloActivityUpdate(character, this.newActivity, this.dateTime);
            this.MakeCancelledChoresPost(character);
        }
    }

    private int MakeCancelledChoresPost(Character character)
    {
        var criteria = new SocialMediaPostingCriteria();
        criteria.Add("chores_cancelled");
        // An office appointment adds the "appointment" criterion; any other replacement activity
        // adds "event".
        if (ToolBox.StringCompare(this.newActivity.activityKey, "#activityOfficeAppointment"))
        {
            criteria.Add("appointment");
        }
        else
        {
            criteria.Add("event");
        }
        int postId = GameTools.socialMediaPosting.PostCancelledChoresStatus(
            character, this.dateTime, criteria, (string text) => {
                // "@activity_pp" must be replaced before "@activity". Since "@activity" is a
                // prefix of it, the reverse order would leave a stray "_pp" in the text.
                text = text.Replace("@activity_pp", this.GetActivityString(this.oldActivity, true));
                text = text.Replace("@activity", this.GetActivityString(this.oldActivity, false));
                return text;
            });

        Character otherCharacter = GameWorld.GameState.GetCharacterByID(character.Relationships.partnerID);
        PartnerRelationship partnerRelationship = otherCharacter.Relationships.PartnerRelationship;
        CharacterOpinion domesticOpinion = partnerRelationship.opinions.Find("domestic", OpinionType.Chores);
        CharacterProblem choresProblem = otherCharacter.Relationships.problems.GetProblemForOpinionType(OpinionType.Chores);
        // The partner comments only when their domestic chores opinion is at or below its
        // threshold, or when they already have a chores problem.
        if ((domesticOpinion != null && domesticOpinion.value <= domesticOpinion.threshold) || choresProblem != null)
        {
            float minutesOfDelayBeforeComment = UnityEngine.Random.Range(10.0f, 12.0f);
            // The comment time is 10 to 12 minutes after the post and is kept in a local variable,
            // so the event's dateTime is not changed.
            DateTime dateTimeWithDelayedComment = this.dateTime + TimeSpan.FromMinutes(minutesOfDelayBeforeComment);
            var criteriaForComment = new SocialMediaPostingCriteria();
            criteriaForComment.Add("comment");
            GameTools.socialMediaPosting.PostChoresComment(otherCharacter, postId, dateTimeWithDelayedComment, criteriaForComment, -1);
            // The chores problem update uses the event time rather than the delayed comment time.
            GameSimulationScoring.ChoresProblemUpdate(otherCharacter, character, 1, this.dateTime);
        }
        return postId;
    }

    private string GetActivityString(ScheduleActivity activity, bool usePresentParticiple)
    {
        // Without a matching row, the raw activityKey is returned as the text.
        SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("activities");
        SpreadsheetTableRow row = table.GetRowByKey(activity.activityKey);
        if (row != null)
        {
            if (!string.IsNullOrEmpty(activity.associatedKey))
            {
                // Column 3 of the row decides how an activity with an associated key is worded.
                string associatedValue = row.GetValueFromColumnIndex(3);
                if (ToolBox.StringCompare(associatedValue, "interest-do"))
                {
                    return InterestOccupationHelper.GetActiveInterestString(activity.associatedKey, usePresentParticiple);
                }
                else if (ToolBox.StringCompare(associatedValue, "interest-research"))
                {
                    // Research-style activities use the normal activity string, with "@interest"
                    // replaced by the localized text of the associated key.
                    return ActivityHelper.GetActivityString(activity.activityKey, usePresentParticiple).Replace("@interest", GameText.GetString(activity.associatedKey));
                }
            }
            // This covers activities with no associated key and rows whose column 3 is neither
            // interest kind.
            return ActivityHelper.GetActivityString(activity.activityKey, usePresentParticiple);
        }
        return activity.activityKey;
    }
}
