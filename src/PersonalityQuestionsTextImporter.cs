/*
 * Imports personality-question rows. The "Subject" column's text is stored under the row key. Up
 * to five following columns are stored under the key with the suffixes a to e, each only when the
 * row is long enough.
 */
using UnityEngine;

public class PersonalityQuestionsTextImporter : SpreadsheetDatabaseGameTextImporter {
    protected override void ProcessRow(SpreadsheetDatabase database, SpreadsheetTable table, string key, string[] row) {
        int idx = table.GetColumnIndexByName("Subject");

        if (idx == -1) {
            Debug.LogError("Failed to import personality questions for table " + table.name);

            // With the header missing, column 1 is used as the subject. For example, a row of 4
            // cells then adds key, keya and keyb from cells 1 to 3, and no c, d or e entries.
            idx = 1;
        }

        database.AddGameText(key, row[idx]);

        if (idx + 1 < row.Length) {
            database.AddGameText(key + "a", row[idx + 1]);
        }

        if (idx + 2 < row.Length) {
            database.AddGameText(key + "b", row[idx + 2]);
        }

        if (idx + 3 < row.Length) {
            database.AddGameText(key + "c", row[idx + 3]);
        }

        if (idx + 4 < row.Length) {
            database.AddGameText(key + "d", row[idx + 4]);
        }
        if (idx + 5 < row.Length) {
            database.AddGameText(key + "e", row[idx + 5]);
        }
    }
}
