/*
 * Holds a place's name with its occupation, activity and interest counts, and their sum.
 */
using UnityEngine;

public class PlaceOfInterestDebugInfo {

	public string name = "";
	public int occupationCount = 0;
	public int activityCount = 0;
	public int interestCount = 0;

	public PlaceOfInterestDebugInfo()
	{

	}

	public int Total()
	{
		return occupationCount + activityCount + interestCount;
	}
}
