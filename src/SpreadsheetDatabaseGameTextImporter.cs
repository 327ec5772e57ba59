/*
 * Base class for importers. Process fetches the named table and, for each row after the header,
 * calls ProcessRow with the row's column 0 as the key. Each subclass decides which game text a row
 * adds.
 */
using UnityEngine;

public abstract class SpreadsheetDatabaseGameTextImporter {
    public virtual void Process(SpreadsheetDatabase database, string tableName) {
        SpreadsheetTable table = database.GetTable(tableName);

        for (int i = 1; i < table.arrayData.Length; i++) {
            ProcessRow(database, table, table.arrayData[i][0], table.arrayData[i]);
        }
    }

    protected abstract void ProcessRow(SpreadsheetDatabase database, SpreadsheetTable table, string key, string[] row);
}
