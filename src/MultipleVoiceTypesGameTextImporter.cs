/// <summary>
/// Stores up to five voice variants for each row under the key and under the key with "a" to "d"
/// appended. It starts from the "dialogue1 - normal" column, or from the "normal" column when the
/// first lookup gives -1.
/// </summary>
public class MultipleVoiceTypesGameTextImporter : SpreadsheetDatabaseGameTextImporter
{
    protected override void ProcessRow(SpreadsheetDatabase database, SpreadsheetTable table, string key, string[] row)
    {
        // The fallback lookup runs when the first lookup returns -1, which this code takes to mean
        // the column is absent. Example: with "normal" at column 3 in a 6-cell row, texts go to
        // key, keya and keyb.
        int voiceTypeIndex = table.GetColumnIndexByName("dialogue1 - normal");
        if(voiceTypeIndex == -1)
        {
            voiceTypeIndex = table.GetColumnIndexByName("normal");
        }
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
    }
}
