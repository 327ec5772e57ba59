/*
 * Handles the location-picker story node. It fills the location picker with the town's public
 * places, adds the character's home when the node data asks for it, and then waits for the
 * picker's callbacks. A selection stores the building's town key in the node's "location" output
 * variable and follows "choose". Cancelling follows "cancel".
 */
using UnityEngine;
using FullSerializer;

public class SceneLocationPickerHandler : SceneNodeHandler 
{
	public UILocationPicker locationPicker = null;
    /***********
     * PUBLIC
     *************/

    public SceneLocationPickerHandler()
	{

	}

    public override void Setup(StoryManager storyManager)
    {
        base.Setup(storyManager);

        // REGISTER HANDLERS FOR THIS NODE TYPE
        SetNodeHandler("locationPicker", new ProcessStoryNodeHandler(LocationPickerHandler));
    }

    /***********
     * PRIVATE
     *************/

    private void LocationPickerHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        currentStoryContext = context;
        currentNodeData = nodeData;

        fsData nodeDataData = nodeData.AsDictionary["data"];

        // The "showHome" key is read with the dictionary indexer, so it must be present in the
        // node's data even when false.
        bool showHomes = nodeDataData.AsDictionary["showHome"].AsBool;

        locationPicker.LocationSelectedDelegate = OnLocationSelected;
        locationPicker.onCancelPressed = OnCancelPressed;
        locationPicker.Populate();
        if (showHomes)
        {
            string characterKey = nodeDataData.AsDictionary["character"].AsString;
            Character character = CharacterNodeHandler.GetCharacter(characterKey, context);
            if (character == null)
            {
                // If the character can't be found, the handler returns before public places are
                // added. The picker is then populated without them, and the node waits for a
                // selection or cancel as usual.
                return;
            }

            locationPicker.AddBuilding(LocationHelper.GetHouseBuildingForCharacter(character));
        }
        locationPicker.AddAllPublicPlacesInTown(false);
    }

    private void OnLocationSelected(Building building)
    {
        StoryVariableHelper.MakeNodeOutputVariable(currentNodeData, "location", "string", new fsData(building.townKey));
        currentStoryContext.GoToNamedOutput(currentNodeData, "choose");
    }

    private void OnCancelPressed()
    {
        currentStoryContext.GoToNamedOutput(currentNodeData, "cancel");
    }
}
