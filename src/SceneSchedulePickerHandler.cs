using UnityEngine;
using System;
using FullSerializer;

public class SceneSchedulePickerHandler : SceneNodeHandler 
{
	/// <summary>
	/// Called with the setup id, the location key and the picker whenever the shown date changes,
	/// and only when a setup id is given.
	/// </summary>
	public Action<string, string, UIScheduleDatePicker> onCustomSetup = null;
	public Action<DateTime> onDateChosen = null;
	public Action onCancel = null;
	public UIScheduleDatePicker scheduleDatePicker = null;

	private string setupIdStr;
	private string locationKey;

	/***********
	 * PUBLIC
	 *************/

	public SceneSchedulePickerHandler()
	{
		
	}
	
	public override void Setup(StoryManager storyManager)
	{
		base.Setup(storyManager);
		
		// REGISTER HANDLERS FOR THIS NODE TYPE
		SetNodeHandler("scheduleDatePicker", new ProcessStoryNodeHandler(SchedulePickerHandler));
	}
	
	/***********
	 * PRIVATE
	 *************/
	
	private void SchedulePickerHandler(StoryContext context, fsData nodeData, fsData inputData)
	{
		currentStoryContext = context;
		currentNodeData = nodeData;
		
		fsData nodeDataData = nodeData.AsDictionary["data"];
		string characterKey = nodeDataData.AsDictionary["character"].AsString;
		Character character = CharacterNodeHandler.GetCharacter(characterKey, context);
		
		// Skip the screen if we couldn't find the character
		if (character == null)
		{
			currentStoryContext.GoToNamedOutput(currentNodeData, "cancel");
			return;
		}

		Character otherCharacter = null;
		string otherCharacterKeyStr;
		// Optional.  If they specify another character, we want to look for best times to spend with that character.
		if (inputData.AsDictionary.ContainsKey("otherCharacter"))
		{
			otherCharacterKeyStr =  inputData.AsDictionary["otherCharacter"].AsString;
			if (!string.IsNullOrEmpty(otherCharacterKeyStr))
			{
				// int.Parse throws when the value is not a number. The value is read as a
				// character id, not a key.
				int id = int.Parse(otherCharacterKeyStr);
				otherCharacter = GameWorld.GameState.GetCharacterByID(id);
			}
		}

		setupIdStr = nodeDataData.GetDictionaryString("setupId");
		// The input must contain a "location" entry.
		locationKey = inputData.AsDictionary["location"].AsString;
		int hours = 1;
		if (nodeDataData.AsDictionary.ContainsKey("hours"))
		{
			// Allowed values run from 1 to 24. For example, 0 becomes 1 and 30 becomes 24.
			hours = (int) nodeDataData.AsDictionary["hours"].AsInt64;
			// min value here is 1
			hours = Mathf.Clamp(hours, 1, 24);
		}
        scheduleDatePicker.DateSelectedDelegate = OnDateSelected;
        scheduleDatePicker.onCancelPressed = OnCancelPressed;
        scheduleDatePicker.uiSchedulePage.onDateChanged = DoLocationAndCustomSetup;
        SceneToolbox.SetActive(scheduleDatePicker.gameObject, true);
		// Populate runs before the buttons are hidden and the office hours limit is applied, so
		// those changes act on the filled page.
		scheduleDatePicker.Populate(character, otherCharacter, hours);
		// Initially disable yesterday and only allow going forward in time
		scheduleDatePicker.uiSchedulePage.HideButtonForDayOffset(-1);
		scheduleDatePicker.uiSchedulePage.ResetToMidnightOnDateChange = true;
		if (locationKey == LocationHelper.kittyTowers)
		{
			// Sneaky way to enable only office hours
			scheduleDatePicker.DisableTimeslotsForOfficeAppointments();
		}

		// "daysToShow" is required and is clamped to the range 1 to 7.
		int daysToShow = (int) nodeDataData.AsDictionary["daysToShow"].AsInt64;

		// In theory this is a 1-based integer where 1 is today and 7 covers today and
		// six more days, but I'm supporting anything just for the sake of being support-able.
		// Authors: Remember that today is 0 and tomorrow is 1 here if using a 0-based index.
		if (daysToShow < 1)
		{
			daysToShow = 1;
		}
		else if (daysToShow > 7)
		{
			daysToShow = 7;
		}

		// Hides the day offsets from daysToShow up to 6. For example, daysToShow 3 leaves only
		// today and the next two days.
		for (int i = daysToShow; i < 7; ++i)
		{
			scheduleDatePicker.uiSchedulePage.HideButtonForDayOffset(i);
		}
		
		scheduleDatePicker.TransitionIn();
	}
	
	private void OnDateSelected(DateTime dateTime)
	{
		if (onDateChosen != null)
		{
			onDateChosen(dateTime);
		}

		// The date is stored with ToBinary as an integer, and DateTime.FromBinary turns it back
		// into the same date.
		StoryVariableHelper.MakeNodeOutputVariable(currentNodeData, "datetime", "integer", new fsData(dateTime.ToBinary()));
		currentStoryContext.GoToNamedOutput(currentNodeData, "choose");
	}
	
	private void OnCancelPressed()
	{
		if (onCancel != null)
		{
			onCancel();
		}

		currentStoryContext.GoToNamedOutput(currentNodeData, "cancel");
	}

	/// <summary>
	/// Runs on every date change because the page rebuilds its time slots, so the custom setup, the
	/// closures and the office hours limit have to be applied again.
	/// </summary>
	private void DoLocationAndCustomSetup(DateTime dateTime)
	{
		if (!string.IsNullOrEmpty(setupIdStr) && onCustomSetup != null)
		{
			onCustomSetup(setupIdStr, locationKey, scheduleDatePicker);
		}

		if (!string.IsNullOrEmpty(locationKey))
		{
			scheduleDatePicker.uiSchedulePage.uiSchedule.DisableScheduleTimesWhenLocationIsClosed(locationKey); 
		}

		if (locationKey == LocationHelper.kittyTowers)
		{
			// Sneaky way to enable only office hours
			scheduleDatePicker.DisableTimeslotsForOfficeAppointments();
		}
    }
}
