/*
 * Fills each UI item from the weekly mission at the same index. Progress comes from the weekly
 * missions stat group, and the target count and coin bonus come from the weekly_missions table.
 */
using UnityEngine;

public class UIWeeklyMissionsList : MonoBehaviour
{
	public UIWeeklyMissionsItem[] items;

	private SpreadsheetTableRow spreadsheetRow = new SpreadsheetTableRow();

	public void Populate()
	{
		WeeklyMissions weeklyMissions = GameWorld.GameState.player.weeklyMissions;

		SpreadsheetTable weeklyMissionsTable = SpreadsheetDatabase.Instance.GetTable("weekly_missions");

		for (int i = 0; i < items.Length; ++i)
		{
			WeeklyMission weeklyMission = weeklyMissions.missionList[i];
			int currentValue = GameWorld.GameState.stats.GetIntStatValue(weeklyMission.statName, StatStrings.weeklyMissionsGroupName);

			// A total of 1 and a reward of 10 are used when the table has no row for the mission
			// key.
			int totalValue = 1;
			int rewardValue = 10;
			string header = GameText.GetString(weeklyMission.key);

			if (weeklyMissionsTable.TryGetRowByKey(weeklyMission.key, ref spreadsheetRow))
			{
				totalValue = int.Parse(spreadsheetRow.GetValueFromColumn("count"));
				rewardValue = int.Parse(spreadsheetRow.GetValueFromColumn("bonus"));
			}

			items[i].Populate(header, currentValue, totalValue, rewardValue);
		}
	}
}
