/*
 * Extends the timeline picture record with a food entry and table and wall colours.
 */
using UnityEngine;
using System;

[Serializable]
public class TimelineFoodPicture : TimelinePicture
{	
	public string foodKey;
	public int foodSpreadsheetNumber;
	public Color tableColor;
	public Color wallColor;
	
}
