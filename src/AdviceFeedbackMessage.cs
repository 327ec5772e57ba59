/*
 * Builds a private message in which a character reports back on advice about a problem. Create
 * runs once when the message is raised. It picks the subject character, reads the relationship
 * level, and snapshots the problem, its last action, the advice and both partners' shift types
 * into serialized fields. The first GetText call turns those snapshots into dialogue text and
 * keeps it in cachedText, so the wording follows the stored copies rather than the live problem.
 */
using System;
using System.Text;
using FullSerializer;
using UnityEngine;

public class AdviceFeedbackMessage : PrivateSubjectMessage {
    public int relationshipLevel;

    /// <summary>
    /// Fields marked fsProperty are private but are still written by FullSerializer, so the
    /// snapshot survives a save and load.
    /// </summary>
    [fsProperty]
    bool problemGotBetter;
    [fsProperty]
    bool problemGotWorse;
    [fsProperty]
    CharacterProblem problemCopy;
    [fsProperty]
    CharacterProblem.ProblemAction actionCopy;
    [fsProperty]
    Advice adviceCopy;
    [fsProperty]
    int partnerCharacterID;
    [fsProperty]
    bool senderFollowedAdvice;
    [fsProperty]
    bool partnersWorkDifferentShiftPatterns;

    public AdviceFeedbackMessage() {}

    int IndexOfProblem(BetterList<CharacterProblem> list, CharacterProblem problem) {
        for(int i = 0; i < list.size; i++) {
            if(list[i].problemId == problem.problemId) {
                return i;
            }
        }

        return -1;
    }

    public void Create(Character sender, Character adviceHolder, DateTime dateTime, CharacterProblem targetProblem, Advice advice) {

        this.senderCharacterID = sender.GetCharacterID();
        // The subject stays the sender unless advice is given.
        subjectCharacterID = senderCharacterID;

        partnerCharacterID = sender.Relationships.partnerID;

        this.messageSendDateTime = dateTime;

        // For example, sender 1 with advice holder 2 gives subject 2, while sender 1 holding
        // advice that targets character 3 gives subject 3.
        if(advice != null) {
            // If the sender is not the one holding the advice, the subject is the advice holder, otherwise the subject is the advice's target character
            if(sender != adviceHolder) {
                subjectCharacterID = adviceHolder.GetCharacterID();
                // If sender is partner, message is: Thanks for your advice about X    
            } else {
                subjectCharacterID = advice.targetCharacterID;
                // If sender is advice holder, message is: Thanks for your advice about me
            }
        }

        // True only when the sender held the advice, and this picks between the two second lines
        // in MakeMessageText.
        senderFollowedAdvice = sender == adviceHolder;

        Character otherCharacter = GameWorld.GameState.GetCharacterByID(subjectCharacterID);
        // When the subject is the sender, no relationship is read and relationshipLevel keeps its
        // default of 0; otherwise it is the subject's level toward the sender.
        if(otherCharacter != sender) {
            CharacterRelationship otherRelationship = otherCharacter.Relationships.GetRelationshipWithCharacter(senderCharacterID);
            this.relationshipLevel = otherRelationship.level;
        }

        if(advice != null) {
            // The deep copy is taken before actionsTaken is cleared, so the live problem keeps its
            // history while the stored copy holds none; only the last action survives, in
            // actionCopy.
            problemCopy = Cloner.DeepCopy(targetProblem);
            actionCopy = problemCopy.GetLastActionTaken();
            problemCopy.actionsTaken.Clear();

            // The instance is created from the runtime type so that adviceCopy stays a subclass
            // such as ActivityCategoryAdvice, which MakeMessageText casts to.
            Type type = advice.GetType();
            adviceCopy = (Advice)Activator.CreateInstance(type);
            Cloner.DeepCopy(advice, ref adviceCopy);
        }

        // Compares the problem's current opinion value with the value recorded on its last action:
        // current 5 against recorded 3 marks it better, 2 against 3 marks it worse, and equal
        // values set neither flag.
        if(targetProblem.problemOpinion.value > this.actionCopy.opinionValue) {
            problemGotBetter = true;
        } else if(targetProblem.problemOpinion.value < this.actionCopy.opinionValue) {
            problemGotWorse = true;
        }

        Character partner = GameWorld.GameState.GetCharacterByID(partnerCharacterID);
        // Only the opposing pairs Early/Late and Day/Night count, in either order; Early with Day,
        // or two matching shifts, give false.
        partnersWorkDifferentShiftPatterns = (sender.Occupation.shiftType == OccupationShiftType.Early && partner.Occupation.shiftType == OccupationShiftType.Late ||
            sender.Occupation.shiftType == OccupationShiftType.Late && partner.Occupation.shiftType == OccupationShiftType.Early ||
            sender.Occupation.shiftType == OccupationShiftType.Day && partner.Occupation.shiftType == OccupationShiftType.Night ||
            sender.Occupation.shiftType == OccupationShiftType.Night && partner.Occupation.shiftType == OccupationShiftType.Day);
    }

