using System;
using System.Text;
using FullSerializer;

/// <summary>
/// Sent when a character's love score passes a threshold about their partner (the subject):
/// a high score asks for help to take the relationship further, a low one for help to save it.
/// relationshipScore is the sender's love score when it was sent.
/// </summary>
public class RelationshipThresholdMessage : PrivateSubjectActionMessage
{
    public int relationshipScore;
    public bool useRelationshipChangedText;

    [fsProperty]
    private bool isPositiveMessage;
    [fsProperty]
    private int relationshipLevel;

    public RelationshipThresholdMessage()
    {
    }

    public void Create(Character sender, Character subject, bool isPositiveMessage, DateTime dateTime)
    {
        senderCharacterID = sender.GetCharacterID();
        subjectCharacterID = subject.GetCharacterID();
        messageSendDateTime = dateTime;

        this.isPositiveMessage = isPositiveMessage;
        // The love score that crossed the threshold: the sender's for a next step, the subject's for a
        // falling out (the partner sends that message about them).
        relationshipScore = (isPositiveMessage ? sender : subject).Relationships.loveScore;
        relationshipLevel = sender.Relationships.GetRelationshipWithCharacter(subjectCharacterID).level;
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

        StringBuilder sb = new StringBuilder();
        if (useRelationshipChangedText)
        {
            sb.AppendLine(DialogueHelper.GetStringForVoiceType("#relationshipChangedMessage01", sender.speechVoice));
        }

        string key = isPositiveMessage ? "#relationshipUpMessage01" : "#relationshipDownMessage01";
        sb.Append(DialogueHelper.GetStringForVoiceType(key, sender.speechVoice));

        RelationshipMessageHelper.ReplaceText(sb, sender, subject, relationshipLevel);

        cachedText = sb.ToString();
    }
}
