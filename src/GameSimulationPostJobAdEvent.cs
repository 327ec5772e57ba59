/*
 * Generates and advertises jobs. CreateNewJobToBeOffered tries the town's non-house buildings in
 * random order, and sometimes offers a random place from the places table instead. It keeps only
 * occupations that fit the couples' success levels, the unlocked house tiers and the genders
 * present. The first location with a candidate yields a new Job, which is stored in this.job and
 * registered with the game state; ProcessEvent then posts that job as an advert. The static
 * scratch array and lists are shared by all instances and cleared before each use.
 */
using System;
using UnityEngine;

public class GameSimulationPostJobAdEvent : GameSimulationActivityBaseEvent
{
    /// <summary>
    /// CreateNewJobToBeOffered fills this, and ProcessEvent reads it, so it must be set before the
    /// event runs.
    /// </summary>
    public Job job;
    /// <summary>
    /// Holds the number of couple members at each success level from 1 to 4, indexed by level minus
    /// one.
    /// </summary>
    private static int[] characterSuccessLevelArray = new int[4];
    private static BetterList<string> potentialLocations = new BetterList<string>();
    private static BetterList<string> potentialOccupations = new BetterList<string>();

    public override void ProcessEvent(GameState gameState)
    {
        // A job with an empty town key passes; otherwise its location must still be in the game
        // world.
        if (string.IsNullOrEmpty(this.job.locationTownKey) || LocationHelper.IsLocationInGameWorld(this.job.locationTownKey))
        {
            // Jobs made by CreateNewJobToBeOffered carry the recruitment center character's ID and
            // post through that character. A value of -1 posts through the building at the job's
            // location instead.
            if (this.job.postingCharacterId != -1)
            {
                Character placeOfInterestCharacter = GameWorld.GameState.GetPlaceOfInterestCharacter(LocationHelper.recruitmentCenter);
                if (placeOfInterestCharacter != null)
                {
                    GameTools.socialMediaPosting.PostJobAdvert(placeOfInterestCharacter.GetDatabaseID(), placeOfInterestCharacter, this.job, this.dateTime, 0);
                }
            }
            else
            {
                // If no building matches the town key, no advert is posted.
                Building building = GameWorld.GameState.GetBuilding(this.job.locationTownKey);
                if (building != null)
                {
                    GameTools.socialMediaPosting.PostJobAdvert(building.GetDatabaseID(), null, this.job, this.dateTime, 0);
                }
            }
        }
    }

