/*
 * Registers story-graph node types that add, read and remove typed variables in a per-character
 * data store. Every handler first resolves the node's character to that character's container
 * through GetCharacterDataStoreContainer, and returns without advancing or popping if that yields
 * null. The add and remove handlers then move flow to the node's default output. The get handlers
 * instead write a typed output variable named "value" and pop the call stack. Setup must run on a
 * StoryManager before any of these node types can execute.
 */
using UnityEngine;
using FullSerializer;

public class DataStoreNodeHandler
{
    public DataStoreNodeHandler()
    {
    }

    public void Setup( StoryManager storyManager )
    {
        // Each add variant only converts the "value" input to its own C# type before calling
        // AddDataStoreVariable, so the four registrations differ just in that conversion and the
        // type tag.
        storyManager.SetNodeHandler( "dsCharacterAddInt", DataStoreCharacterAddIntHandler );
        storyManager.SetNodeHandler( "dsCharacterAddNumber", DataStoreCharacterAddNumberHandler );
        storyManager.SetNodeHandler( "dsCharacterAddBool", DataStoreCharacterAddBoolHandler );
        storyManager.SetNodeHandler( "dsCharacterAddString", DataStoreCharacterAddStringHandler );
        
        storyManager.SetNodeHandler( "dsCharacterGetInt", DataStoreCharacterGetIntHandler );
        storyManager.SetNodeHandler( "dsCharacterGetNumber", DataStoreCharacterGetNumberHandler );
        storyManager.SetNodeHandler( "dsCharacterGetBool", DataStoreCharacterGetBoolHandler );
        storyManager.SetNodeHandler( "dsCharacterGetString", DataStoreCharacterGetStringHandler );

        storyManager.SetNodeHandler( "dsCharacterRemoveVar", DataStoreCharacterRemoveVarHandler );
    }

    public void DataStoreCharacterAddIntHandler( StoryContext context, fsData nodeData, fsData inputData )
    {
        long value = inputData.AsDictionary[ "value" ].AsInt64;

        AddDataStoreVariable( context, nodeData, inputData, StoryVariableHelper.intString, value );
    }

    public void DataStoreCharacterAddNumberHandler( StoryContext context, fsData nodeData, fsData inputData )
    {
        double value = inputData.AsDictionary[ "value" ].AsDouble;

        AddDataStoreVariable( context, nodeData, inputData, StoryVariableHelper.numberString, value );
    }

    public void DataStoreCharacterAddBoolHandler( StoryContext context, fsData nodeData, fsData inputData )
    {
        bool value = inputData.AsDictionary[ "value" ].AsBool;

        AddDataStoreVariable( context, nodeData, inputData, StoryVariableHelper.boolString, value );
    }

    public void DataStoreCharacterAddStringHandler( StoryContext context, fsData nodeData, fsData inputData )
    {
        string value = inputData.AsDictionary[ "value" ].AsString;

        AddDataStoreVariable( context, nodeData, inputData, StoryVariableHelper.stringString, value );
    }

    /// <summary>
    /// Shared by the four add handlers. The variable name comes from the "varName" input, the type
    /// tag matches the caller's conversion, and the value arrives boxed as object; both are handed
    /// to AddVariable unchanged.
    /// </summary>
    private void AddDataStoreVariable( StoryContext context, fsData nodeData, fsData inputData, string type, object value )
    {
        string varName = inputData.AsDictionary[ "varName" ].AsString;

        StoryDataStoreContainer container = GetCharacterDataStoreContainer( context, nodeData );
        // A null container means the character lookup failed or the store returned none. The node
        // then neither stores anything nor advances.
        if ( container == null )
        {
            return;
        }

        container.AddVariable( varName, type, value );

        context.GoToDefaultOutput( nodeData );
    }

