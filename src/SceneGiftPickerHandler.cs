/*
 * Handles the gift-picker story node by opening the gift shop and waiting for its chosen-gift
 * callback. A real choice removes that gift from the player's gifts, stores its key in the node
 * output variable "giftKey" and follows the "choose" output. A null or empty key follows "cancel"
 * and leaves the gifts untouched.
 */
using UnityEngine;
using System;
using FullSerializer;

public class SceneGiftPickerHandler : SceneNodeHandler 
{
	public UIGiftShop giftShop = null;
    /***********
     * PUBLIC
     *************/

    public SceneGiftPickerHandler()
	{

	}

    public override void Setup(StoryManager storyManager)
    {
        base.Setup(storyManager);

        // REGISTER HANDLERS FOR THIS NODE TYPE
        SetNodeHandler("giftPicker", new ProcessStoryNodeHandler(GiftPickerHandler));
    }

    /***********
     * PRIVATE
     *************/

    private void GiftPickerHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        currentStoryContext = context;
        currentNodeData = nodeData;

        giftShop.onGiftChosen = OnGiftChosen;
        giftShop.Populate(false);
    }
    
    private void OnGiftChosen(string giftKey)
    {
        // The callback is detached first, so a shop session can end this node only once.
        giftShop.onGiftChosen = null;
        if ( String.IsNullOrEmpty(giftKey) )
        {
            currentStoryContext.GoToNamedOutput(currentNodeData, "cancel");
        }
        else
        {
            GameWorld.GameState.player.gifts.RemoveGift(giftKey);
            // The output variable is written before the output is followed, so it is already set
            // when the story moves on.
            StoryVariableHelper.MakeNodeOutputVariable(currentNodeData, "giftKey", StoryVariableHelper.stringString, new fsData(giftKey));
            currentStoryContext.GoToNamedOutput(currentNodeData, "choose");
        }
    }

}
