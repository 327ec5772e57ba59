using System;
using UnityEngine;

public static class HouseInteriorCreator {

	/// <summary>
	/// These working buffers and the row are shared by every call, so calls must not overlap, and a
	/// returned list must be used before the next call.
	/// </summary>
	private static BetterList<int> workingIntList = BetterList<int>.Create (256);
	private static BetterList<string> workingStringList = BetterList<string>.Create (16);
	private static SpreadsheetTableRow reusableSpreadsheetRow = new SpreadsheetTableRow ();

	/// <summary>
	/// Every part is rolled independently from the "house_decoration" table, so any two parts can
	/// land on the same design.
	/// </summary>
	public static HouseInterior CreateInterior (string townKey, StereoType stereotype1, StereoType stereotype2) {

		HouseInterior returnInterior = new HouseInterior ();

		returnInterior.townKey = townKey;

		SpreadsheetTable houseInteriorColoursTable = SpreadsheetDatabase.Instance.GetTable ("interior_colours");

		// Poker Face scene
		SpreadsheetTable houseDecorationTable = SpreadsheetDatabase.Instance.GetTable ("house_decoration");

		returnInterior.definitionList.Add (CreateHouseInteriorPartDefinition ("back wall", houseDecorationTable, houseInteriorColoursTable, stereotype1, stereotype2));													 
		returnInterior.definitionList.Add (CreateHouseInteriorPartDefinition ("ceiling", houseDecorationTable, houseInteriorColoursTable, stereotype1, stereotype2));													 
		returnInterior.definitionList.Add (CreateHouseInteriorPartDefinition ("floor", houseDecorationTable, houseInteriorColoursTable, stereotype1, stereotype2));    												
		returnInterior.definitionList.Add (CreateHouseInteriorPartDefinition ("curtain", houseDecorationTable, houseInteriorColoursTable, stereotype1, stereotype2));   												
		returnInterior.definitionList.Add (CreateHouseInteriorPartDefinition ("lamp", houseDecorationTable, houseInteriorColoursTable, stereotype1, stereotype2));    												
		returnInterior.definitionList.Add (CreateHouseInteriorPartDefinition ("wall", houseDecorationTable, houseInteriorColoursTable, stereotype1, stereotype2));    												
		returnInterior.definitionList.Add (CreateHouseInteriorPartDefinition ("seating", houseDecorationTable, houseInteriorColoursTable, stereotype1, stereotype2));    												
		HouseInteriorPartDefinition standingLeftPartDefinition = CreateHouseInteriorPartDefinition ("standing left", houseDecorationTable, houseInteriorColoursTable, stereotype1, stereotype2);    												
		returnInterior.definitionList.Add (standingLeftPartDefinition);
		HouseInteriorPartDefinition standingRightPartDefinition = CreateHouseInteriorPartDefinition ("standing right", houseDecorationTable, houseInteriorColoursTable, stereotype1, stereotype2);    												
		returnInterior.definitionList.Add (standingRightPartDefinition);
		returnInterior.definitionList.Add (CreateHouseInteriorPartDefinition ("table", houseDecorationTable, houseInteriorColoursTable, stereotype1, stereotype2));    												
		HouseInteriorPartDefinition tableObjectPartDefinition = CreateHouseInteriorPartDefinition ("table object", houseDecorationTable, houseInteriorColoursTable, stereotype1, stereotype2);    												
		returnInterior.definitionList.Add (tableObjectPartDefinition);		  	

		// When both standing slots roll the same design, the right one takes the left one's first
		// two colours, so the pair matches.
		if (ToolBox.StringCompare (standingLeftPartDefinition.key, standingRightPartDefinition.key)) {
			standingRightPartDefinition.colorNumber1 = standingLeftPartDefinition.colorNumber1;
			standingRightPartDefinition.colorNumber2 = standingLeftPartDefinition.colorNumber2;

		} //need this here because they might come up with the same pot plant and it might be different sprites but the sprite editor trusts me to be sure

		//poker face scene: if table decoration has the id in teh designs that I need to add to it, add a 2nd set
		if (ToolBox.StringCompare (tableObjectPartDefinition.key, "#hdTableDec04") && houseDecorationTable.TryGetRowByKey(tableObjectPartDefinition.key, ref reusableSpreadsheetRow)) {

			// Column 5 of the design row lists its allowed colour keys, separated by commas.
			string colorArrayFromSpreadsheet = reusableSpreadsheetRow.GetValueFromColumnIndex(5);
			string[] allColorArray = colorArrayFromSpreadsheet.Split (',');
			int secondColorRow = tableObjectPartDefinition.colorNumber1;

			// The loop repeats until it draws a colour row other than colorNumber1. It only ends
			// if column 5 holds at least one such colour.
			while (secondColorRow == tableObjectPartDefinition.colorNumber1) {

				string token = allColorArray[UnityEngine.Random.Range(0, allColorArray.Length)];
				secondColorRow = houseInteriorColoursTable.GetRowIndexByKey (token);
			}

			int thirdColorRow = tableObjectPartDefinition.colorNumber1;
			// The third colour must differ from both earlier colours, so column 5 needs three
			// distinct colour rows.
			while (thirdColorRow == tableObjectPartDefinition.colorNumber1 || thirdColorRow == secondColorRow) {

				string token = allColorArray[UnityEngine.Random.Range(0, allColorArray.Length)];
				thirdColorRow = houseInteriorColoursTable.GetRowIndexByKey (token);
			}

			HouseInteriorPartDefinition secondTableObjectPartDefinition = new HouseInteriorPartDefinition ();
			secondTableObjectPartDefinition.identifier = "table object 2";
			secondTableObjectPartDefinition.key = tableObjectPartDefinition.key;
			secondTableObjectPartDefinition.colorNumber1 = secondColorRow;
			secondTableObjectPartDefinition.colorNumber2 = thirdColorRow;
			returnInterior.definitionList.Add (secondTableObjectPartDefinition);		  	
		} //end poker face scene extra table decoration
		
		return returnInterior;
	}

