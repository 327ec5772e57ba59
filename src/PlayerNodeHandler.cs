/*
 * Registers a value node that exposes the player's gift-shop progression flag as the bool output
 * "hasShop", then pops the call stack.
 */
using UnityEngine;
using FullSerializer;

public class PlayerNodeHandler
{
	public PlayerNodeHandler()
	{
	}

    public void Setup(StoryManager storyManager)
    {
        storyManager.SetNodeHandler( "hasGiftShop", HasGiftShopHandler );
    }

    public void HasGiftShopHandler( StoryContext context, fsData nodeData, fsData inputData )
    {
        bool hasGiftShop = GameWorld.GameState.player.progression.hasGiftShop;
        StoryVariableHelper.MakeNodeOutputVariable( nodeData, "hasShop", StoryVariableHelper.boolString, new fsData(hasGiftShop) );
        context.PopCallStack();
    }
}
