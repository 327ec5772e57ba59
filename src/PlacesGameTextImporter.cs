/*
 * Imports place names from column 1 under each row key. Where the table has an "NPC Occupation"
 * column, that cell is also stored under the key plus "_occupation".
 */
using UnityEngine;

public class PlacesGameTextImporter : SpreadsheetDatabaseGameTextImporter {
    private int npcOccupationColumn = -1;

    public override void Process(SpreadsheetDatabase database, string tableName) {
        SpreadsheetTable table = database.GetTable(tableName);
        // The column index is looked up once per table, before the rows are processed.
        // base.Process then calls ProcessRow for each row, and this field carries the index into
        // those calls.
        npcOccupationColumn = table.GetColumnIndexByName("NPC Occupation");

        base.Process(database, tableName);
    }

    protected override void ProcessRow(SpreadsheetDatabase database, SpreadsheetTable table, string key, string[] row) {
        database.AddGameText(key, row[1]);

        // A missing header leaves -1, which this check skips so no occupation text is added.
        if (npcOccupationColumn >= 0 && npcOccupationColumn < row.Length) {
            database.AddGameText(key + "_occupation", row[npcOccupationColumn]);
        }
    }
}
