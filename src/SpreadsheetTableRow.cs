/*
 * A lightweight view that pairs a table with a row index and reads cells on demand, so it reflects
 * the table's current arrayData. A row built with the default constructor, or after Reset, has no
 * table and returns empty values. Init lets the table's Try methods reuse one instance.
 */
using UnityEngine;

public class SpreadsheetTableRow {
    public SpreadsheetTable table;
    int tableRowIndex;

    public SpreadsheetTableRow() {

    }

    public SpreadsheetTableRow(int row, SpreadsheetTable table) {
        Init(row, table);
    }

    public void Init(int row, SpreadsheetTable table) {
        this.tableRowIndex = row;
        this.table = table;
    }

    public void Reset() {
        this.table = null;
        this.tableRowIndex = 0;
    }

    public string GetValueFromColumnIndex(int index) {
        if(table == null) {
            return string.Empty;
        }

        // A column index outside the row returns an empty string instead of throwing.
        if (index >= 0 && index < table.arrayData[tableRowIndex].Length) {
            return table.arrayData[tableRowIndex][index];
        }

        return string.Empty;
    }

    public string GetValueFromColumn(string columnName) {
        if (table == null) {
            return string.Empty;
        }

        // The column is looked up by header name on every call. For example, if "Name" is header
        // column 2 but this row has only 2 cells, the result is an empty string.
        int colIndex = table.GetColumnIndexByName(columnName);

        if (colIndex >= 0 && colIndex < table.arrayData[tableRowIndex].Length) {
            return GetValueFromColumnIndex(colIndex);
        }

        return string.Empty;
    }

    public string[] GetRowArrayData() {
        if(table == null) {
            Debug.LogWarning("Tried to retrieve spreadsheet row array data for an object that has not been set up");
            return new string[0];
        }

        // Returns the table's own row array, not a copy, so writing into it changes the table.
        return table.arrayData[tableRowIndex];
    }
}
