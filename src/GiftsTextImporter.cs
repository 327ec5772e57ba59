/// <summary>
/// Stores each row's second cell under its key and its third cell under key + "_desc".
/// </summary>
public class GiftsTextImporter : SpreadsheetDatabaseGameTextImporter
{
    protected override void ProcessRow(SpreadsheetDatabase database, SpreadsheetTable table, string key, string[] row)
    {
        database.AddGameText(key, row[1]);
        database.AddGameText(key + "_desc", row[2]);
    }
}
