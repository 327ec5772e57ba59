/*
 * Fills the debug schedule's 24 hour slots from one schedule day and colours one slot as
 * highlighted. Both loops assume slots holds at least 24 entries.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDebugSchedule : MonoBehaviour
{
	public UIDebugScheduleSlot[] slots;
	public Color slotHighlightColor = Color.green;
	public Color slotRegularColor = Color.magenta;

	public void Populate(Character character, Schedule schedule, ScheduleDay scheduleDay)
	{
		for (var i = 0; i < 24; i++)
		{
			ScheduleActivity activity = scheduleDay.GetScheduleActivityForHour(i);
			slots[i].Populate(character, i, activity);
		}
	}

	public void SetHighlightedSlot(int index)
	{
		// Every other slot is reset to the regular colour, so only one slot stays highlighted.
		for (var i = 0; i < 24; i++)
		{
			if (i == index)
			{
				slots[i].bgImage.color = slotHighlightColor;
			}
			else
			{
				slots[i].bgImage.color = slotRegularColor;
			}
		}
	}
}
