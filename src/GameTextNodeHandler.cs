/*
 * Registers value nodes that turn text keys and dialogue resources into display strings for
 * stories. Each handler reads its inputs or static node data and resolves text through GameText,
 * story resources or the gifts spreadsheet table. It then writes one string output and pops the
 * call stack. Both article-producing handlers choose between the #article01 and #article02 keys by
 * the text's first character. The resource readers look only at the first entry of a resource's
 * "data.locales" list.
 */
using UnityEngine;
using FullSerializer;

public class GameTextNodeHandler
{
    public GameTextNodeHandler()
    {
    }

    public void Setup(StoryManager storyManager)
    {
        storyManager.SetNodeHandler( "keyToText", KeyToTextHandler );
        storyManager.SetNodeHandler( "indefArticleFromString", IndefiniteArticleFromStringHandler );
        storyManager.SetNodeHandler( "dialogueToString", DialogueToStringHandler );
        // Both dialogue node types share one handler. Which resource reader runs depends only on
        // whether the node supplies a "speechType" input.
        storyManager.SetNodeHandler( "speechTypeDialogueToString", DialogueToStringHandler );
        storyManager.SetNodeHandler( "occupationToString", OccupationKeyToStringHandler );
        storyManager.SetNodeHandler( "giftToString", GiftKeyToStringHandler );
    }

    void KeyToTextHandler( StoryContext context, fsData nodeData, fsData inputData )
    {
        string key = inputData.AsDictionary[ "key" ].AsString;

        string text = GameText.GetString( key );
        StoryVariableHelper.MakeNodeOutputVariable( nodeData, "text", StoryVariableHelper.stringString, new fsData( text ) );
        context.PopCallStack();
    }

    void IndefiniteArticleFromStringHandler( StoryContext context, fsData nodeData, fsData inputData )
    {
        string text = inputData.AsDictionary[ "text" ].AsString;

        string article = string.Empty;

        // Null or empty text leaves the article empty, so the output is an empty string rather
        // than a looked-up key.
        if ( !string.IsNullOrEmpty( text ) && text.Length > 0 )
        {
            // A first character that ToolBox.IsCharVowel accepts selects #article02, and any other
            // first character selects #article01.
            if ( ToolBox.IsCharVowel( text[0] ) )
            {
                article = GameText.GetString( "#article02" );
            }
            else
            {
                article = GameText.GetString( "#article01" );
            }
        }

        StoryVariableHelper.MakeNodeOutputVariable( nodeData, "article", StoryVariableHelper.stringString, new fsData( article ) );
        context.PopCallStack();
    }

    void DialogueToStringHandler( StoryContext context, fsData nodeData, fsData inputData )
    {
        fsData data = nodeData.AsDictionary[ "data" ];

        bool foundSpeechType = false;
        string resultString = string.Empty;
        fsData resource = context.GetResource( data.GetDictionaryString( "dialogue" ) );
        // A missing resource is logged, but the node still writes an empty "text" output and pops,
        // so the story keeps running.
        if ( resource == fsData.Null )
        {
            context.LogError( "Failed to get resource for story with id " + data.GetDictionaryString( "dialogue" ) );
        }
        else
        {
            foundSpeechType = inputData.AsDictionary.ContainsKey( "speechType" );
            if ( foundSpeechType )
            {
                // The speech type arrives as Int64 and is narrowed to int before being mapped to a
                // voice entry.
                int speechType = (int)inputData.AsDictionary[ "speechType" ].AsInt64;
                resultString = GetStringFromCharacterSpeechResource( resource, speechType );
            }
            else
            {
                resultString = GetStringFromSimpleDialogueResource( resource );
            }
        }

        StoryVariableHelper.MakeNodeOutputVariable( nodeData, "text", StoryVariableHelper.stringString, new fsData( resultString ) );
        context.PopCallStack();
    }