	/// <summary>
	/// Picks a random design whose column 1 or 2 names this part, then rolls its colours. If no row
	/// matches, key stays null and all colours stay 0.
	/// </summary>
	private static HouseInteriorPartDefinition CreateHouseInteriorPartDefinition (string partIdentifier, SpreadsheetTable houseDecorationTable, SpreadsheetTable houseInteriorColoursTable, StereoType stereotype1, StereoType stereotype2) {

		HouseInteriorPartDefinition partDefinition = new HouseInteriorPartDefinition();
		partDefinition.identifier = partIdentifier;

		// The work list is the shared buffer, cleared here, so the returned definition must not
		// keep a reference to it.
		BetterList<string> allDesignsOfThisType = workingStringList;
		allDesignsOfThisType.Clear();
		for (int i = 0; i < houseDecorationTable.arrayData.Length; i++) {

			if (ToolBox.StringCompare (houseDecorationTable.arrayData [i] [1], partIdentifier) || ToolBox.StringCompare (houseDecorationTable.arrayData [i] [2], partIdentifier)) {
				allDesignsOfThisType.Add (houseDecorationTable.arrayData [i] [ 0]);
			}
		}

		if (allDesignsOfThisType.Count > 0) {
				
			string key = allDesignsOfThisType [UnityEngine.Random.Range(0, allDesignsOfThisType.Count)];
			partDefinition.key = key;

			//sometimes supply different colors for this
			StereoType whichStereotype 	= (ToolBox.RandomBool() == false) ? stereotype2 : stereotype1;

			//get colors
			if (houseDecorationTable.TryGetRowByKey (key, ref reusableSpreadsheetRow)) {

				partDefinition.colorNumber1 = GetColorNumberForHouseAssetSprite (reusableSpreadsheetRow.GetValueFromColumnIndex (5),  houseInteriorColoursTable, whichStereotype);

				// Rows shorter than 9 columns have no secondary colour, and rows shorter than 12
				// have no third. Each missing colour gets 1.
				if (reusableSpreadsheetRow.GetRowArrayData().Length > 8) { //if the d, secondary color

					// Passing colorNumber1 as the excluded row keeps the secondary colour
					// different from the primary.
					partDefinition.colorNumber2 = GetColorNumberForHouseAssetSprite (reusableSpreadsheetRow.GetValueFromColumnIndex (8),  houseInteriorColoursTable, whichStereotype, partDefinition.colorNumber1);

					if (reusableSpreadsheetRow.GetRowArrayData().Length > 11) {

						// With probabilityCanBeZero false, colours with no weight for this
						// stereotype still enter the draw once, so a listed third colour is still
						// used.
						partDefinition.colorNumber3 = GetColorNumberForHouseAssetSprite (reusableSpreadsheetRow.GetValueFromColumnIndex (11),  houseInteriorColoursTable, whichStereotype, -1, false);
					} else {

						partDefinition.colorNumber3 = 1;						
					}

				} else {

					partDefinition.colorNumber2 = 1;
					partDefinition.colorNumber3 = 1;
				}

			}

	} //if more 0, hand something out

		return partDefinition;
	}