    public override string GetText() {
        if(cachedText == null) {
            MakeMessageText();
        }

        return cachedText;
    }

    /// <summary>
    /// Appends the template lines in order and then substitutes their tokens; every line uses the
    /// sender's voice variant.
    /// </summary>
    void MakeMessageText() {
        Character sender = GameWorld.GameState.GetCharacterByID(this.senderCharacterID);
        Character subject = GameWorld.GameState.GetCharacterByID(this.subjectCharacterID);

        StringBuilder sb = new StringBuilder();
        sb.AppendLine(DialogueHelper.GetStringForVoiceType("#adviceFeedback01", sender.speechVoice));

        if(senderFollowedAdvice) {
            sb.AppendLine(DialogueHelper.GetStringForVoiceType("#adviceFeedback02", sender.speechVoice));
        } else {
            sb.AppendLine(DialogueHelper.GetStringForVoiceType("#adviceFeedback03", sender.speechVoice));
        }

        // Advice counts as intimate when it is activity-category advice for the Romantic or Spicy
        // category. The extra line is added only when the partners also work opposing shifts,
        // using 01 when the sender is the subject and 02 otherwise.
        bool intimateAdvice = false;
        if(adviceCopy.Category == AdviceCategory.ActivityCategory) {
            ActivityCategoryAdvice activityAdvice = adviceCopy as ActivityCategoryAdvice;
            intimateAdvice = activityAdvice.activityCategory == ActivityCategoryAdvice.ActivityCategory.Romantic ||
                activityAdvice.activityCategory == ActivityCategoryAdvice.ActivityCategory.Spicy;
        }

        if(intimateAdvice && partnersWorkDifferentShiftPatterns) {
            if(senderCharacterID == subjectCharacterID) {
                sb.AppendLine(DialogueHelper.GetStringForVoiceType("#intimateAdviceFeedback01", sender.speechVoice));
            } else {
                sb.AppendLine(DialogueHelper.GetStringForVoiceType("#intimateAdviceFeedback02", sender.speechVoice));
            }
        }

        if(problemGotBetter) {
            sb.AppendLine(DialogueHelper.GetStringForVoiceType("#adviceFeedback04", sender.speechVoice));
        } else if(problemGotWorse) {
            sb.AppendLine(DialogueHelper.GetStringForVoiceType("#adviceFeedback06", sender.speechVoice));
        } else {
            sb.AppendLine(DialogueHelper.GetStringForVoiceType("#adviceFeedback05", sender.speechVoice));
        }

        sb.AppendLine(DialogueHelper.GetStringForVoiceType("#adviceFeedback07", sender.speechVoice));

        if(adviceCopy != null) {
            string behavior = string.Empty;

            behavior = AdviceHelper.GetAdviceDialogueText(adviceCopy, subject, sender.speechVoice, true);
            
            // Pronouns are replaced in the template lines before the advice and problem
            // descriptions are inserted, so this call does not touch tokens inside the inserted
            // text.
            DialogueHelper.ReplaceStringBuilderPronouns(sender, subject, sb, false);

            sb.Replace("@adviceDescription", behavior);

            string problemDescription = ProblemHelper.GetProblemMessageText(problemCopy, subject.genderNumber == (int)Gender.Male);

            sb.Replace("@problemDescription", problemDescription);

            if(sender != subject) {
                sb.Replace("@character", subject.firstName);
            }
        }

        if(sender != subject) {
            sb.Replace("@character", subject.firstName);
        }

        RelationshipMessageHelper.ReplaceText(sb, sender, subject, relationshipLevel);

        cachedText = sb.ToString();
    }
}
