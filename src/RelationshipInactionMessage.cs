using System;
using System.Text;
using FullSerializer;

/// <summary>
/// Sent when the player did not act on a relationship threshold message in time: the couple
/// went up a level on their own (isLevelUpMessage) or is about to go down. levelUpDownLevel is the
/// level the relationship goes to.
/// </summary>
public class RelationshipInactionMessage : PrivateSubjectActionMessage
{
    public bool isLevelUpMessage;

    [fsProperty]
    private int levelUpDownLevel;

    public RelationshipInactionMessage()
    {
    }

    public void Create(Character sender, Character subject, bool isLevelUpMessage, int levelUpDownLevel, DateTime dateTime)
    {
        senderCharacterID = sender.GetCharacterID();
        subjectCharacterID = subject.GetCharacterID();
        messageSendDateTime = dateTime;

        this.isLevelUpMessage = isLevelUpMessage;
        this.levelUpDownLevel = levelUpDownLevel;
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
        string key = isLevelUpMessage ? "#relationshipUpInactionMessage01" : "#relationshipDownInactionMessage01";
        sb.Append(DialogueHelper.GetStringForVoiceType(key, sender.speechVoice));

        RelationshipMessageHelper.ReplaceText(sb, sender, subject, levelUpDownLevel);

        cachedText = sb.ToString();
    }
}
