/*
 * Turns dialogue keys and template text into strings for a particular voice. Voice numbers 1-4
 * select a lettered key variant that falls back to the plain key, and voice 2 also gets its own
 * pronoun and conjunction wording. Pronoun placeholders are filled from the target character's
 * gender through one shared StringBuilder.
 */
using System;

public static class DialogueHelper
{
    /// <summary>
    /// Shared by every string-returning ReplaceStringPronouns call; it is cleared each time and
    /// copied out with ToString, so the returned string is unaffected by later calls.
    /// </summary>
    static System.Text.StringBuilder tempStringBuilder = new System.Text.StringBuilder(1024);

    /// <summary>
    /// Voices 1-4 append a to d, e.g. "hello" with voice 2 becomes "hellob"; 0 and any other number
    /// return the key unchanged.
    /// </summary>
    public static string GetKeyForVoiceType(string originalKey, int voiceNumber)
    {
        // The key will be A, B, C or D if there's more than one voice
        if (voiceNumber == 1)
        {
            return originalKey + "a";
        }
        else if (voiceNumber == 2)
        {
            return originalKey + "b";

        }
        else if (voiceNumber == 3)
        {
            return originalKey + "c";
        }
        else if (voiceNumber == 4)
        {
            return originalKey + "d";
        }

        return originalKey;
    }

    public static string GetStringForVoiceType ( string key, int voiceNumber )
    {
        string voiceKey = GetKeyForVoiceType(key, voiceNumber);
        string result = GameText.GetStringOrNull(voiceKey);

        // A missing or empty voiced line falls back to the unsuffixed key, and that lookup may
        // itself return null.
        if (string.IsNullOrEmpty(result))
        {
            // Default to voice 0
            return GameText.GetStringOrNull(GetKeyForVoiceType(key, 0));
        }

        return result;
    }

    public static string ReplaceStringPronouns(Character speakingCharacter, Character targetCharacter, string text, bool alwaysIncludeNormalVoiceType)
    {
        return ReplaceStringPronouns(speakingCharacter.speechVoice, targetCharacter, text, alwaysIncludeNormalVoiceType);
    }

    public static string ReplaceStringPronouns(int voiceNumber, Character targetCharacter, string text, bool alwaysIncludeNormalVoiceType)
    {
        ToolBox.Clear(tempStringBuilder);
        tempStringBuilder.Append(text);

        ReplaceStringBuilderPronouns(voiceNumber, targetCharacter, tempStringBuilder, alwaysIncludeNormalVoiceType);

        return tempStringBuilder.ToString();
    }
    public static void ReplaceStringBuilderPronouns(Character speakingCharacter, Character targetCharacter, System.Text.StringBuilder sb, bool alwaysIncludeNormalVoiceType)
    {
        ReplaceStringBuilderPronouns(speakingCharacter.speechVoice, targetCharacter, sb, alwaysIncludeNormalVoiceType);
    }

    /// <summary>
    /// Any gender other than Male gets the her/she forms. Voice 2 runs the earthy replacements
    /// first, so they take every placeholder before the regular pass, and its she form still uses
    /// the regular #shePronoun text. Other voices get only the regular forms.
    /// </summary>
    public static void ReplaceStringBuilderPronouns ( int voiceNumber, Character targetCharacter, System.Text.StringBuilder sb, bool alwaysIncludeNormalVoiceType)
    {
        if ( voiceNumber == 2 ) {
            // If the current speaking character is the Earthy Surfer

            sb.Replace( "@hisher", ( targetCharacter.genderNumber != (int)Gender.Male ) ? GameText.GetString("#herPronounEarthy") : GameText.GetString("#hisPronounEarthy") );
            sb.Replace( "@himher", ( targetCharacter.genderNumber != (int)Gender.Male ) ? GameText.GetString("#herPronounEarthy") : GameText.GetString("#himPronounEarthy") );
            sb.Replace( "@heshe", ( targetCharacter.genderNumber != (int)Gender.Male ) ? GameText.GetString("#shePronoun") : GameText.GetString("#hePronounEarthy") );
        }
        
        if ( voiceNumber != 2 || alwaysIncludeNormalVoiceType == true )
        {
            // Regular voice replacements
            sb.Replace( "@hisher", ( targetCharacter.genderNumber != (int)Gender.Male ) ? GameText.GetString("#herPronoun") : GameText.GetString("#hisPronoun") );
            sb.Replace( "@himher", ( targetCharacter.genderNumber != (int)Gender.Male ) ? GameText.GetString("#herPronoun") : GameText.GetString("#himPronoun") );
            sb.Replace( "@heshe", ( targetCharacter.genderNumber != (int)Gender.Male ) ? GameText.GetString("#shePronoun") : GameText.GetString("#hePronoun") );
        }
    }

    /// <summary>
    /// Voice 2 gets its own wording only for And, Either and AsWell, and every other case uses the
    /// regular text; a value not listed returns an empty string.
    /// </summary>
    public static string GetGrammarString(DialogueGrammar grammar, int voiceNumber)
    {
        switch(grammar)
        {
            case DialogueGrammar.And:
                // Special voice case for regular And
                if (voiceNumber == 2)
                {
                    // Earthy Surfer
                    return GameText.GetString("#earthyAnd");
                }
                else
                {
                    // Regular voice
                    return GameText.GetString("#regularAnd");
                }
            case DialogueGrammar.But:
                return GameText.GetString("#regularBut");
            case DialogueGrammar.Although:
                return GameText.GetString("#regularAlthough");
            case DialogueGrammar.EvenThough:
                return GameText.GetString("#regularEvenThough");
            case DialogueGrammar.Though:
                return GameText.GetString("#regularThough");
            case DialogueGrammar.Either:
                if (voiceNumber == 2)
                {
                    return GameText.GetString("#earthyEither");
                }
                else
                {
                    return GameText.GetString("#regularEither");
                }
            case DialogueGrammar.Too:
                return GameText.GetString("#regularToo");
            case DialogueGrammar.AsWell:
                if (voiceNumber == 2)
                {
                    return GameText.GetString("#earthyAsWell");
                }
                {
                    return GameText.GetString("#regularAsWell");
                }
        }

        return string.Empty;
    }
}
