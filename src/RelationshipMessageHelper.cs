using System.Text;

/// <summary>
/// Fills the subject placeholders of a private message: "@subjectDetailed" becomes the way the
/// sender describes the subject (the voiced relationship description) and the subject's first
/// name, "@subjectFirstName" the first name alone; the pronoun placeholders refer to the subject.
/// </summary>
public static class RelationshipMessageHelper
{
    /// <summary>
    /// Uses the type of the sender's relationship with the subject.
    /// </summary>
    public static void ReplaceText(StringBuilder sb, Character sender, Character subject, int relationshipLevel)
    {
        CharacterRelationshipType relationshipType = CharacterRelationshipType.NotEstablished;
        if (sender.Relationships.DoesRelationshipExist(subject.GetCharacterID()))
        {
            relationshipType = sender.Relationships.GetRelationshipWithCharacter(subject.GetCharacterID()).relationshipType;
        }

        ReplaceText(sb, sender, subject, relationshipLevel, relationshipType);
    }

    public static void ReplaceText(StringBuilder sb, Character sender, Character subject, int relationshipLevel, CharacterRelationshipType relationshipType)
    {
        string description = CharacterRelationshipHelper.GetRelationshipDescriptionForLevel(relationshipType, relationshipLevel, sender.speechVoice, (Gender)subject.genderNumber);

        sb.Replace("@subjectDetailed", description + " " + subject.firstName);
        sb.Replace("@subjectFirstName", subject.firstName);

        DialogueHelper.ReplaceStringBuilderPronouns(sender, subject, sb, false);
    }
}
