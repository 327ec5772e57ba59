/*
 * Registers two value nodes that expose world state: whether the current town has any activity
 * locations, and the town's name. Each writes one output variable and pops the call stack.
 */
using UnityEngine;
using FullSerializer;

public class GameStateNodeHandler
{
    public GameStateNodeHandler()
    {
    }

    public void Setup(StoryManager storyManager)
    {
        storyManager.SetNodeHandler( "townHasAnyPOI", TownHasAnyPOIHandler );
        storyManager.SetNodeHandler( "townName", TownNameHandler );
    }

    void TownHasAnyPOIHandler( StoryContext context, fsData nodeData, fsData inputData )
    {
        // The bool comes from a count: one or more activity locations gives true, and zero gives
        // false.
        bool hasPOI = LocationHelper.GetNumberOfActivityLocationsInTown() > 0;
        StoryVariableHelper.MakeNodeOutputVariable( nodeData, "out", StoryVariableHelper.boolString, new fsData(hasPOI) );
        context.PopCallStack();
    }

    void TownNameHandler( StoryContext context, fsData nodeData, fsData inputData )
    {
        StoryVariableHelper.MakeNodeOutputVariable(nodeData, "name", StoryVariableHelper.stringString, new fsData(GameWorld.GameState.townName));
        context.PopCallStack();
    }
}
