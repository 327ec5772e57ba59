/*
 * Registers the control-flow nodes that start, branch, end and route story execution by choosing
 * which output to follow.
 */
using UnityEngine;
using FullSerializer;

public class LogicNodeHandler
{
    public LogicNodeHandler()
    {
    }

    public void Setup(StoryManager storyManager)
    {
        storyManager.SetNodeHandler( "branch", BranchHandler );
        storyManager.SetNodeHandler( "start", StartHandler );
        storyManager.SetNodeHandler( "end", EndHandler );
        storyManager.SetNodeHandler( "intToOutput", IntToOutputHandler );
    }

    void BranchHandler( StoryContext context, fsData nodeData, fsData inputData )
    {
        bool val = inputData.AsDictionary[ "value" ].AsBool;
        if ( val )
        {
            // The bool "value" input picks between outputs literally named "true" and "false".
            context.GoToNamedOutput( nodeData, "true" );
        }
        else
        {
            context.GoToNamedOutput( nodeData, "false" );
        }
    }

    void StartHandler( StoryContext context, fsData nodeData, fsData inputData )
    {
        context.GoToDefaultOutput( nodeData );
    }

    void EndHandler( StoryContext context, fsData nodeData, fsData inputData )
    {
        // An end node with any outputs passes through to its default output. Only an end node with
        // an empty outputs list ends the story and logs its name.
        if ( nodeData.AsDictionary[ "outputs" ].AsList.Count > 0 )
        {
            context.GoToDefaultOutput( nodeData );
        }
        else
        {
            context.EndStory();
            Debug.Log( context.StoryName + " story has finished" );
        }
    }

    void IntToOutputHandler( StoryContext context, fsData nodeData, fsData inputData )
    {
        int value = (int)inputData.AsDictionary[ "value" ].AsInt64;
        // The output name is the decimal text of the input, so a value of 3 follows the output
        // named "3".
        context.GoToNamedOutput( nodeData, value.ToString() );
    }
}
