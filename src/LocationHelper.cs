/*
 * Static lookups that answer where things are in the town: which house holds a character's couple,
 * which buildings exist, who is scheduled at a key this hour, and what the "places", "houses" and
 * "interests" spreadsheet tables give for opening hours, rent, sprites and scores. Many methods
 * rescan GameWorld.GameState.kittyvilleBuildings, couples or event lists on each call. They place
 * a character by the schedule activity for GameTime.CurrentHour. Keys containing "home" count as
 * houses, and the bare "home" stands for a character's own house. Shared static buffers hold rows,
 * characters and buildings, so results kept in them last only until the next call.
 */
using UnityEngine;

public static class LocationHelper
{
    /// <summary>
    /// Column indices of the opening and closing hours in the "places" table, read with
    /// GetValueFromColumnIndex rather than by header name.
    /// </summary>
    private static readonly int placesTableOpeningTimeColumn = 16;
    private static readonly int placesTableClosingTimeColumn = 17;
    /// <summary>
    /// Bare key meaning a character's own home; any key containing it is treated as a house by
    /// IsLocationAHouse, IsLocationOpen and the other substring checks below.
    /// </summary>
    public static readonly string homeString = "home";
    public static readonly string unconfirmedString = "tbc";
    public static readonly string outOfTownLocationKey = "#location033";
    public static readonly string kittyTowers = "#locationKittyHQ";
    public static readonly string salon = "#location004";
    public static readonly string recruitmentCenter = "#location038";
    public static readonly string abandonedMansion = "#location030";
    /// <summary>
    /// Single row buffer shared by the spreadsheet lookups here; lookups reset or refill it, so a
    /// row read in one method does not survive a call to another.
    /// </summary>
    private static SpreadsheetTableRow reusableSpreadsheetRow = new SpreadsheetTableRow();
    /// <summary>
    /// Returned by GetCharactersAtLocation when returnReusableList is true, so every such call
    /// clears and refills the same list a caller may still be holding.
    /// </summary>
    private static BetterList<Character> reusableCharacterList = new BetterList<Character>();
    /// <summary>
    /// Scratch copy of the building list that GetRandomActivityLocationInTown shrinks as it rejects
    /// candidates.
    /// </summary>
    private static BetterList<Building> reusableBuildingList = new BetterList<Building>();

    /// <summary>
    /// Gives the townKey of the character's house building, or the bare "home" string when no house
    /// lists the character in its couple.
    /// </summary>
    public static string GetHouseKeyForCharacter(Character character)
    {
        Building building = GetHouseBuildingForCharacter(character);
        if(building != null)
        {
            return building.townKey;
        }
        return homeString;
    }

    /// <summary>
    /// Returns null unless both characters have a house; two members of the same couple get their
    /// building's proximity data against itself.
    /// </summary>
    public static BuildingProximity GetProximityDataForCharactersHouses(Character character1, Character character2)
    {
        Building buildingOne = GetHouseBuildingForCharacter(character1);
        Building buildingTwo = GetHouseBuildingForCharacter(character2);

        if (buildingOne != null && buildingTwo != null)
        {
            return buildingOne.GetProxmityData(buildingTwo);
        }

        return null;
    }