	/// <summary>
	/// Returns a weighted random row index from the comma-separated colour keys. It returns 2 if
	/// keys exist but none qualify, and 1 for an empty string.
	/// </summary>
	private static int GetColorNumberForHouseAssetSprite (string colorArrayStr, SpreadsheetTable houseInteriorColoursTable, StereoType stereotype, int excludeNumber = -1, bool probabilityCanBeZero = true) {

		int colorNumber = -1;
		string[] allColorArray = null;

		if (string.IsNullOrEmpty (colorArrayStr) == false) {
	
						allColorArray = colorArrayStr.Split (',');
					
					string[][] houseInteriorColoursData = houseInteriorColoursTable.arrayData;
		
					CharacterAssetProbabilityReader columnReader = new CharacterAssetProbabilityReader (houseInteriorColoursTable);
		
					//get a list of color indexes that are explicitly for that stereotype, then randomly pick from that list.
					//if that list is empty, try to make a list of neutral indexes and randomly pick from those
					//if that list is empty, return color 1
			
					if (allColorArray.Length > 0) {
						// Each row is added once per probability point. For example, row A with
						// probability 3 and row B with probability 1 makes A come up 3 times in 4.
						BetterList<int> specificColorList = workingIntList;
						specificColorList.Clear();
			
						for (int i = 0; i < allColorArray.Length; i++) {
				
							int probability = 0;
							int rowIndex = houseInteriorColoursTable.GetRowIndexByKey (allColorArray [i]);
							// The excluded row is skipped whatever its probability.
							if (excludeNumber != rowIndex) {
								probability = columnReader.GetProbability (rowIndex, (int)stereotype);
								if (probability > 0) { //if the row in Pet Colours has some indicated probability for this stereotype, add it and set that vthe number that many instances, so the rpobability is effect
									for (int ii = 0; ii < probability; ii++) {
										specificColorList.Add (rowIndex); 
									}
								} else if (probabilityCanBeZero == false)  {
									specificColorList.Add (rowIndex); 
								}
							}
						}
			
						if (specificColorList.Count > 0) {
				
							colorNumber = specificColorList [UnityEngine.Random.Range (0, specificColorList.Count)];
						} 
					}
		}
		
		if (colorNumber == -1) {

			if (allColorArray != null && allColorArray.Length > 0) {
			
				colorNumber = 2; //color 1 is "null", so if we got no colors, lets set it to color 2 as we assume that all designs should have some sort of colors
		
			} else {
				colorNumber = 1;
			}
		}
		
		return colorNumber;
	}

}
