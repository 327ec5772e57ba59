/// <summary>
/// Stores the third cell under each key and, when the row has a fourth cell, stores that cell under
/// key + "Plural".
/// </summary>
public class FriendsEnemiesGameTextImporter : SpreadsheetDatabaseGameTextImporter
{
    protected override void ProcessRow(SpreadsheetDatabase database, SpreadsheetTable table, string key, string[] row)
    {
        database.AddGameText(key, row[2]);

        if(row.Length > 3)
        {
            database.AddGameText(key + "Plural", row[3]);
        }
    }
}
