/*
 * Builds a debug list of how often each place name is referenced by the interests, occupations and
 * activities spreadsheets. CountAll clears earlier results and UI rows, then tallies the Location
 * column of each table into placesList by source type. It then sorts the places by total and
 * creates one item row per place under the scroll view's content.
 */
using UnityEngine;
using UnityEngine.UI;

public class CountPlacesOfInterestUsageController : MonoBehaviour
{

	/// <summary>
	/// Holds one entry per distinct place name. GetInfo finds an existing entry, and a new one is
	/// appended the first time a name is seen.
	/// </summary>
	BetterList<PlaceOfInterestDebugInfo> placesList = new BetterList<PlaceOfInterestDebugInfo>();
	public ScrollRect scrollRect;
	public CountPlaceOfInterestItem itemPrefab;
	// Use this for initialization
	void Start()
	{
		CountAll();
	}

	void CountAll()
	{
		placesList.Clear();
		// Removes the rows from any earlier count so that repeated calls do not duplicate items.
		for (int i = scrollRect.content.childCount - 1; i >= 0; i--)
		{
			Destroy(scrollRect.content.GetChild(i).gameObject);
		}

		SpreadsheetTable interestTable = SpreadsheetDatabase.Instance.GetTable("interests");
		CountPlacesOfInterest(interestTable, interestTable.GetColumnIndexByName("Location"), SpreadsheetType.Interest);

		SpreadsheetTable occupationTable = SpreadsheetDatabase.Instance.GetTable("occupations");
		CountPlacesOfInterest(occupationTable, occupationTable.GetColumnIndexByName("Location"), SpreadsheetType.Occupation);

		SpreadsheetTable activityTable = SpreadsheetDatabase.Instance.GetTable("activities");
		CountPlacesOfInterest(activityTable, activityTable.GetColumnIndexByName("Location"), SpreadsheetType.Activity);

		// Sorts in descending order, because comparing b to a puts the highest Total() first;
		// totals 7, 3 and 5 come out as 7, 5, 3.
		placesList.Sort(delegate(PlaceOfInterestDebugInfo a, PlaceOfInterestDebugInfo b)
			{
				return b.Total().CompareTo(a.Total());
			});
		for (int i = 0; i < placesList.size; i++)
		{
			AddItem(placesList[i]);
		}
	}

	void CountPlacesOfInterest(SpreadsheetTable table, int columnNumber, SpreadsheetType spreadsheetType)
	{
		//start at 1 to skip headers
		for (int i = 1; i < table.arrayData.Length; i++)
		{
			// Rows shorter than the Location column are skipped instead of indexing past their
			// end.
			if (columnNumber < table.arrayData[i].Length)
			{
				string strData = table.arrayData[i][columnNumber];
				CountPlacesOfInterestFromString(strData, spreadsheetType);
			}
		}
	}

	void CountPlacesOfInterestFromString(string strData, SpreadsheetType spreadsheetType)
	{
		// Cells marked "n/a" add nothing; any other cell is split on commas and each name in it is
		// counted.
		if (!ToolBox.StringCompare(strData, "n/a"))
		{
			string[] placeNames = ToolBox.GetArrayFromCommaSeperatedString(strData);
			for (int i = 0; i < placeNames.Length; i++)
			{
				// The lookup uses ToolBox.StringCompare, so names it treats as equal share one
				// entry.
				PlaceOfInterestDebugInfo info = GetInfo(placeNames[i]);
				if (info == null)
				{
					info = new PlaceOfInterestDebugInfo();
					info.name = placeNames[i];
					placesList.Add(info);
				}
				// The table type picks which counter rises; a place listed in two interest rows
				// and one activity row ends with interestCount 2 and activityCount 1.
				if (spreadsheetType == SpreadsheetType.Activity)
				{
					info.activityCount++;
				}
				else if (spreadsheetType == SpreadsheetType.Interest)
				{
					info.interestCount++;
				}
				else if (spreadsheetType == SpreadsheetType.Occupation)
				{
					info.occupationCount++;
				}
			}
		}
	}

	PlaceOfInterestDebugInfo GetInfo(string placeName)
	{
		for (int i = 0; i < placesList.size; i++)
		{
			if (ToolBox.StringCompare(placesList[i].name, placeName))
			{
				return placesList[i];
			}
		}
		return null;
	}

	void AddItem(PlaceOfInterestDebugInfo info)
	{
		// Each item is populated before it is parented with the flag false and then activated.
		GameObject itemObject = Instantiate(itemPrefab.gameObject);
		CountPlaceOfInterestItem item = itemObject.GetComponent<CountPlaceOfInterestItem>();
		item.Populate(info);
		SceneToolbox.SetParent(itemObject, scrollRect.content.gameObject, false);
		SceneToolbox.SetActive(itemObject, true);
	}
	enum SpreadsheetType
	{
		Occupation,
		Interest,
		Activity
	}
}
