/// <summary>
/// Stores up to six comment variants for each row, read from the "Option1" column onward, under the
/// key and under the key with "a" to "e" appended.
/// </summary>
public class KittyCommentsTextImporter : SpreadsheetDatabaseGameTextImporter
{
    protected override void ProcessRow(SpreadsheetDatabase database, SpreadsheetTable table, string key, string[] row)
    {
        // The column is looked up again for every row. Example: with "Option1" at column 2 and a
        // 5-cell row, texts go to key, keya and keyb only, because 5 is not below 5.
        int voiceTypeIndex = table.GetColumnIndexByName("Option1");
        database.AddGameText(key, row[voiceTypeIndex]);

        if (voiceTypeIndex + 1 < row.Length)
        {
            database.AddGameText(key + "a", row[voiceTypeIndex + 1]);
        }

        if (voiceTypeIndex + 2 < row.Length)
        {
            database.AddGameText(key + "b", row[voiceTypeIndex + 2]);
        }

        if (voiceTypeIndex + 3 < row.Length)
        {
            database.AddGameText(key + "c", row[voiceTypeIndex + 3]);
        }

        if (voiceTypeIndex + 4 < row.Length)
        {
            database.AddGameText(key + "d", row[voiceTypeIndex + 4]);
        }

        if (voiceTypeIndex + 5 < row.Length)
        {
            database.AddGameText(key + "e", row[voiceTypeIndex + 5]);
        }
    }
}
