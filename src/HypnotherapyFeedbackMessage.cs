/*
 * Builds the private message a character sends after hypnotherapy on a problem, saying whether it
 * is still a problem. Create records the characters, the subject's relationship level toward the
 * sender, a copy of the problem without its action history, and whether the problem remained at
 * that moment. The text is built once, on the first GetText call, from these snapshots.
 */
using System;
using System.Text;
using FullSerializer;

public class HypnotherapyFeedbackMessage : PrivateSubjectMessage {
    public int relationshipLevel;

    [fsProperty]
    bool isStillProblem;
    [fsProperty]
    CharacterProblem problemCopy;

    public HypnotherapyFeedbackMessage() { }

    public void Create(Character sender, Character otherCharacter, DateTime dateTime, CharacterProblem targetProblem) {

        this.senderCharacterID = sender.GetCharacterID();
        subjectCharacterID = otherCharacter.GetCharacterID();

        this.messageSendDateTime = dateTime;

        Character subject = GameWorld.GameState.GetCharacterByID(subjectCharacterID);
        // When the subject is the sender, relationshipLevel stays at 0.
        if(subject != sender) {
            CharacterRelationship subjectRelationship = subject.Relationships.GetRelationshipWithCharacter(senderCharacterID);
            this.relationshipLevel = subjectRelationship.level;
        }

        problemCopy = Cloner.DeepCopy(targetProblem);
        problemCopy.actionsTaken.Clear();

        // Read from the live problem at creation time, so later changes to that problem do not
        // alter the message.
        isStillProblem = targetProblem.isProblem;
    }

    public override string GetText() {
        if(cachedText == null) {
            MakeMessageText();
        }

        return cachedText;
    }

    void MakeMessageText() {
        Character sender = GameWorld.GameState.GetCharacterByID(this.senderCharacterID);
        Character subject = GameWorld.GameState.GetCharacterByID(this.subjectCharacterID);

        StringBuilder sb = new StringBuilder();

        if(!isStillProblem) {
            sb.AppendLine(DialogueHelper.GetStringForVoiceType("#hypnotherapyFeedback01", sender.speechVoice));
        } else {
            sb.AppendLine(DialogueHelper.GetStringForVoiceType("#hypnotherapyFeedback02", sender.speechVoice));
        }

        // Any @hisher or @himher token that GetProblemString adds stays in the builder for
        // RelationshipMessageHelper.ReplaceText, which runs after it.
        sb.Replace("@problem", GetProblemString(problemCopy, subject.genderNumber));
        sb.Replace("@subjectBadHabit", GameText.GetString(problemCopy.problemOpinion.associatedString));

        RelationshipMessageHelper.ReplaceText(sb, sender, subject, relationshipLevel);

        cachedText = sb.ToString();
    }

    /// <summary>
    /// Prefixes the problem text according to the opinion type. Personal traits such as interests,
    /// habits, looks and occupation get a possessive token, chores get an object token, intimacy
    /// and shared meals get the literal word our, and all other types get no prefix.
    /// </summary>
    string GetProblemString(CharacterProblem problem, int subjectGenderNumber) {
        if(problem.problemOpinion.opinionType == OpinionType.Interest || problem.problemOpinion.opinionType == OpinionType.GuiltyPleasure || problem.problemOpinion.opinionType == OpinionType.BadHabit || problem.problemOpinion.opinionType == OpinionType.GoodHabit || problem.problemOpinion.opinionType == OpinionType.Clothes || problem.problemOpinion.opinionType == OpinionType.HairColour || problem.problemOpinion.opinionType == OpinionType.EyeColour || problem.problemOpinion.opinionType == OpinionType.Hairstyle || problem.problemOpinion.opinionType == OpinionType.Facial || problem.problemOpinion.opinionType == OpinionType.Occupation) {
            return "@hisher " + ProblemHelper.GetProblemDisplayText(problem, subjectGenderNumber == (int)Gender.Male);
        } else if(problem.problemOpinion.opinionType == OpinionType.Chores) {
            return "@himher " + ProblemHelper.GetProblemDisplayText(problem, subjectGenderNumber == (int)Gender.Male);
        } else if(problem.problemOpinion.opinionType == OpinionType.Intimacy || problem.problemOpinion.opinionType == OpinionType.SharedMeals) {
            return "our " + ProblemHelper.GetProblemDisplayText(problem, subjectGenderNumber == (int)Gender.Male);
        }

        return ProblemHelper.GetProblemDisplayText(problem, subjectGenderNumber == (int)Gender.Male);
    }
}
