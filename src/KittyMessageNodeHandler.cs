/*
 * Registers nodes that show messages and tutorial prompts through Top.Instance and pause the story
 * until they are dismissed. A waiting handler stores its context and node in two fields, passes
 * OnKittyMessageFinished as the completion callback, and returns without advancing. The callback
 * waits 0.4 game seconds, then ContinueStoryFlow resumes at the stored node's default output.
 * There is one pair of fields per instance, so a second waiting call before the first finishes
 * replaces the stored context.
 */
using UnityEngine;
using FullSerializer;

public class KittyMessageNodeHandler
{
    /// <summary>
    /// Context and node of the message currently pending. They are set just before showing a
    /// message and cleared when flow resumes.
    /// </summary>
    StoryContext currentStoryContext = null;
    fsData currentNodeData = null;

    public KittyMessageNodeHandler()
    {
    }

    public void Setup(StoryManager storyManager)
    {
        storyManager.SetNodeHandler( "kittyMessage", KittyMessageHandler );
        storyManager.SetNodeHandler( "kittyComment", KittyCommentHandler );
        storyManager.SetNodeHandler( "kittyTutorial", KittyTutorialHandler );
    }

    void KittyMessageHandler( StoryContext context, fsData nodeData, fsData inputData )
    {
        fsData data = nodeData.AsDictionary[ "data" ];

        string resourceID = data.GetDictionaryString( "dialogue" );
        fsData resource = context.GetResource( resourceID );
        if ( resource == fsData.Null )
        {
            context.LogError( "Failed to get resource for dialogue" );
            // Without a resource the node logs and returns with nothing stored, so the story does
            // not move past it.
            return;
        }
        fsData locale = resource.AsDictionary[ "data" ].AsDictionary[ "locales" ].AsList[ 0 ];

        string message = locale.AsDictionary[ "dialogue" ].AsString;
        // Story variables are substituted before click/tap strings, in the same order as in the
        // comment handler.
        message = context.ReplaceStoryVariablesInString( message );
        message = KittyUIHelper.ReplaceClickTapStrings( message );

        string face = data.GetDictionaryString( "face" );

        currentStoryContext = context;
        currentNodeData = nodeData;

        Top.Instance.Kitty.ShowMessage( resourceID,
                                        message,
                                        face,
                                        KittyMessageUI.MakeDefault(),
                                        OnKittyMessageFinished );
    }

    void KittyCommentHandler( StoryContext context, fsData nodeData, fsData inputData )
    {
        fsData data = nodeData.AsDictionary[ "data" ];

        int probability = (int)data.AsDictionary[ "probability" ].AsInt64;
        // A failed probability roll skips the comment and continues at once, without touching the
        // stored fields.
        if ( !ToolBox.ProbabilityCheck( probability ) )
        {
            context.GoToDefaultOutput( nodeData );
            return;
        }

        string resourceID = data.GetDictionaryString( "dialogue" );
        fsData resource = context.GetResource( resourceID );
        if ( resource == fsData.Null )
        {
            context.LogError( "Failed to get resource for dialogue" );
            return;
        }
        fsData locale = resource.AsDictionary[ "data" ].AsDictionary[ "locales" ].AsList[ 0 ];

        string message = string.Empty;
        string postFix = string.Empty;
        // Picks one of six option entries with Random.Range(0, 6) and rerolls while the chosen
        // text is null or empty, so an empty option is never shown. The letter a to f records
        // which option was chosen.
        while ( string.IsNullOrEmpty( message ) )
        {
            int choice = UnityEngine.Random.Range( 0, 6 );
            switch ( choice )
            {
                case 0:
                    message = locale.AsDictionary[ "option1" ].AsString;
                    postFix = "a";
                    break;
                case 1:
                    message = locale.AsDictionary[ "option2" ].AsString;
                    postFix = "b";
                    break;
                case 2:
                    message = locale.AsDictionary[ "option3" ].AsString;
                    postFix = "c";
                    break;
                case 3:
                    message = locale.AsDictionary[ "option4" ].AsString;
                    postFix = "d";
                    break;
                case 4:
                    message = locale.AsDictionary[ "option5" ].AsString;
                    postFix = "e";
                    break;
                case 5:
                    message = locale.AsDictionary[ "option6" ].AsString;
                    postFix = "f";
                    break;
            }
        }
        message = context.ReplaceStoryVariablesInString( message );
        message = KittyUIHelper.ReplaceClickTapStrings( message );

        string face = data.GetDictionaryString( "face" );

        // The message key is the resource id plus the option letter, or the "voKey" value plus the
        // letter when present; for example, voKey "K" with option3 gives "Kc".
        string key = resourceID + postFix;

        if ( data.AsDictionary.ContainsKey( "voKey" ) )
        {
            string voKeyStart = data.GetDictionaryString( "voKey" );
            key = voKeyStart + postFix;
        }

        currentStoryContext = context;
        currentNodeData = nodeData;

        Top.Instance.Kitty.ShowMessage( key,
                                        message,
                                        face,
                                        KittyMessageUI.MakeDefault(),
                                        OnKittyMessageFinished );
    }

    void KittyTutorialHandler( StoryContext context, fsData nodeData, fsData inputData )
    {
        fsData data = nodeData.AsDictionary[ "data" ];

        string key = data.GetDictionaryString( "tutorialKey" );

        bool autoAdvance = false;
        if ( data.AsDictionary.ContainsKey( "autoAdvance" ) )
        {
            autoAdvance = data.AsDictionary[ "autoAdvance" ].AsBool;
        }

        bool seenMessage = GameWorld.GameState.player.tutorial.HasSeenMessage( key );

        // This writes whether the message has not been seen yet to an output named "show".
        StoryVariableHelper.MakeNodeOutputVariable( nodeData, "show", StoryVariableHelper.boolString, new fsData(!seenMessage) );

        // Without autoAdvance the node waits for the tutorial callback like a message does. With
        // it, the tutorial is shown with no callback and flow moves on immediately, leaving the
        // stored fields untouched.
        if ( !autoAdvance )
        {
            currentStoryContext = context;
            currentNodeData = nodeData;

            Top.Instance.ShowTutorialMessage( key, OnKittyMessageFinished );
        }
        else
        {
            Top.Instance.ShowTutorialMessage( key );
            context.GoToDefaultOutput( nodeData );
            return;
        }
    }

    void OnKittyMessageFinished()
    {
        // The completion callback does not advance directly; resuming is delayed 0.4 game seconds
        // through a coroutine.
        CoroutineUtils.AfterGameSecondsCoroutine( 0.4f, ContinueStoryFlow );
    }

    void ContinueStoryFlow()
    {
        StoryContext contextRef = currentStoryContext;
        fsData nodeDataRef = currentNodeData;
        // The fields are copied and cleared before advancing. If the next node is another waiting
        // message that stores its own context during GoToDefaultOutput, that context is therefore
        // not wiped afterwards.
        currentStoryContext = null;
        currentNodeData = null;

        contextRef.GoToDefaultOutput( nodeDataRef );
    }
}