    public bool CreateNewJobToBeOffered()
    {
        GameSimulationPostJobAdEvent.potentialLocations.Clear();
        GameSimulationPostJobAdEvent.potentialOccupations.Clear();
        for (int i = 0; i < GameWorld.GameState.map.buildings.size; i++)
        {
            Building building = GameWorld.GameState.map.buildings[i];
            // Houses, the KittyHQ building type and the out-of-town building are excluded as job
            // locations.
            if (building.buildingType != BuildingType.House && building.buildingType != BuildingType.KittyHQ && building.spreadsheetKey != LocationHelper.outOfTownLocationKey)
            {
                GameSimulationPostJobAdEvent.potentialLocations.Add(GameWorld.GameState.map.buildings[i].townKey);
            }
        }
        // Each pass removes one random candidate, so every building is tried at most once. The
        // method returns true at the first building that yields an occupation and false once all
        // have been tried.
        while (GameSimulationPostJobAdEvent.potentialLocations.Count > 0)
        {
            string townKey = GameSimulationPostJobAdEvent.potentialLocations[UnityEngine.Random.Range(0, GameSimulationPostJobAdEvent.potentialLocations.size)];
            GameSimulationPostJobAdEvent.potentialLocations.Remove(townKey);
            // Falls back to the town key itself when no building is found for it.
            string locationSpreadsheetKey = townKey;
            Building building = GameWorld.GameState.map.GetBuilding(townKey);
            if (building != null)
            {
                locationSpreadsheetKey = building.spreadsheetKey;
            }
            string offeredLocationKey = locationSpreadsheetKey;
            int randomPlaceChance = 0;
            // The chance of offering a random place depends on how many candidates remain after
            // the removal: 2 or fewer gives 50 percent, 3 or 4 gives 15, and more gives 0. For
            // example, 5 buildings with one removed leaves 4, which gives 15 percent.
            if (GameSimulationPostJobAdEvent.potentialLocations.Count <= 2)
            {
                randomPlaceChance = 50;
            }
            else if (GameSimulationPostJobAdEvent.potentialLocations.Count <= 4)
            {
                randomPlaceChance = 15;
            }
            if (ToolBox.ProbabilityCheck(randomPlaceChance, 100))
            {
                SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("places");
                // The row index starts at 1, so row 0 is never picked; column 0 is taken as the
                // place key.
                offeredLocationKey = table.arrayData[UnityEngine.Random.Range(1, table.arrayData.Length)][0];
                // Rerolls while the place is LocationHelper.kittyTowers, the out-of-town key, or a
                // building still waiting to be tried.
                while (offeredLocationKey == LocationHelper.kittyTowers || offeredLocationKey == LocationHelper.outOfTownLocationKey || GameSimulationPostJobAdEvent.potentialLocations.Contains(offeredLocationKey))
                {
                    offeredLocationKey = table.arrayData[UnityEngine.Random.Range(1, table.arrayData.Length)][0];
                }
                // Clearing building makes the job not tied to a specific location and skips the
                // primary-location filter below.
                building = null;
            }
            BetterList<string> potentialOccupationsAtLocation = InterestOccupationHelper.GetPotentialOccupationsAtLocation(offeredLocationKey);
            // The counts are rebuilt for every candidate location.
            for (int j = 0; j < GameSimulationPostJobAdEvent.characterSuccessLevelArray.Length; j++)
            {
                GameSimulationPostJobAdEvent.characterSuccessLevelArray[j] = 0;
            }
            bool hasMale = false;
            bool hasFemale = false;
            for (int k = 0; k < GameWorld.GameState.couples.size; k++)
            {
                CharacterCouple characterCouple = GameWorld.GameState.couples[k];
                // Each success level must lie between 1 and 4, or the array index goes out of
                // range.
                GameSimulationPostJobAdEvent.characterSuccessLevelArray[characterCouple.character1.Occupation.successLevel - 1]++;
                GameSimulationPostJobAdEvent.characterSuccessLevelArray[characterCouple.character2.Occupation.successLevel - 1]++;
                // Gender number 0 sets hasMale and gender number 1 sets hasFemale.
                hasMale |= (characterCouple.character1.genderNumber == 0);
                hasMale |= (characterCouple.character2.genderNumber == 0);
                hasFemale |= (characterCouple.character1.genderNumber == 1);
                hasFemale |= (characterCouple.character2.genderNumber == 1);
            }
            int successLevelCap = 4;
            Progression progression = GameWorld.GameState.player.progression;
            // Levels above the highest unlocked house tier are zeroed and capped. Without tier 2
            // only level 1 remains, without tier 3 levels 1 and 2 remain, and without tier 4
            // levels 1 to 3 remain.
            if (!progression.IsUnlocked("house tier 2"))
            {
                GameSimulationPostJobAdEvent.characterSuccessLevelArray[1] = 0;
                GameSimulationPostJobAdEvent.characterSuccessLevelArray[2] = 0;
                GameSimulationPostJobAdEvent.characterSuccessLevelArray[3] = 0;
                successLevelCap = 1;
            }
            else if (!progression.IsUnlocked("house tier 3"))
            {
                GameSimulationPostJobAdEvent.characterSuccessLevelArray[2] = 0;
                GameSimulationPostJobAdEvent.characterSuccessLevelArray[3] = 0;
                successLevelCap = 2;
            }
            else if (!progression.IsUnlocked("house tier 4"))
            {
                GameSimulationPostJobAdEvent.characterSuccessLevelArray[3] = 0;
                successLevelCap = 3;
            }
            // If no counts remain, the minimum stays int.MaxValue and the maximum ends near
            // int.MinValue, so no occupation passes and this location is skipped.
            bool foundLowestLevel = false;
            int minSuccessLevel = int.MaxValue;
            int maxSuccessLevel = int.MinValue;
            // Minimum level: the lowest populated level if it holds more than half of the count
            // above it, otherwise one level higher. Maximum level: one above the highest populated
            // level, capped by successLevelCap. Example: counts [3,4,0,0] give 3 > 4/2, so min 1, and max
            // min(2+1, cap).
            for (int k = 0; k < GameSimulationPostJobAdEvent.characterSuccessLevelArray.Length; k++)
            {
                if (GameSimulationPostJobAdEvent.characterSuccessLevelArray[k] > 0)
                {
                    if (!foundLowestLevel)
                    {
                        int countAbove = 0;
                        for (int l = k + 1; l < GameSimulationPostJobAdEvent.characterSuccessLevelArray.Length; l++)
                        {
                            countAbove += GameSimulationPostJobAdEvent.characterSuccessLevelArray[l];
                        }
                        // This uses integer division: with 2 at the lowest level and 5 above, 2 >
                        // 5/2 = 2 fails, so the minimum moves up one level.
                        if (GameSimulationPostJobAdEvent.characterSuccessLevelArray[k] > countAbove / 2)
                        {
                            minSuccessLevel = k + 1;
                        }
                        else
                        {
                            minSuccessLevel = k + 2;
                        }
                        foundLowestLevel = true;
                    }
                    maxSuccessLevel = k + 1;
                }
            }
            maxSuccessLevel = Mathf.Min(maxSuccessLevel + 1, successLevelCap);
            SpreadsheetTable occupationsTable = SpreadsheetDatabase.Instance.GetTable("occupations");
            int rarityColumn = occupationsTable.GetColumnIndexByName("Rarity");
            int successColumn = occupationsTable.GetColumnIndexByName("Success");
            int maleColumn = occupationsTable.GetColumnIndexByName("Male");
            int femaleColumn = occupationsTable.GetColumnIndexByName("Female");
            int locationColumn = occupationsTable.GetColumnIndexByName("Location");
            int primaryLocationColumn = occupationsTable.GetColumnIndexByName("Primary Location");
            for (int j = 0; j < potentialOccupationsAtLocation.size; j++)
            {
                SpreadsheetTableRow rowByKey = occupationsTable.GetRowByKey(potentialOccupationsAtLocation[j]);
                int rarity = int.Parse(rowByKey.GetValueFromColumnIndex(rarityColumn));
                int occupationSuccessLevel = int.Parse(rowByKey.GetValueFromColumnIndex(successColumn));
                int maleAllowed = int.Parse(rowByKey.GetValueFromColumnIndex(15));
                int femaleAllowed = int.Parse(rowByKey.GetValueFromColumnIndex(16));
                // An occupation closed to males is kept only if a female couple member exists, and
                // one closed to females only if a male couple member exists.
                if (maleAllowed != 0 || hasFemale)
                {
                    if (femaleAllowed != 0 || hasMale)
                    {
                        if (occupationSuccessLevel >= minSuccessLevel && occupationSuccessLevel <= maxSuccessLevel)
                        {
                            // For a real building, an occupation that has a primary location is
                            // dropped when none of its listed locations exists in the game world.
                            if (building != null)
                            {
                                string[] rowArrayData = rowByKey.GetRowArrayData();
                                if (rowArrayData.Length > primaryLocationColumn && !string.IsNullOrEmpty(rowArrayData[primaryLocationColumn]) && !LocationHelper.DoesAnyLocationInStringExistInGameWorld(rowByKey.GetValueFromColumnIndex(locationColumn)))
                                {
                                    continue;
                                }
                            }
                            GameSimulationPostJobAdEvent.potentialOccupations.Add(potentialOccupationsAtLocation[j]);
                            // Level 4 occupations are added twice, which doubles their chance in
                            // the random pick below.
                            if (occupationSuccessLevel == 4)
                            {
                                GameSimulationPostJobAdEvent.potentialOccupations.Add(potentialOccupationsAtLocation[j]);
                            }
                        }
                    }
                }
            }
            // With no candidate here, the method logs a warning and the loop tries the next
            // location.
            if (GameSimulationPostJobAdEvent.potentialOccupations.size == 0)
            {
                Debug.LogWarning("No potential occupations at " + locationSpreadsheetKey);
            }
            else
            {
                int index = UnityEngine.Random.Range(0, GameSimulationPostJobAdEvent.potentialOccupations.size);
                string occupationKey = GameSimulationPostJobAdEvent.potentialOccupations[index];
                this.job = new Job();
                this.job.id = GameWorld.GameState.GenerateID();
                this.job.canMalesApply = (int.Parse(occupationsTable.GetValue(occupationKey, "Male")) != 0);
                this.job.canFemalesApply = (int.Parse(occupationsTable.GetValue(occupationKey, "Female")) != 0);
                this.job.createdDate = this.dateTime;
                this.job.activeTimeInDays = 3f;
                this.job.occupationKey = occupationKey;
                string shifts = occupationsTable.GetValue(occupationKey, "Shifts");
                // Shifts is a comma-separated list and one entry is picked uniformly; a value with
                // no comma gives that single shift.
                string[] shiftOptions = shifts.Split(new char[]{','});
                int shiftIndex = UnityEngine.Random.Range(0, shiftOptions.Length);
                this.job.shift = shiftOptions[shiftIndex];
                // Building-based jobs keep the town key and the building's spreadsheet key.
                // Random-place jobs get an empty town key, which ProcessEvent's location check
                // accepts.
                if (building != null)
                {
                    this.job.locationTownKey = townKey;
                    this.job.locationSpreadsheetKey = building.spreadsheetKey;
                    this.job.isSpecificLocation = true;
                }
                else
                {
                    this.job.isSpecificLocation = false;
                    this.job.locationTownKey = string.Empty;
                }
                Character placeOfInterestCharacter = GameWorld.GameState.GetPlaceOfInterestCharacter(LocationHelper.recruitmentCenter);
                this.job.postingCharacterId = placeOfInterestCharacter.GetCharacterID();
                // The job is registered here, before any advert is posted.
                GameWorld.GameState.AddPotentialJob(this.job);
                return true;
            }
        }
        // Reached only after every building has been tried without finding a candidate occupation.
        return false;
    }
}
