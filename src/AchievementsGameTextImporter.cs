/// <summary>
/// Stores each achievement row's Name cell under its key, and stores the Description cell under the
/// key plus "_desc" when the row is long enough to reach that column.
/// </summary>
public class AchievementsGameTextImporter : SpreadsheetDatabaseGameTextImporter
{
    int nameColumn = -1;
    int descriptionColumn = -1;

    /// <summary>
    /// The column positions are kept in the fields before base.Process runs, so ProcessRow reads
    /// the positions of the current table.
    /// </summary>
    public override void Process(SpreadsheetDatabase database, string tableName)
    {
        SpreadsheetTable achievements = database.GetTable(tableName);
        nameColumn = achievements.GetColumnIndexByName("Name");
        descriptionColumn = achievements.GetColumnIndexByName("Description");

        base.Process(database, tableName);
    }

    protected override void ProcessRow(SpreadsheetDatabase database, SpreadsheetTable table, string key, string[] row)
    {
        database.AddGameText(key, row[nameColumn]);
        
        // Rows that are shorter than the Description column get no description text.
        if(descriptionColumn < row.Length)
        {
            database.AddGameText(key + "_desc", row[descriptionColumn]);
        }
    }
}
