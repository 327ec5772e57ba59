using System;
using System.Text;
using FullSerializer;

/// <summary>
/// Tells how a relationship threshold was resolved: a level-up attempt that worked or failed, or
/// a relationship that was saved or went down (causedByInaction when the player never acted).
/// </summary>
public class RelationshipResolvedMessage : PrivateSubjectMessage
{
    public bool causedByInaction;

    [fsProperty]
    private bool levelUpAttempt;
    [fsProperty]
    private bool success;
    [fsProperty]
    private int relationshipLevel;

    public RelationshipResolvedMessage()
    {
    }

    public void Create(Character sender, Character subject, bool levelUpAttempt, bool success, DateTime dateTime)
    {
        senderCharacterID = sender.GetCharacterID();
        subjectCharacterID = subject.GetCharacterID();
        messageSendDateTime = dateTime;

        this.levelUpAttempt = levelUpAttempt;
        this.success = success;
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

        // 01 level up, 02 failed level up, 03 saved, 04 level down, 05 level down by inaction.
        int keyNumber;
        if (levelUpAttempt)
        {
            keyNumber = success ? 1 : 2;
        }
        else if (success)
        {
            keyNumber = 3;
        }
        else
        {
            keyNumber = causedByInaction ? 5 : 4;
        }

        StringBuilder sb = new StringBuilder();
        sb.Append(DialogueHelper.GetStringForVoiceType("#relationshipResolvedMessage0" + keyNumber, sender.speechVoice));

        RelationshipMessageHelper.ReplaceText(sb, sender, subject, relationshipLevel);

        cachedText = sb.ToString();
    }
}
