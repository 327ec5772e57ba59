/*
 * Registers one handler for four constant node types, each emitting a value fixed in the node's
 * data.
 */
using UnityEngine;
using FullSerializer;

public class MakeConstantsNodeHandler
{
    public MakeConstantsNodeHandler()
    {
    }

    public void Setup(StoryManager storyManager)
    {
        storyManager.SetNodeHandler( "makeBool", MakeHandler );
        storyManager.SetNodeHandler( "makeInteger", MakeHandler );
        storyManager.SetNodeHandler( "makeNumber", MakeHandler );
        storyManager.SetNodeHandler( "makeString", MakeHandler );
    }

    public void MakeHandler( StoryContext context, fsData nodeData, fsData inputData )
    {
        fsData valueData = nodeData.AsDictionary[ "data" ].AsDictionary[ "value" ];
        fsData output = nodeData.AsDictionary[ "outputs" ].AsList[ 0 ];

        string varName = "value";
        // The stored value is passed through unchanged, and its type tag comes from the first
        // output's "type" entry, so one handler serves bool, integer, number and string.
        StoryVariableHelper.MakeNodeOutputVariable( nodeData, varName, output.GetDictionaryString( "type" ), valueData );
        context.PopCallStack();
    }
}