    public static string GetStringFromSimpleDialogueResource( fsData resourceData )
    {
        string returnString = "ERROR";
        fsData locales = resourceData.AsDictionary[ "data" ].AsDictionary[ "locales" ];
        fsData locale = locales.AsList[ 0 ];
        returnString = locale.AsDictionary[ "dialogue" ].AsString;

        return returnString;
    }

    /// <summary>
    /// Maps voiceType 0 to 4 onto the normal, posh, earthy, trendy and nerdy entries of the first
    /// locale. An entry that is null or empty falls back to "normal"; for example, voiceType 2 with
    /// an empty "earthy" returns the "normal" text. A voiceType outside 0 to 4 keeps the initial
    /// "ERROR" string, which is not empty, so the fallback does not apply.
    /// </summary>
    public static string GetStringFromCharacterSpeechResource( fsData resourceData, int voiceType )
    {
        string returnString = "ERROR";
        fsData locales = resourceData.AsDictionary[ "data" ].AsDictionary[ "locales" ];
        fsData locale = locales.AsList[ 0 ];

        switch ( voiceType )
        {
            case 0:
                returnString = locale.AsDictionary[ "normal" ].AsString;
                break;
            case 1:
                returnString = locale.AsDictionary[ "posh" ].AsString;
                break;
            case 2:
                returnString = locale.AsDictionary[ "earthy" ].AsString;
                break;
            case 3:
                returnString = locale.AsDictionary[ "trendy" ].AsString;
                break;
            case 4:
                returnString = locale.AsDictionary[ "nerdy" ].AsString;
                break;
            default:
                break;
        }

        if ( string.IsNullOrEmpty( returnString ) )
        {
            returnString = locale.AsDictionary[ "normal" ].AsString;
        }

        return returnString;
    }

    void OccupationKeyToStringHandler( StoryContext context, fsData nodeData, fsData inputData )
    {
        string key = inputData.AsDictionary[ "key" ].AsString;
        // Whether to include an article is static node data, not an input, so it is fixed per
        // node. Building the string is left to InterestOccupationHelper.
        bool includeArticle = nodeData.AsDictionary[ "data" ].AsDictionary[ "includeArticle" ].AsBool;

        string result = InterestOccupationHelper.GetOccupationString( key, includeArticle );
        StoryVariableHelper.MakeNodeOutputVariable( nodeData, "out", StoryVariableHelper.stringString, new fsData( result ) );
        context.PopCallStack();
    }

    void GiftKeyToStringHandler( StoryContext context, fsData nodeData, fsData inputData )
    {
        string key = inputData.AsDictionary[ "key" ].AsString;
        bool includeArticle = nodeData.AsDictionary[ "data" ].AsDictionary[ "includeArticle" ].AsBool;

        string text = GameText.GetString( key );
        string result = string.Empty;

        // An article is only considered when the node asks for one and the gift's text is
        // non-empty. Otherwise the raw looked-up text is the result.
        if ( includeArticle && !string.IsNullOrEmpty( text ) && text.Length > 0 )
        {
            SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable( "gifts" );
            SpreadsheetTableRow row = table.GetRowByKey( key );

            // A non-empty "skip article" cell in the gift's row of the gifts table suppresses the
            // article even when includeArticle is true.
            string value = row.GetValueFromColumn( "skip article" );

            if ( string.IsNullOrEmpty( value ) )
            {
                string article = string.Empty;
                if ( ToolBox.IsCharVowel( text[ 0 ] ) )
                {
                    article = GameText.GetString( "#article02" );
                }
                else
                {
                    article = GameText.GetString( "#article01" );
                }

                // Article and name are joined with one space; for example, an article "X" and a
                // gift name "Y" give "X Y".
                result = article + " " + text;
            }
            else
            {
                result = text;
            }
        }
        else
        {
            result = text;
        }

        StoryVariableHelper.MakeNodeOutputVariable( nodeData, "out", StoryVariableHelper.stringString, new fsData( result ) );
        context.PopCallStack();
    }
}
