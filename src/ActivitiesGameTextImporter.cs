/// <summary>
/// Stores each row's second cell under its key and its third cell under the key with "a" appended.
/// </summary>
public class ActivitiesGameTextImporter : SpreadsheetDatabaseGameTextImporter
{
    protected override void ProcessRow(SpreadsheetDatabase database, SpreadsheetTable table, string key, string[] row)
    {
        database.AddGameText(key, row[1]);
        database.AddGameText(key + "a", row[2]);
    }
}
