/*
 * Registers string value nodes for validity checks, comparison and joining. Each writes one output
 * and pops the call stack.
 */
using UnityEngine;
using FullSerializer;

public class StringNodeHandler
{
    public StringNodeHandler()
    {
    }

    public void Setup(StoryManager storyManager)
    {
        storyManager.SetNodeHandler( "isValidString", IsValidStringHandler );
        storyManager.SetNodeHandler( "stringCompare", StringCompareHandler );
        storyManager.SetNodeHandler( "stringJoin", StringJoinHandler );
    }

    public void IsValidStringHandler( StoryContext context, fsData nodeData, fsData inputData )
    {
        string s = inputData.AsDictionary[ "string" ].AsString;

        // Only null and empty count as invalid; whitespace such as "   " yields true.
        bool isValid = !string.IsNullOrEmpty( s );
        StoryVariableHelper.MakeNodeOutputVariable( nodeData, "valid", StoryVariableHelper.boolString, new fsData( isValid ) );
        context.PopCallStack();
    }

    public void StringCompareHandler( StoryContext context, fsData nodeData, fsData inputData )
    {
        string a = inputData.AsDictionary[ "a" ].AsString;
        string b = inputData.AsDictionary[ "b" ].AsString;

        // Matching is left entirely to ToolBox.StringCompare, and the result is written to
        // "match".
        bool isMatch = ToolBox.StringCompare( a, b );
        StoryVariableHelper.MakeNodeOutputVariable( nodeData, "match", StoryVariableHelper.boolString, new fsData( isMatch ) );
        context.PopCallStack();
    }

    public void StringJoinHandler( StoryContext context, fsData nodeData, fsData inputData )
    {
        string a = inputData.AsDictionary[ "a" ].AsString;
        string b = inputData.AsDictionary[ "b" ].AsString;
        string sep = inputData.AsDictionary[ "separator" ].AsString;
        // The separator sits between the two inputs; for example, a "x", separator "-" and b "y"
        // give "x-y". string.Format renders a null argument as empty text.
        string result = string.Format( "{0}{1}{2}", a, sep, b );

        StoryVariableHelper.MakeNodeOutputVariable( nodeData, "out", StoryVariableHelper.stringString, new fsData( result ) );
        context.PopCallStack();
    }
}
