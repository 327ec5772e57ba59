/*
 * Loads CSV text resources into named tables and builds one flat key-to-text dictionary from them.
 * Initialise reads a config CSV in which each row after the header gives a table name in column 0
 * and a folder in column 1. An optional column 3 holds either a column number to copy straight
 * into game text or the key of an importer. Importers call back into AddGameText, which also
 * counts lines and words when stats were requested. The shared instance is created on first
 * access, and GetGameText replaces the player-name token each time text is read.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using System.IO;

public class SpreadsheetDatabaseGameTextStats {
    /// <summary>
    /// Counts one line per AddGameText call with non-null text, including calls that overwrite an
    /// existing key.
    /// </summary>
    public int lineCount = 0;
    public int wordCount = 0;
}

public class SpreadsheetDatabase {
    const string configFilePath = "TextFiles/SpreadsheetConfig";

    static SpreadsheetDatabase instance = null;

    Dictionary<string, SpreadsheetTable> tableDict = new Dictionary<string, SpreadsheetTable>();
    /// <summary>
    /// A later AddGameText under the same key replaces the earlier text, so config row order
    /// decides which table wins a shared key.
    /// </summary>
    Dictionary<string, string> gameText = new Dictionary<string, string>();

    /// <summary>
    /// Stays null unless Initialise is called with writeStats true, and AddGameText only counts
    /// while it is set.
    /// </summary>
    SpreadsheetDatabaseGameTextStats gameTextStats;

    public static SpreadsheetDatabase Instance {
        get {
            if (instance == null) {
                instance = new SpreadsheetDatabase();
            }

            return instance;
        }
    }

    public void Initialise(bool writeStats = false) {
        // Once any table is loaded, later calls return at once. A config with no data rows leaves
        // the dictionary empty, so a later call would run the load again.
        if (tableDict.Count > 0) {
            return;
        }

        TextAsset configText = (TextAsset)Resources.Load(configFilePath);

        string[][] arrayData = CSVHelper.LoadCSVFileAs2DArray(configText.text, true);

        Dictionary<string, SpreadsheetDatabaseGameTextImporter> gameTextImporterDict = GetGameTextImporters();

        if (writeStats) {
            gameTextStats = new SpreadsheetDatabaseGameTextStats();
        }

        // Row 0 of the config is its header, so loading starts at row 1.
        for (int i = 1; i < arrayData.Length; i++) {
            // For example, a config row with "Places" in column 0 and "World" in column 1 loads
            // the resource "TextFiles/World/Places" as the table "Places".
            string filepath = "TextFiles/" + arrayData[i][1] + "/" + arrayData[i][0];
            CreateNewTableFromFile(arrayData[i][0], filepath);

            if (arrayData[i].Length > 3) {
                int gameTextColumn = 0;

                // A number in column 3 that is zero or negative adds no game text. A positive
                // number copies that column. Text that is not a number is treated as an importer
                // key, and a key that is not in the dictionary is ignored.
                if (int.TryParse(arrayData[i][3], out gameTextColumn)) {
                    if (gameTextColumn > 0) {
                        AddTableToGameText(arrayData[i][0], gameTextColumn);
                    }
                }
                else {
                    AddTableToGameText(arrayData[i][0], gameTextImporterDict, arrayData[i][3]);
                }
            }
        }

        if (writeStats) {
            StringBuilder statsBuilder = new StringBuilder();
            statsBuilder.AppendFormat("Total Lines = {0}\n", gameTextStats.lineCount);
            statsBuilder.AppendFormat("Total Words = {0}\n", gameTextStats.wordCount);

            // The stats file is written to a relative path, which resolves against the process's
            // working directory.
            File.WriteAllText("text-stats.txt", statsBuilder.ToString());
        }
    }

    public SpreadsheetTable GetTable(string tableName) {
        if (tableDict.ContainsKey(tableName)) {
            return tableDict[tableName];
        }

        Debug.LogWarning("Tried to retrieve a spreadsheet table named " + tableName + " which does not exist.");
        // A missing table yields an empty, unnamed table instead of null, so callers loop over
        // zero rows and IsValid returns false.
        return new SpreadsheetTable();
    }

    public string GetGameText(string key) {
        if (!gameText.ContainsKey(key)) {
            return null;
        }

        // The name is inserted at read time, so this needs GameState.player to be set whenever
        // text is fetched.
        return gameText[key].Replace("@playerFirstName", GameWorld.GameState.player.firstName);
    }

    public void AddGameText(string key, string text) {
        gameText[key] = text;

        if (gameTextStats != null && text != null) {
            gameTextStats.lineCount++;
            // Splitting on a null separator splits on whitespace and drops empty entries, so
            // "Hello there  friend" counts as 3 words despite the double space.
            gameTextStats.wordCount += text.Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries).Length;
        }
    }

    void CreateNewTableFromFile(string tableName, string filepath) {
        if (!tableDict.ContainsKey(tableName)) {
            SpreadsheetTable table = new SpreadsheetTable();
            table.name = tableName;

            TextAsset tableText = (TextAsset)Resources.Load(filepath);
            table.arrayData = CSVHelper.LoadCSVFileAs2DArray(tableText.text, true);

            tableDict.Add(tableName, table);
        }
        else {
            // For a duplicate name, the first table loaded is kept. The config row that repeats
            // the name still goes on to add game text from that first table.
            Debug.Log("A table with the name " + tableName + " already exists.");
        }
    }

    void AddTableToGameText(string tableName, int gameTextColumn) {
        if (tableDict.ContainsKey(tableName)) {
            SpreadsheetTable table = GetTable(tableName);

            // Unlike the importers, this loop starts at row 0, so the header row is also added,
            // with its column 0 as the key.
            for (int i = 0; i < table.arrayData.Length; i++) {
                // Rows too short to reach the chosen column are skipped instead of adding a null
                // or empty entry.
                if (gameTextColumn < table.arrayData[i].Length) {
                    string lineKey = table.arrayData[i][0];
                    AddGameText(lineKey, table.arrayData[i][gameTextColumn]);
                }
            }
        }
    }

    void AddTableToGameText(string tableName, Dictionary<string, SpreadsheetDatabaseGameTextImporter> importerDict, string importerName) {
        if (tableDict.ContainsKey(tableName) && importerDict.ContainsKey(importerName)) {
            importerDict[importerName].Process(this, tableName);
        }
    }

    Dictionary<string, SpreadsheetDatabaseGameTextImporter> GetGameTextImporters() {
        Dictionary<string, SpreadsheetDatabaseGameTextImporter> importerDict = new Dictionary<string, SpreadsheetDatabaseGameTextImporter>();

        importerDict.Add("multipleVoices", new MultipleVoiceTypesGameTextImporter());
        importerDict.Add("interests", new InterestsGameTextImporter());
        importerDict.Add("activities", new ActivitiesGameTextImporter());
        importerDict.Add("friendsEnemies", new FriendsEnemiesGameTextImporter());
        importerDict.Add("problemDescription", new ProblemDescriptionTextImporter());
        importerDict.Add("adviceDescription", new AdviceDescriptionTextImporter());
        importerDict.Add("kittyComments", new KittyCommentsTextImporter());
        importerDict.Add("statusTemplate", new StatusTemplateGameTextImporter());
        importerDict.Add("gifts", new GiftsTextImporter());
        importerDict.Add("places", new PlacesGameTextImporter());
        importerDict.Add("personalityQuestions", new PersonalityQuestionsTextImporter());
        importerDict.Add("achievements", new AchievementsGameTextImporter());

        return importerDict;
    }
}
