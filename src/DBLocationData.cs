/*
 * Serializable location payload: a game ID, a town key and a spreadsheet key.
 */
using UnityEngine;

[System.Serializable]
public class DBLocationData {
	public int gameID;
	public string townKey;
	public string spreadsheetKey;
}
