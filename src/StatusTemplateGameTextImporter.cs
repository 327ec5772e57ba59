/*
 * Stores the parts of a status template. The "part 1" column goes under key plus "_p1", and the
 * following columns go under _p2, _p3 and _p4. Storing stops at the first missing or empty cell.
 */
using UnityEngine;

public class StatusTemplateGameTextImporter : SpreadsheetDatabaseGameTextImporter {
    protected override void ProcessRow(SpreadsheetDatabase database, SpreadsheetTable table, string key, string[] row) {
        int part1Column = table.GetColumnIndexByName("part 1");

        database.AddGameText(key + "_p1", row[part1Column]);

        // The checks are nested, so a gap ends the sequence. For example, with "part 1" at column
        // 2 and cell 3 empty, only _p1 is added, even if cell 4 holds text.
        if (part1Column + 1 < row.Length && !string.IsNullOrEmpty(row[part1Column + 1])) {
            database.AddGameText(key + "_p2", row[part1Column + 1]);

            if (part1Column + 2 < row.Length && !string.IsNullOrEmpty(row[part1Column + 2])) {
                database.AddGameText(key + "_p3", row[part1Column + 2]);

                if (part1Column + 3 < row.Length && !string.IsNullOrEmpty(row[part1Column + 3])) {
                    database.AddGameText(key + "_p4", row[part1Column + 3]);
                }
            }
        }
    }
}
