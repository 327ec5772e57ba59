/*
 * Create stores the sender, takes the subject from the problem opinion's target and stores the
 * send time. GetText builds the text on its first call and caches it. The voiced text is picked by
 * whether the problem was solved, then its problem description is filled in. The subject
 * placeholders are filled only when the subject is a character other than the sender.
 */
using System;
using System.Text;
using FullSerializer;

/// <summary>
/// Tells the player how a problem they knew about turned out: solved, or left alone (inaction).
/// Keeps a copy of the problem's opinion, so the text can be made after the problem is gone.
/// </summary>
public class ProblemFeedbackMessage : PrivateSubjectMessage
{
    [fsProperty]
    private CharacterOpinion problemOpinionCopy;
    [fsProperty]
    private bool problemSolved;

    public ProblemFeedbackMessage()
    {
    }

    public void Create(Character sender, DateTime dateTime, CharacterProblem problem, bool problemSolved)
    {
        senderCharacterID = sender.GetCharacterID();
        subjectCharacterID = problem.problemOpinion.targetCharacterID;
        messageSendDateTime = dateTime;

        problemOpinionCopy = new CharacterOpinion(problem.problemOpinion);
        this.problemSolved = problemSolved;
    }

    public override string GetText()
    {
        if (cachedText == null)
        {
            MakeMessageText();
        }

        return cachedText;
    }

    void MakeMessageText()
    {
        Character sender = GameWorld.GameState.GetCharacterByID(senderCharacterID);
        Character subject = GameWorld.GameState.GetCharacterByID(subjectCharacterID);
        // When the subject is no longer found, the sender stands in for the subject, so the
        // description follows the sender's gender and the subject placeholders are left unfilled.
        if (subject == null)
        {
            subject = sender;
        }

        StringBuilder sb = new StringBuilder();
        string key = problemSolved ? "#problemSolvedMessage01" : "#problemInactionMessage01";
        sb.Append(DialogueHelper.GetStringForVoiceType(key, sender.speechVoice));

        sb.Replace("@problemDescription", ProblemHelper.GetProblemMessageText(problemOpinionCopy, subject.genderNumber == (int)Gender.Male));

        if (subject != sender)
        {
            // The level is read when the text is first built, not when the message is created.
            int relationshipLevel = sender.Relationships.GetRelationshipWithCharacter(subjectCharacterID).level;
            RelationshipMessageHelper.ReplaceText(sb, sender, subject, relationshipLevel);
        }

        cachedText = sb.ToString();
    }
}