    /// <summary>
    /// Linear scan for the first House building whose couple has the character in either slot;
    /// houses without a couple are skipped, and null means none matched.
    /// </summary>
    public static Building GetHouseBuildingForCharacter(Character character)
    {
        for (int i = 0; i < GameWorld.GameState.kittyvilleBuildings.size; i++)
        {
            if (GameWorld.GameState.kittyvilleBuildings[i].buildingType == BuildingType.House && GameWorld.GameState.kittyvilleBuildings[i].couple != null)
            {
                if (GameWorld.GameState.kittyvilleBuildings[i].couple.character1 == character || GameWorld.GameState.kittyvilleBuildings[i].couple.character2 == character)
                {
                    return GameWorld.GameState.kittyvilleBuildings[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Substring test, so both the bare "home" and any town key containing it count as a house.
    /// </summary>
    public static bool IsLocationAHouse(string locationKey)
    {
        if (locationKey.Contains(homeString))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A utility is exactly the salon or the recruitment center key; the utility filters in
    /// GetNumberOfActivityLocationsInTown and CheckBuildAllPOIAchievement rely on this.
    /// </summary>
    public static bool IsLocationAUtility(string locationKey)
    {
        return ToolBox.StringCompare(locationKey, salon) || ToolBox.StringCompare(locationKey, recruitmentCenter);
    }

    /// <summary>
    /// Looks the house key up in the "houses" table and returns its "Upgraded Key" cell, or null
    /// when the key has no row.
    /// </summary>
    public static string GetUpgradeKeyForHouse(string houseKey)
    {
        SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("houses");
        reusableSpreadsheetRow.Reset();
        SpreadsheetTableRow row = reusableSpreadsheetRow;
        if (table.TryGetRowByKey(houseKey, ref row))
        {
            string upgradedKey = row.GetValueFromColumn("Upgraded Key");
            return upgradedKey;
        }
        return null;
    }

    /// <summary>
    /// Returns the "Upgrade Cost" cell parsed as uint, or 0 when the house has no row; uint.Parse
    /// throws if the cell is empty or not a number.
    /// </summary>
    public static uint GetUpgradeCostForHouse(string houseKey)
    {
        SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("houses");
        reusableSpreadsheetRow.Reset();
        SpreadsheetTableRow row = reusableSpreadsheetRow;
        if (table.TryGetRowByKey(houseKey, ref row))
        {
            string upgradePrice = row.GetValueFromColumn("Upgrade Cost");
            return uint.Parse(upgradePrice);
        }
        return 0;
    }

    /// <summary>
    /// The bare "home" is rejected first because GetHouseKeyForCharacter returns that same string
    /// for a character without a house. Example: a character with no house and location "home"
    /// would otherwise compare equal and pass as their own house.
    /// </summary>
    public static bool IsLocationOwnHouse(Character character, string location)
    {
        if (ToolBox.StringCompare(location, homeString))
        { // just in case
            Debug.Log("Location is 'home' string when checking if location is own house.");
            return false;
        }

        string houseKey = GetHouseKeyForCharacter(character);
        return ToolBox.StringCompare(houseKey, location);
    }

    /// <summary>
    /// Any key containing "home" is shown as the word "home"; other keys are looked up through
    /// GameText.GetString.
    /// </summary>
    public static string GetLocationNameFromKey(string key)
    {
        if (key.Contains("home"))
        {
            return "home";
        }

        return GameText.GetString(key);
    }

    public static bool IsOutOfTownLocation(string key)
    {
        return ToolBox.StringCompare(key, outOfTownLocationKey);
    }

    public static bool IsUnconfirmedLocation(string key)
    {
        return ToolBox.StringCompare(key, unconfirmedString);
    }

    /// <summary>
    /// Accepts the bare "home" at once; every other key must match the spreadsheet key of a built
    /// place of interest.
    /// </summary>
    public static bool IsLocationInGameWorld(string locationKey)
    {
        if (ToolBox.StringCompare(locationKey, homeString))
        { // Homes are always in the game!
            return true;
        }
        return IsLocationKeyInGameWorld(locationKey);
    }

    /// <summary>
    /// Matches against spreadsheetKey, not townKey, and only among PlaceOfInterest buildings, so
    /// house keys are never found here.
    /// </summary>
    public static bool IsLocationKeyInGameWorld(string locationKey)
    {
        for (int i = 0; i < GameWorld.GameState.kittyvilleBuildings.size; i++)
        {
            if (GameWorld.GameState.kittyvilleBuildings[i].buildingType == BuildingType.PlaceOfInterest)
            {
                if (ToolBox.StringCompare(GameWorld.GameState.kittyvilleBuildings[i].spreadsheetKey, locationKey))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Takes a comma-separated key list; a "home" entry makes it true at once, otherwise each place
    /// of interest's spreadsheet key is searched for in the list until one is present.
    /// </summary>
    public static bool DoesAnyLocationInStringExistInGameWorld(string delimitedLocationString)
    {
        if (ToolBox.DelimitedStringContains(delimitedLocationString, ",", homeString))
        {
            return true;
        }

        for (int i = 0; i < GameWorld.GameState.kittyvilleBuildings.size; i++)
        {
            if (GameWorld.GameState.kittyvilleBuildings[i].buildingType == BuildingType.PlaceOfInterest)
            {
                if (ToolBox.DelimitedStringContains(delimitedLocationString, ",", GameWorld.GameState.kittyvilleBuildings[i].spreadsheetKey))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Both building overloads resolve the building to its townKey; the default returnReusableList
    /// hands back the shared list.
    /// </summary>
    public static BetterList<Character> GetCharactersAtLocation(Building building, bool returnReusableList = true)
    {
        return GetCharactersAtLocation(building.townKey, returnReusableList);
    }

    public static BetterList<Character> GetCharactersAtLocation(Building building, ref BetterList<Character> listToUpdate)
    {
        return GetCharactersAtLocation(building.townKey, ref listToUpdate);
    }

    /// <summary>
    /// With returnReusableList false a fresh list is built, which a caller needs when it keeps the
    /// result past another call to these methods.
    /// </summary>
    public static BetterList<Character> GetCharactersAtLocation(string key, bool returnReusableList = true)
    {
        BetterList<Character> newList = null;
        if (returnReusableList)
        {
            newList = reusableCharacterList;
            newList.Clear();
        }
        else
        {
            newList = new BetterList<Character>();
        }

        return GetCharactersAtLocation(key, ref newList);
    }

    /// <summary>
    /// Position comes from schedules, not from building occupancy: each couple member whose
    /// activity for the current hour names this key is added. A null listToUpdate is replaced with
    /// a new list, which is why it is passed by ref; a non-null one is cleared first.
    /// </summary>
    public static BetterList<Character> GetCharactersAtLocation(string key, ref BetterList<Character> listToUpdate)
    {
        if (listToUpdate == null)
        {
            listToUpdate = new BetterList<Character>();
        }
        else
        { // Clear
            listToUpdate.Clear();
        }

        for (int i = 0; i < GameWorld.GameState.couples.size; i++)
        {
            ScheduleActivity coupleOneActivity = GameWorld.GameState.couples[i].character1.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour);
            if (coupleOneActivity != null && ToolBox.StringCompare(coupleOneActivity.location, key))
            {
                listToUpdate.Add(GameWorld.GameState.couples[i].character1);
            }

            ScheduleActivity coupleTwoActivity = GameWorld.GameState.couples[i].character2.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour);
            if (coupleTwoActivity != null && ToolBox.StringCompare(coupleTwoActivity.location, key))
            {
                listToUpdate.Add(GameWorld.GameState.couples[i].character2);
            }
        }

        return listToUpdate;
    }

    /// <summary>
    /// A "home" activity resolves to the character's own house building, or null if they have none;
    /// a missing activity gives null; any other activity location is looked up as a town key.
    /// </summary>
    public static Building GetLocationOfCharacter(Character character)
    {
        ScheduleActivity scheduleActivity = character.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour);
        if (scheduleActivity != null && ToolBox.StringCompare(scheduleActivity.location, homeString))
        {
            return GetHouseBuildingForCharacter(character);
        }

        // A missing activity for the hour gives no building.
        if (scheduleActivity == null)
        {
            return null;
        }
        return GetLocationFromTownKey(scheduleActivity.location);        
    }

    /// <summary>
    /// Returns a random location from the array that currently exists in the game, or the default location if there is none
    /// </summary>
    public static string GetRandomExistingLocationFromArray(string[] locations, string defaultLocation)
    {
        BetterList<string> existingLocations = new BetterList<string>();

        for (int i = 0; i < locations.Length; i ++)
        {
            // The default is left out of the candidates so it comes back only as the fallback.
            // Example: {"home", K, default} with K not built leaves {"home"}, since
            // IsLocationInGameWorld accepts the bare "home", and that is returned.
            if (!ToolBox.StringCompare(locations[i], defaultLocation) && IsLocationInGameWorld(locations[i]))
            {
                existingLocations.Add(locations[i]);
            }
        }

        if (existingLocations.size == 0)
        {
            return defaultLocation;
        }

        // Random.Range with int arguments excludes the upper bound, so the index stays within 0 to
        // size - 1.
        int randomIndex =  UnityEngine.Random.Range(0, existingLocations.size);
        string randomLocation = existingLocations[randomIndex];

        return randomLocation;
    }
    
    /// <summary>
    /// Returns the townKey of a random building that passes the filters, or an empty string.
    /// </summary>
    public static string GetRandomActivityLocationInTown(bool includeHouses = false, bool includeUtilities = true)
    {
        // A count of zero returns an empty string before any random draw.
        if (GetNumberOfActivityLocationsInTown(includeHouses) == 0)
        {
            return string.Empty;
        }

        reusableBuildingList.Clear();
        reusableBuildingList.AddRange(GameWorld.GameState.kittyvilleBuildings);

        // Loop until found
        int randomIndex = -1;
        Building building = null;
        // Each rejected building is removed and randomIndex goes back to -1, which keeps the loop
        // going; every rejection shrinks the list, so the loop runs at most once per building and
        // a kept building ends it.
        while (randomIndex < 0 && reusableBuildingList.Count > 0)
        {
            bool goodBuilding = true;
            randomIndex = UnityEngine.Random.Range(0, reusableBuildingList.Count);
            building = reusableBuildingList[randomIndex];

            // Filter out certain buildings
            if (building.buildingType == BuildingType.KittyHQ)
            {
                goodBuilding = false;
            }
            else if (ToolBox.StringCompare(building.spreadsheetKey, outOfTownLocationKey))
            {
                goodBuilding = false;
            }
            else if (!includeHouses && building.buildingType == BuildingType.House)
            {
                goodBuilding = false;
            }
            else if(!includeUtilities && (ToolBox.StringCompare(building.spreadsheetKey, salon) || ToolBox.StringCompare(building.spreadsheetKey, recruitmentCenter)))
            {
                goodBuilding =  false;
            }

            if (!goodBuilding)
            {
                reusableBuildingList.RemoveAt(randomIndex);
                randomIndex = -1;
                building = null;
            }
        }

        if (building != null)
        {
            return building.townKey;
        }
        
        return string.Empty;
    }
    
    /// <summary>
    /// Counts places of interest, and houses only when includeHouses is set, skipping
    /// BuildingType.KittyHQ and the out-of-town key, and utilities when includeUtilities is false.
    /// </summary>
    public static int GetNumberOfActivityLocationsInTown(bool includeHouses = false, bool includeUtilities = true)
    {
        int numberOfActivityLocations = 0;
        for (int i = 0; i < GameWorld.GameState.kittyvilleBuildings.size; i++)
        {
            // Filter out certain buildings
            if (GameWorld.GameState.kittyvilleBuildings[i].buildingType == BuildingType.KittyHQ)
            {
                continue;
            }

            // Skips every type other than PlaceOfInterest and House, and skips House too when
            // includeHouses is false. Example: a House with includeHouses false fails both tests
            // and is skipped.
            if (GameWorld.GameState.kittyvilleBuildings[i].buildingType != BuildingType.PlaceOfInterest && (GameWorld.GameState.kittyvilleBuildings[i].buildingType != BuildingType.House || includeHouses == false))
            {
                continue;
            }

            if (IsOutOfTownLocation(GameWorld.GameState.kittyvilleBuildings[i].spreadsheetKey))
            {
                continue;
            }

            if(!includeUtilities)
            {
                if (IsLocationAUtility(GameWorld.GameState.kittyvilleBuildings[i].spreadsheetKey))
                {
                    continue;
                }
            }
            
            numberOfActivityLocations++;
        }

        return numberOfActivityLocations;
    }

    /// <summary>
    /// Allocates a new list on each call holding every place of interest except the out-of-town
    /// one; utilities are included.
    /// </summary>
    public static BetterList<Building> GetPublicLocationsInTown()
    {
        BetterList<Building> publicLocations = new BetterList<Building>();
        for (int i = 0; i < GameWorld.GameState.kittyvilleBuildings.size; i++)
        {
            // Filter out certain buildings
            if (GameWorld.GameState.kittyvilleBuildings[i].buildingType != BuildingType.PlaceOfInterest)
            {
                continue;
            }

            if (IsOutOfTownLocation(GameWorld.GameState.kittyvilleBuildings[i].spreadsheetKey))
            {
                continue;
            }

            publicLocations.Add(GameWorld.GameState.kittyvilleBuildings[i]);
        }
        return publicLocations;
    }

    /// <summary>
    /// Returns the "Rent" cell of the "places" row parsed as int, or 0 when the key has no row.
    /// </summary>
    public static int GetLocationRent(string buildingKey)
    {
        SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("places");
        reusableSpreadsheetRow.Reset();
        SpreadsheetTableRow row = reusableSpreadsheetRow;
        if (table.TryGetRowByKey(buildingKey, ref row))
        {
            string costString = row.GetValueFromColumn("Rent");
            return int.Parse(costString);
        }
        return 0;
    }

    /// <summary>
    /// A key with no "places" row is open only if it contains "home"; a found place outside its
    /// hours is closed. The open hour is inclusive and the close hour exclusive, so open 9, close
    /// 17 is open at 9 and closed at 17.
    /// </summary>
    public static bool IsLocationOpen(string buildingKey, int hourToCheck)
    {
        SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("places");
        reusableSpreadsheetRow.Reset();
        SpreadsheetTableRow row = reusableSpreadsheetRow;
        if (table.TryGetRowByKey(buildingKey, ref row))
        {
            // Hours past 23 wrap onto the clock, e.g. 26 becomes 2, so a caller can ask about
            // times after midnight.
            if (hourToCheck > 23)
            {
                hourToCheck %= 24;
            }

            // Both cells must hold integers; int.Parse throws otherwise.
            int openTime = int.Parse(row.GetValueFromColumnIndex(placesTableOpeningTimeColumn));
            int closeTime = int.Parse(row.GetValueFromColumnIndex(placesTableClosingTimeColumn));
            if (openTime == 0 && closeTime == 24)
            { // Avoid all the confusion (we are always open)
                return true;
            }

            // Closing before opening means the hours run past midnight. Example: open 20, close 2.
            // At hour 22 the close becomes 26, so 22 falls in 20 to 26 and is open. At hour 1 the
            // open becomes -4, so 1 falls in -4 to 2 and is open. At hour 12 the close becomes
            // 26, so it is closed.
            if (closeTime < openTime)
            {
                if (hourToCheck >= closeTime)
                {
                    closeTime += 24;
                }
                else
                {
                    openTime -= 24;
                }
            }

            if (hourToCheck >= openTime && hourToCheck < closeTime)
            { // we're open
                return true;
            }
        }
        else if (buildingKey.Contains(homeString))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Defaults to 0 when the key has no row; together with the closing default of 24 this gives
    /// the all-day pair that IsLocationOpen treats as always open.
    /// </summary>
    public static int GetLocationOpeningTime(string buildingKey)
    {
        SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("places");
        reusableSpreadsheetRow.Reset();
        SpreadsheetTableRow row = reusableSpreadsheetRow;
        if (table.TryGetRowByKey(buildingKey, ref row))
        {
            int openTime = int.Parse(row.GetValueFromColumnIndex(placesTableOpeningTimeColumn));
            return openTime;
        }
        return 0;
    }

    /// <summary>
    /// Defaults to 24 when the key has no row.
    /// </summary>
    public static int GetLocationClosingTime(string buildingKey)
    {
        SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("places");
        reusableSpreadsheetRow.Reset();
        SpreadsheetTableRow row = reusableSpreadsheetRow;
        if (table.TryGetRowByKey(buildingKey, ref row))
        {
            int closeTime =  int.Parse(row.GetValueFromColumnIndex(placesTableClosingTimeColumn));
            return closeTime;
        }
        return 24;
    }

    /// <summary>
    /// Only house keys are graded: the building found by town key supplies a spreadsheet key whose
    /// "houses" row holds the level at column index 17. Non-house keys and unknown buildings return
    /// 1.
    /// </summary>
    public static int GetLocationAffluenceLevel(string townKey)
    {
        if(townKey.Contains(LocationHelper.homeString))
        {
            SpreadsheetTable houseTable = SpreadsheetDatabase.Instance.GetTable("houses");
            Building building = GameWorld.GameState.GetBuilding(townKey);
            if(building != null)
            {
                SpreadsheetTableRow row = houseTable.GetRowByKey(building.spreadsheetKey);
                int levelIndex = int.Parse(row.GetValueFromColumnIndex(17));
                return levelIndex;
            }
        }
        
        return 1;
    }

    /// <summary>
    /// Both tables keep the sprite name at column index 2; houses are found through the building's
    /// spreadsheet key, places by the key itself. An unknown house building or a key with no
    /// "places" row returns null.
    /// </summary>
    public static string GetSpriteNameForLocation(string locationKey)
    {
        Building building = GameWorld.GameState.GetBuilding(locationKey);
        if (locationKey.Contains(homeString))
        {
            if (building == null)
            {
                return null;
            }
            SpreadsheetTable housesTable = SpreadsheetDatabase.Instance.GetTable("houses");
            SpreadsheetTableRow housesRow = housesTable.GetRowByKey(building.spreadsheetKey);
            return housesRow.GetValueFromColumnIndex(2);
        }
        else
        {
            SpreadsheetTable placesTable = SpreadsheetDatabase.Instance.GetTable("places");
            SpreadsheetTableRow placesRow = placesTable.GetRowByKey(locationKey);
            if (placesRow != null)
            {
                return placesRow.GetValueFromColumnIndex(2);
            }
        }
        return null;
    }

    /// <summary>
    /// Scores a location for a character. This will be used by deciding systems for NPCs
    /// </summary>
    public static int ScoreLocationForCharacter(Character character, string locationKey)
    {
        // House keys score only when they are the character's own house; any other house,
        // including the bare "home", scores 0.
        if (locationKey.Contains(homeString))
        {
            if (IsLocationOwnHouse(character, locationKey))
            {
                SpreadsheetTable housesTable = SpreadsheetDatabase.Instance.GetTable("houses");
                Building building = GameWorld.GameState.GetBuilding(locationKey);
                if (building != null)
                {
                    SpreadsheetTableRow housesRow = reusableSpreadsheetRow;
                    housesRow.Reset();
                    if (housesTable.TryGetRowByKey(building.spreadsheetKey, ref housesRow))
                    {
                        // The house level picks the column and the occupation success level picks
                        // the row of "house_vs_affluence". Example: success level 2 in a level 3
                        // house reads row index 2, column index 3.
                        int levelIndex = int.Parse(housesRow.GetValueFromColumnIndex(17));
                        int successIndex = character.Occupation.successLevel;
                        SpreadsheetTable housesVsAffluenceTable = SpreadsheetDatabase.Instance.GetTable("house_vs_affluence");
                        SpreadsheetTableRow housesVsAffluenceRow = housesVsAffluenceTable.GetRowByIndex(successIndex);
                        return int.Parse(housesVsAffluenceRow.GetValueFromColumnIndex(levelIndex));
                    }
                }
            }
            return 0;
        }
        else if (string.IsNullOrEmpty(locationKey))
        {
            return 0;
        }
        else
        {
            SpreadsheetTable placesTable = SpreadsheetDatabase.Instance.GetTable("places");
            SpreadsheetTableRow placesRow = reusableSpreadsheetRow;
            placesRow.Reset();
            if (placesTable.TryGetRowByKey(locationKey, ref placesRow))
            {
                // Places store one score per outer type starting at column index 5, the same block
                // GetHighestScoringStereotypeForLocation reads. Example: outerTypeNumber 4 reads
                // column index 9.
                return int.Parse(placesRow.GetValueFromColumnIndex(5 + character.outerTypeNumber));
            }
            return 0;
        }
    }

    /// <summary>
    /// Returns the higest scoring stereotype in the location. If there are multiple stereotypes with the same score, a random one 
    /// will be picked from the highest scoring stereotypes.
    /// </summary>
    public static StereoType GetHighestScoringStereotypeForLocation(string locationKey)
    {
        SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("places");
        SpreadsheetTableRow row = reusableSpreadsheetRow;
        row.Reset();
        BetterList<StereoType> highestStereotypes = new BetterList<StereoType>();
        int highestScore = -10; // min value: overall score -- theoretical lowest event score for each stereotype 

        bool foundLocation = table.TryGetRowByKey(locationKey, ref row);
        if (foundLocation)
        {
            // Walks the ten stereotype columns, indices 5 to 14, as stereotype values 0 to 9; a
            // higher score restarts the tie list and an equal score joins it. Example: scores 3,
            // 5, 5 and lower give the list {1, 2}, from which one is returned at random.
            for (int i = 0; i <= 9; i++)
            {
                int currentScore = int.Parse(row.GetValueFromColumnIndex(5 + i));
                if (currentScore > highestScore)
                {
                    highestScore = currentScore;
                    highestStereotypes.Clear();
                    highestStereotypes.Add((StereoType)i);
                }
                else if (currentScore == highestScore)
                {
                    highestStereotypes.Add((StereoType)i);
                }
            }
        }
        else
        { // If we can't find the location, send a random stereotype
            // The int Random.Range excludes 10, so this covers the same values 0 to 9 as the
            // columns read above.
            return (StereoType)UnityEngine.Random.Range(0, 10); 
        }         

        return highestStereotypes[UnityEngine.Random.Range(0, highestStereotypes.Count)];
    }

    /// <summary>
    /// Returns the list of events planned for a character at the location that are due to start now
    /// </summary>
    public static BetterList<PlannedEvent> PlannedEventsForCharacterAtLocationAndCurrentTime(Character character, Building building)
    {
        BetterList<PlannedEvent> foundCharacterPlannedEvents = new BetterList<PlannedEvent>();
        // Uses the shared character list, so it reflects who is scheduled at the building this
        // hour and is overwritten by the next shared-list call.
        BetterList<Character> charactersAtLocation = GetCharactersAtLocation(building, true);

        // No use to look for planned events in amnesia town: those are always one-day only 
        if (!ToolBox.StringCompare(building.spreadsheetKey, outOfTownLocationKey))
        {
            for (int i = 0; i < GameWorld.GameState.plannedEvents.size; i++)
            {
                PlannedEvent foundPlannedEvent = GameWorld.GameState.plannedEvents[i];
                // A null character matches events of any client; the event's location must equal
                // the building's town key.
                if ((character == null || foundPlannedEvent.clientCharacterID == character.GetCharacterID()) && ToolBox.StringCompare(foundPlannedEvent.locationKey, building.townKey))
                {
                    // Check if planned for current day and hour. Can be a bit late but planned for within the hour
                    if (foundPlannedEvent.specificDate.Date == GameWorld.GameTime.CurrentDateTime.Date)
                    {
                        if (foundPlannedEvent.specificDate.Hour == GameWorld.GameTime.CurrentHour)
                        {
                            // Due means the same date and hour with the current minute at or past
                            // the planned one. Example: planned 14:20 is due at 14:35, not yet at
                            // 14:10, and no longer at 15:05 because the hour differs.
                            if (GameWorld.GameTime.CurrentDateTime.Minute >= foundPlannedEvent.specificDate.Minute)
                            {
                                // check whether other character is at location. If not, continue to next planned event
                                Character otherCharacter = ToolBox.Find<Character>(charactersAtLocation, c => c.GetCharacterID() == foundPlannedEvent.otherCharacterID);
                             
                                // An event with another character needs that character scheduled
                                // here now, unless the event is flagged valid for a single
                                // character.
                                if(otherCharacter != null || foundPlannedEvent.isValidSingleCharacterEvent == true)
                                {
                                    foundCharacterPlannedEvents.Add(foundPlannedEvent);
                                }
                            }
                        }
                    }
                }
            }
        }
        return foundCharacterPlannedEvents;
    }

    /// <summary>
    /// Collects the character's problems whose last action is SpeakWithOtherCharacter and whose
    /// target is someone else scheduled at this building now. Both current activities must allow
    /// minor-event interruption, and the two characters must share an activity or each be in one
    /// with no other characters.
    /// </summary>
    public static BetterList<CharacterProblem> ProblemsToHelpCharacterWithAtLocation(Character character, Building building)
    {
        BetterList<CharacterProblem> foundCharacterProblems = new BetterList<CharacterProblem>();
        BetterList<Character> charactersAtLocation = GetCharactersAtLocation(building, true);

        ScheduleActivity charAct = character.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour);

        // Problems caused by SpeakWithCharacterAction problems are is minor events 
        // Only follow this guideline if the activity can be interrupted by minor events
        if (ActivityHelper.ActivityCanBeInterruptedByMinorEvent(charAct))
        {
            for (int i = 0; i < character.Relationships.problems.problemList.size; i++)
            {
                // Only check for SpeakWithOtherCharacter action problems
                if (character.Relationships.problems.problemList[i].GetLastActionTaken().actionType == CharacterProblem.ProblemActionType.SpeakWithOtherCharacter)
                {
                    // Only check that problems that originated from another character
                    if (character.Relationships.problems.problemList[i].problemOpinion.targetCharacterID != character.GetCharacterID())
                    {
                        // Check if the other character is at LOCATION
                        for (int j = 0; j < charactersAtLocation.size; j++)
                        {
                            Character c = charactersAtLocation[j];

                            if (c.GetCharacterID() == character.Relationships.problems.problemList[i].problemOpinion.targetCharacterID)
                            { // Found other character
                                                                              
                                ScheduleActivity otherCharAct = c.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour);
                                
                                // Only check if the other character is doing the same activity or if both of us are not interacting with other characters
                                if (otherCharAct == charAct || (charAct.otherCharacterIDs.size == 0 && otherCharAct.otherCharacterIDs.size == 0))
                                {
                                    // Only involve other character if the other guy's activity can be interrupted by minor events
                                    if (ActivityHelper.ActivityCanBeInterruptedByMinorEvent(otherCharAct))
                                    {
                                        foundCharacterProblems.Add(character.Relationships.problems.problemList[i]);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        return foundCharacterProblems;
    }

    /// <summary>
    /// Passes no character, so any player event at the location counts.
    /// </summary>
    public static bool DoesLocationHavePlayerEvent(string location)
    {
        return DoesLocationHavePlayerEventForCharacter(location);
    }

    /// <summary>
    /// Returns true at the first event whose location matches and whose client is the character, or
    /// at the first location match when character is null.
    /// </summary>
    public static bool DoesLocationHavePlayerEventForCharacter(string location, Character character = null)
    {
        for (int i = 0; i < GameWorld.GameState.gameSimulation.playerEventList.size; i++)
        {
            if (ToolBox.StringCompare(GameWorld.GameState.gameSimulation.playerEventList[i].location, location))
            {
                if (character == null || GameWorld.GameState.gameSimulation.playerEventList[i].clientCharacterID == character.GetCharacterID())
                { //If no character is passed, check all events at location
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Collects, in list order, the player events that DoesLocationHavePlayerEventForCharacter
    /// would test true for; a new list is allocated on each call.
    /// </summary>
    public static BetterList<PlayerEvent> PlayerEventsForCharacterAtLocation(Character character, string location)
    {
        BetterList<PlayerEvent> events = new BetterList<PlayerEvent>();
        for (int i = 0; i < GameWorld.GameState.gameSimulation.playerEventList.size; i++)
        {
            if (ToolBox.StringCompare(GameWorld.GameState.gameSimulation.playerEventList[i].location, location))
            {
                if (character == null || GameWorld.GameState.gameSimulation.playerEventList[i].clientCharacterID == character.GetCharacterID())
                { //If no character is passed, check all events at location
                    events.Add(GameWorld.GameState.gameSimulation.playerEventList[i]);
                }
            }
        }
        return events;
    }

    public static Building GetLocationFromTownKey(string townKey)
    {
        return GameWorld.GameState.GetBuilding(townKey);
    }

    /// <summary>
    /// Counts interests whose "interests" row has a "Location" cell naming at least one existing
    /// place or "home"; keys without a row add nothing, and a repeated key counts again.
    /// </summary>
    public static int GetNumberOfInterestsThatCanBeDoneInGameWorld(string[] interestArray)
    {
        int locationCount = 0;

        SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("interests");
        for (int i = 0; i < interestArray.Length; i++)
        {
            reusableSpreadsheetRow.Reset();
            if(table.TryGetRowByKey(interestArray[i], ref reusableSpreadsheetRow))
            {
                if (DoesAnyLocationInStringExistInGameWorld(reusableSpreadsheetRow.GetValueFromColumn("Location")))
                {
                    locationCount++;
                }
            }
        }
        return locationCount;
    }


    /// <summary>
    /// Checks if hour is considered night time
    /// </summary>
    public static bool IsNightTime()
    {
        return IsNightTime(GameWorld.GameTime.CurrentHour);
    }

    /// <summary>
    /// Checks if hour is considered night time
    /// </summary>
    public static bool IsNightTime(int hour)
    {
        // Night covers hours 21 to 23 and 0 to 4; hours 5 through 20 are day.
        if (hour < 5)
        {
            return true;
        }
        else if (hour >= 21)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The "Rain Vol" cell is a percentage scaled to a fraction, e.g. "80" gives 0.8; houses, keys
    /// with no row and unparseable cells give full volume 1.
    /// </summary>
    public static float GetLocationRainVolume(string locationKey)
    {
        if (!IsLocationAHouse(locationKey))
        {
            SpreadsheetTable placesTable = SpreadsheetDatabase.Instance.GetTable("places");
            if (placesTable.TryGetRowByKey(locationKey, ref reusableSpreadsheetRow))
            {
                string rainVol = reusableSpreadsheetRow.GetValueFromColumn("Rain Vol");
                float result = 1f;
                if (float.TryParse(rainVol, out result))
                {
                    return result / 100f;
                }
            }

        }
        return 1f;
    }

    /// <summary>
    /// Houses are never exterior; a place counts only when its "Is Exterior" cell compares equal to
    /// "yes" through ToolBox.StringCompare.
    /// </summary>
    public static bool IsLocationBackgroundExterior(string locationKey)
    {
        if (!IsLocationAHouse(locationKey))
        {
            SpreadsheetTable placesTable = SpreadsheetDatabase.Instance.GetTable("places");
            if (placesTable.TryGetRowByKey(locationKey, ref reusableSpreadsheetRow))
            {
                string boolString = reusableSpreadsheetRow.GetValueFromColumn("Is Exterior");
                if (!string.IsNullOrEmpty(boolString) && ToolBox.StringCompare(boolString, "yes"))
                {
                    return true;
                }
            }
        }
        return false;
    }
        
    /// <summary>
    /// Counts built places of interest other than utilities and the out-of-town key, unlocking the
    /// achievement once the count reaches its target and otherwise recording progress; nothing
    /// happens when it is already unlocked.
    /// </summary>
    public static void CheckBuildAllPOIAchievement()
    {
        if (!GameWorld.GameState.player.achievements.IsUnlocked("#achievement10"))
        {
            int numberOfPOIsBuilt = 0;
            for (int i = 0; i < GameWorld.GameState.kittyvilleBuildings.size; i++)
            {
                if (GameWorld.GameState.kittyvilleBuildings[i].buildingType == BuildingType.PlaceOfInterest &&
                    !IsLocationAUtility(GameWorld.GameState.kittyvilleBuildings[i].spreadsheetKey) &&
                    !IsOutOfTownLocation(GameWorld.GameState.kittyvilleBuildings[i].spreadsheetKey))
                {
                    numberOfPOIsBuilt++;
                }
            }

            // A count of 0 leaves progress untouched rather than reporting zero.
            if (numberOfPOIsBuilt > 0)
            {
                int target = GameWorld.GameState.player.achievements.GetAchievementTarget("#achievement10");
                if (numberOfPOIsBuilt >= target)
                {
                    GameWorld.GameState.player.achievements.UnlockAchievement("#achievement10");
                }
                else
                {
                    GameWorld.GameState.player.achievements.UpdateAchievementProgress("#achievement10", numberOfPOIsBuilt, target);
                }
            }
        }
    }
}