    public void DataStoreCharacterGetIntHandler( StoryContext context, fsData nodeData, fsData inputData )
    {
        string varName = inputData.AsDictionary[ "varName" ].AsString;

        StoryDataStoreContainer container = GetCharacterDataStoreContainer( context, nodeData );
        if ( container == null )
        {
            return;
        }

        // The int type tag is passed with the name, and the returned long is wrapped in fsData and
        // emitted on "value" under the same tag.
        long value = container.GetIntVariableValue( varName, StoryVariableHelper.intString );

        StoryVariableHelper.MakeNodeOutputVariable( nodeData, "value", StoryVariableHelper.intString, new fsData( value ) );
        // Popping instead of calling GoToDefaultOutput hands control back through the call stack,
        // so the output variable must be written before this call.
        context.PopCallStack();
    }

    public void DataStoreCharacterGetNumberHandler( StoryContext context, fsData nodeData, fsData inputData )
    {
        string varName = inputData.AsDictionary[ "varName" ].AsString;

        StoryDataStoreContainer container = GetCharacterDataStoreContainer( context, nodeData );
        if ( container == null )
        {
            return;
        }

        double value = container.GetNumberVariableValue( varName, StoryVariableHelper.numberString );

        StoryVariableHelper.MakeNodeOutputVariable( nodeData, "value", StoryVariableHelper.numberString, new fsData( value ) );
        context.PopCallStack();
    }

    public void DataStoreCharacterGetBoolHandler( StoryContext context, fsData nodeData, fsData inputData )
    {
        string varName = inputData.AsDictionary[ "varName" ].AsString;

        StoryDataStoreContainer container = GetCharacterDataStoreContainer( context, nodeData );
        if ( container == null )
        {
            return;
        }

        bool value = container.GetBoolVariableValue( varName, StoryVariableHelper.boolString );

        StoryVariableHelper.MakeNodeOutputVariable( nodeData, "value", StoryVariableHelper.boolString, new fsData( value ) );
        context.PopCallStack();
    }

    public void DataStoreCharacterGetStringHandler( StoryContext context, fsData nodeData, fsData inputData )
    {
        string varName = inputData.AsDictionary[ "varName" ].AsString;

        StoryDataStoreContainer container = GetCharacterDataStoreContainer( context, nodeData );
        if ( container == null )
        {
            return;
        }

        string value = container.GetStringVariableValue( varName, StoryVariableHelper.stringString );

        StoryVariableHelper.MakeNodeOutputVariable( nodeData, "value", StoryVariableHelper.stringString, new fsData( value ) );
        context.PopCallStack();
    }

    public void DataStoreCharacterRemoveVarHandler( StoryContext context, fsData nodeData, fsData inputData )
    {
        string varName = inputData.AsDictionary[ "varName" ].AsString;

        StoryDataStoreContainer container = GetCharacterDataStoreContainer( context, nodeData );
        if ( container == null )
        {
            return;
        }

        // Removal is by name only, with no type tag. Flow then continues to the default output
        // just as on the add path.
        container.RemoveVariable( varName );

        context.GoToDefaultOutput( nodeData );
    }

    /// <summary>
    /// Reads nodeData["data"]["character"] as a string and resolves it with
    /// CharacterNodeHandler.GetCharacter against this context. The container key is the character's
    /// ID converted to a string. The character comes from static node data, not an input, so it is
    /// fixed per node.
    /// </summary>
    private StoryDataStoreContainer GetCharacterDataStoreContainer( StoryContext context, fsData nodeData )
    {
        fsData data = nodeData.AsDictionary[ "data" ];

        fsData characterDataElement = data.AsDictionary[ "character" ];

        Character character = CharacterNodeHandler.GetCharacter( characterDataElement.AsString, context );
        if ( character != null )
        {
            // Only a missing character is logged. A null from GetCharacterContainer is returned as
            // is, and the callers stop without a message.
            return context.StoryManager.dataStore.GetCharacterContainer( character.GetCharacterID().ToString() );
        }
        else
        {
            context.LogError( "Couldn't find character or data store container" );
            return null;
        }
    }
}
