/*
 * Runs the kitty office interview as a story conversation that can schedule a town inspection.
 * Populate activates the object, sets up the schedule and location pickers, starts the "office
 * kitty" story and shows a "Town Inspection" message box. The Schedule Assessment node turns the
 * picked date and location into a TownInspection planned event for kitty. When the story ends,
 * kitty's office appointment event is removed and onInterviewComplete fires if set.
 */
using UnityEngine;
using FullSerializer;

public class KittyInterviewController : MonoBehaviour
{
	public System.Action onInterviewComplete;
	public SceneSchedulePickerHandler schedulePickerHandler;
	public SceneLocationPickerHandler locationPickerHandler;
	public UIInfoMessageBox infoMessageBox;

	public void Populate()
	{
		SceneToolbox.SetActive(gameObject,true);
		// Pickers are set up before the story starts so its first nodes can use them.
		SetupHandlers();

		StoryContext storyContext = new StoryContext();
		storyContext.LoadStory("office kitty", Top.Instance.StoryManager);
		storyContext.StoryEnded = InterviewEnded;
		storyContext.SetProcessNodeHandler("prototype",PrototypeNodeHandler);
		SetupScriptingVariables(storyContext);
		storyContext.Start();

		infoMessageBox.Populate(GameText.Hardcoded("Town Inspection"));
	}

	void SetupScriptingVariables(StoryContext storyContext)
	{
		StoryVariableHelper.SetCharacterVariableValue(storyContext,"kitty",GameWorld.GameState.kitty);
		StoryVariableHelper.SetCharacterVariableValue(storyContext,"player",GameWorld.GameState.player.avatar);
	}

	void SetupHandlers()
	{
		schedulePickerHandler.Setup(Top.Instance.StoryManager);
		locationPickerHandler.Setup(Top.Instance.StoryManager);
	}

	void PrototypeNodeHandler(StoryContext context, fsData nodeData, fsData inputData)
	{
		string nodeName = nodeData.AsDictionary["data"].GetDictionaryString("node name");
		if(ToolBox.StringCompare(nodeName,"Schedule Assessment"))
		{
			// The date arrives in DateTime.ToBinary form and is decoded with FromBinary.
			System.DateTime scheduleDate = System.DateTime.FromBinary(inputData.AsDictionary["datetime"].AsInt64);
			string location = inputData.AsDictionary["location"].AsString;
			PlannedEvent plannedEvent = new PlannedEvent();
			plannedEvent.clientCharacterID = GameWorld.GameState.kitty.GetCharacterID();
			plannedEvent.specificDate = scheduleDate;
			plannedEvent.locationKey = location;
			plannedEvent.eventType = PlannedEventType.TownInspection;
			GameWorld.GameState.plannedEvents.Add(plannedEvent);
			context.GoToDefaultOutput(nodeData);
		}
	}

	void InterviewEnded(StoryContext context)
	{
		//remove the office interview event so it doesn't appear next time
		for(int i =0; i < GameWorld.GameState.plannedEvents.Count; i++)
		{
			PlannedEvent pe = GameWorld.GameState.plannedEvents[i];
			// Matches on both event type and kitty's id; the break removes only the first such
			// appointment.
			if(pe.eventType == PlannedEventType.OfficeAppointment 
			   && pe.clientCharacterID == GameWorld.GameState.kitty.GetCharacterID())
			{
				GameWorld.GameState.plannedEvents.RemoveAt(i);
				break;
			}
		}
		// Null-checked because no listener is required.
		if(onInterviewComplete != null)
			onInterviewComplete();
	}
}
