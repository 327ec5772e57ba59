/*
 * Holds a named table as a jagged string array whose row 0 is the header. Rows can be found by
 * first-column key or by a named column's value. Lookups return either a new row view or, through
 * the Try methods, fill a row the caller supplies. Column names are matched against the header
 * with ToolBox.StringCompare, while key lookups use plain string equality.
 */
using System.Xml.Serialization;
using UnityEngine;

public class SpreadsheetTable {
    public string name;

    /// <summary>
    /// Starts as an empty array, so a table that was never loaded reports zero rows instead of
    /// null.
    /// </summary>
    public string[][] arrayData = new string[0][];

    public SpreadsheetTableRow GetRowByIndex(int index) {
        if (index >= 0 && index < arrayData.Length) {
            return new SpreadsheetTableRow(index, this);
        }

        return null;
    }

    /// <summary>
    /// The caller supplies a row object that Init fills in, so one instance can be reused. On
    /// failure it returns false and leaves the row untouched.
    /// </summary>
    public bool TryGetRowByIndex(int index, ref SpreadsheetTableRow row) {
        if (index > -1 && index < arrayData.Length) {
            row.Init(index, this);
            return true;
        }

        return false;
    }

    public SpreadsheetTableRow GetRowByKey(string key) {
        int index = GetRowIndexByKey(key);

        if (index > -1) {
            return new SpreadsheetTableRow(index, this);
        }

        return null;
    }

    public bool TryGetRowByKey(string key, ref SpreadsheetTableRow row) {
        int index = GetRowIndexByKey(key);

        if (index > -1) {
            row.Init(index, this);
            return true;
        }

        return false;
    }

    /// <summary>
    /// The scan starts at row 0, so the header row can match too; the first match wins, and -1
    /// means no match.
    /// </summary>
    public int GetRowIndexByKey(string key) {
        for (int i = 0; i < arrayData.Length; i++) {
            if (arrayData[i][0] == key) {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Returns -1 both for an empty table and for a name that is not in the header; callers have to
    /// check for it.
    /// </summary>
    public int GetColumnIndexByName(string columnName) {
        if (arrayData.Length > 0) {
            for (int i = 0; i < arrayData[0].Length; i++) {
                if (ToolBox.StringCompare(arrayData[0][i], columnName)) {
                    return i;
                }
            }
        }

        return -1;
    }

    public string GetValue(string key, string columnName) {
        SpreadsheetTableRow row = GetRowByKey(key);

        if (row != null) {
            return row.GetValueFromColumn(columnName);
        }

        // Returns an empty string both when the key is missing and when the column is missing, so
        // the two cases look the same.
        return string.Empty;
    }

    public SpreadsheetTableRow GetRowWithColumnValue(string columnName, string columnValue) {
        int rowIndex = GetRowIndexWithColumnValue(columnName, columnValue);

        if (rowIndex > -1) {
            return new SpreadsheetTableRow(rowIndex, this);
        }

        return null;
    }

    public bool TryGetRowWithColumnValue(string columnName, string columnValue, ref SpreadsheetTableRow row) {
        int rowIndex = GetRowIndexWithColumnValue(columnName, columnValue);

        if (rowIndex > -1) {
            row.Init(rowIndex, this);
            return true;
        }

        return false;
    }

    public int GetRowIndexWithColumnValue(string columnName, string columnValue) {
        int colIndex = GetColumnIndexByName(columnName);

        // Rows are scanned from 0, header included, and only the first matching row index is
        // returned.
        for (int i = 0; i < arrayData.Length; i++) {
            if (ToolBox.StringCompare(arrayData[i][colIndex], columnValue)) {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Collects every matching row in table order and returns an empty list when nothing matches.
    /// </summary>
    public BetterList<SpreadsheetTableRow> GetAllRowsWithColumnValue(string columnName, string columnValue) {
        int colIndex = GetColumnIndexByName(columnName);

        BetterList<SpreadsheetTableRow> rows = new BetterList<SpreadsheetTableRow>();

        for (int i = 0; i < arrayData.Length; i++) {
            if (ToolBox.StringCompare(arrayData[i][colIndex], columnValue)) {
                rows.Add(new SpreadsheetTableRow(i, this));
            }
        }

        return rows;
    }

    public bool IsValid() {
        // A table that holds only its header row still counts as valid, because only the name and
        // the row count are checked.
        return !string.IsNullOrEmpty(this.name) && arrayData.Length > 0;
    }
}
