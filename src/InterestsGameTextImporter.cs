/// <summary>
/// Stores each row's fourth cell under its key, and its second and third cells under the key with
/// "a" and "b" appended.
/// </summary>
public class InterestsGameTextImporter : SpreadsheetDatabaseGameTextImporter
{
    protected override void ProcessRow(SpreadsheetDatabase database, SpreadsheetTable table, string key, string[] row)
    {
        // always use the full display name
        database.AddGameText(key, row[3]);
        database.AddGameText(key + "a", row[1]);
        database.AddGameText(key + "b", row[2]);
    }
}
