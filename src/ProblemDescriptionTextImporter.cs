/*
 * Stores problem-description text. The "normal" column goes under the row key, and up to four
 * following columns go under the suffixes a to d. Column 1 is always stored as key plus
 * "_display", and column 2 as key plus "_message" when it qualifies.
 */
using UnityEngine;

public class ProblemDescriptionTextImporter : SpreadsheetDatabaseGameTextImporter {
    protected override void ProcessRow(SpreadsheetDatabase database, SpreadsheetTable table, string key, string[] row) {
        // The header lookup runs once per row, and its result is used as the base for all the
        // suffixed columns.
        int normalColumn = table.GetColumnIndexByName("normal");

        database.AddGameText(key, row[normalColumn]);

        if (normalColumn + 1 < row.Length) {
            database.AddGameText(key + "a", row[normalColumn + 1]);
        }

        if (normalColumn + 2 < row.Length) {
            database.AddGameText(key + "b", row[normalColumn + 2]);
        }

        if (normalColumn + 3 < row.Length) {
            database.AddGameText(key + "c", row[normalColumn + 3]);
        }

        if (normalColumn + 4 < row.Length) {
            database.AddGameText(key + "d", row[normalColumn + 4]);
        }

        database.AddGameText(key + "_display", row[1]);

        // Column 2 becomes a message only when it is non-empty and contains no '[' character. Any
        // cell holding a bracket is left out of the game text.
        if (!string.IsNullOrEmpty(row[2]) && !row[2].Contains("[")) {
            database.AddGameText(key + "_message", row[2]);
        }
    }
}
