/*
 * Reads per-line dialogue metadata from a named spreadsheet. Setup loads the table and finds the
 * speaker, animation, bubble and kitty columns by header name. After that, a lookup by line key
 * returns those four cells or reports that the key is absent. Setup must run before any lookup,
 * because the table reference starts out null.
 */
using UnityEngine;

public class DialogueAccessor {

    SpreadsheetTable spreadsheetTable;
    /// <summary>
    /// Default indices, replaced by whatever Setup finds in the header row.
    /// </summary>
    int speakerColumnIndex = 1;
    int animationColumnIndex = 2;
    int thoughtSpeechColumnIndex = 3;
    int kittyHashColumn = 4;

    public DialogueAccessor()
    {
    }

    public void Setup( string spreadsheetName)
    {
        spreadsheetTable = SpreadsheetDatabase.Instance.GetTable(spreadsheetName);
        speakerColumnIndex = spreadsheetTable.GetColumnIndexByName("speaker");
        animationColumnIndex = spreadsheetTable.GetColumnIndexByName("animation");
        thoughtSpeechColumnIndex = spreadsheetTable.GetColumnIndexByName("bubble");
        kittyHashColumn = spreadsheetTable.GetColumnIndexByName("kitty");
    }

    /// <summary>
    /// Returns false and leaves every ref argument unchanged when the key has no row.
    /// </summary>
    public bool ExtractInformation(string key, ref string character, ref string animation, ref string bubble, ref string kittyHash)
    {
        SpreadsheetTableRow row = spreadsheetTable.GetRowByKey(key);

        if (row != null)
        {
            character = row.GetValueFromColumnIndex(speakerColumnIndex);
            animation = row.GetValueFromColumnIndex(animationColumnIndex);
            bubble = row.GetValueFromColumnIndex(thoughtSpeechColumnIndex);
            kittyHash = row.GetValueFromColumnIndex(kittyHashColumn);
            return true;
        }

        return false;
    }

    public bool DoesLineExist(string key)
    {
        SpreadsheetTableRow row = spreadsheetTable.GetRowByKey(key);
        return (row == null) ? false : true;
    }
}
