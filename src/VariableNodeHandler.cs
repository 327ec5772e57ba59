/*
 * Registers nodes that write and read a story's declared variables through
 * StoryContext.GetVariable. Each variable entry keeps its current value under "value".
 */
using UnityEngine;
using System;
using FullSerializer;

public class VariableNodeHandler
{
    public VariableNodeHandler()
    {
    }

    public void Setup(StoryManager storyManager)
    {
        storyManager.SetNodeHandler( "setVariable", SetVariableHandler );
        storyManager.SetNodeHandler( "getVariable", GetVariableHandler );
    }

    public void SetVariableHandler( StoryContext context, fsData nodeData, fsData inputData )
    {
        fsData data = nodeData.AsDictionary[ "data" ];

        string variableName = data.AsDictionary[ "variable" ].AsString;
        fsData saveData = context.GetVariable( variableName );
        // An undeclared name is logged and the node stops without advancing. The type-mismatch
        // case below, by contrast, still continues.
        if ( saveData == fsData.Null )
        {
            context.LogError( "Story does not have a variable named " + variableName );
            return;
        }

        fsData variableData = saveData.AsDictionary[ "value" ];
        fsData inData = inputData.AsDictionary[ "in" ];

        // Only an input whose fsData type equals the stored one is accepted, so an Int64 variable
        // given a Double input keeps its value. Set writes into the stored fsData in place.
        if ( variableData.Type == inData.Type )
        {
            variableData.Set( inData );
        }
        else
        {
            context.LogError( string.Format( "Tried to update variable {0} with an incorrect fsData value type ({1}). The variable was not updated.", variableName, inData.Type ) );
        }

        // The emitted "out" value is the variable after the attempted write, tagged with the type
        // of the second output entry.
        fsData output = nodeData.AsDictionary["outputs"].AsList[ 1 ];
        StoryVariableHelper.MakeNodeOutputVariable( nodeData, "out", output.GetDictionaryString("type"), variableData );
        context.GoToDefaultOutput( nodeData );
    }

    public void GetVariableHandler( StoryContext context, fsData nodeData, fsData inputData )
    {
        fsData data = nodeData.AsDictionary[ "data" ];

        string variableName = data.AsDictionary[ "variable" ].AsString;
        fsData saveData = context.GetVariable( variableName );
        if ( saveData == fsData.Null )
        {
            context.LogError( "Story does not have a variable named " + variableName );
            return;
        }

        fsData variableData = saveData.AsDictionary[ "value" ];

        // Reading uses the first output's type instead, and pops the call stack like a value node.
        fsData output = nodeData.AsDictionary["outputs"].AsList[ 0 ];
        StoryVariableHelper.MakeNodeOutputVariable( nodeData, "out", output.GetDictionaryString("type"), variableData );
        context.PopCallStack();
    }
}
