/// <summary>
/// Stores up to five voice variants for each advice row, starting at the "normal" column, under the
/// key and under the key with "a" to "d" appended. It also stores the second cell under key +
/// "_display".
/// </summary>
public class AdviceDescriptionTextImporter : SpreadsheetDatabaseGameTextImporter
{
    protected override void ProcessRow(SpreadsheetDatabase database, SpreadsheetTable table, string key, string[] row)
    {
        // The column is looked up again for every row. Example: with "normal" at column 4 and a
        // 7-cell row, texts go to key, keya and keyb; the c and d checks fail because 7 and 8 are
        // not below 7.
        int voiceTypeIndex = table.GetColumnIndexByName("normal");
        database.AddGameText(key, row[voiceTypeIndex]);

        if(voiceTypeIndex + 1 < row.Length)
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

        database.AddGameText(key + "_display", row[1]);
    }
}
