/*
 * Builds a new GameState from a JSON setup string and returns it, or returns null if parsing or
 * any setup step fails. Load resets the loader's fields, then applies the "game", "player",
 * "town", "couples" and "affairs" sections in that order, each one only if present. The fields
 * carry state between steps: SetupGame sets the target time and unlock mode, several steps clear
 * startFromBeginning, and SetupTown fills the building-name map that SetupCouples reads. Game time
 * is then advanced hour by hour with the simulation hooked in, and pending progression unlocks are
 * either cleared or played through.
 */
using FullSerializer;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameConfigLoader
{
    /// <summary>
    /// Time the load should end at. Load resets it to the current game time, and only a positive
    /// days_elapsed in SetupGame moves it forward.
    /// </summary>
    DateTime targetGameDateTime;
    /// <summary>
    /// Cleared by a player level above 1, a positive days_elapsed or a non-empty couples list. Load
    /// reads it to decide whether to skip the initial startup.
    /// </summary>
    bool startFromBeginning = true;
    /// <summary>
    /// Chosen from the "unlocks" string in SetupGame. Load resets it to Normal, so an absent or
    /// unrecognised value leaves the pending unlock notifications untouched.
    /// </summary>
    UnlockType unlockType;

    /// <summary>
    /// Maps the "name" given to each house or POI in the config to the building created for it, so
    /// couples can refer to their house by name. Add throws on a repeated name, which Load catches
    /// and turns into a null result.
    /// </summary>
    Dictionary<string, Building> nameToBuildingDict = new Dictionary<string, Building>();

    public enum UnlockType
    {
        Normal,
        Simulate,
        Skip
    }

    /// <summary>
    /// Returns null both for JSON that fails to parse and for any exception during setup. In the
    /// second case the error is logged and the partly built state is dropped.
    /// </summary>
    public GameState Load(string json)
    {
        fsData data;
        fsResult r = fsJsonParser.Parse(json, out data);
        if (!r.Succeeded)
        {
            return null;
        }

        try
        {
            GameState gameState = new GameState();

            // The new state is registered before any setup, because later steps such as the
            // progression lookup and the hourly handler read GameWorld.GameState rather than the
            // local variable.
            GameWorld.Instance.Initialise(gameState);
            
            SimulationDebug.StartNewGame();
            targetGameDateTime = GameWorld.GameTime.CurrentDateTime;

            // The loader instance keeps these fields between calls, so they are reset here before
            // a new config is applied.
            unlockType = UnlockType.Normal;
            startFromBeginning = true;
            nameToBuildingDict.Clear();
            
            if (data.AsDictionary.ContainsKey("game"))
            {
                SetupGame(gameState, data.AsDictionary["game"]);
            }

            if (data.AsDictionary.ContainsKey("player"))
            {
                SetupPlayer(gameState, data.AsDictionary["player"]);
            }

            // A config with no player section, or one that never sets an avatar, still gets a
            // random avatar.
            if (gameState.player.avatar == null)
            {
                Character player = Character.Create();
                player.NewRandomCharacter(false);

                gameState.player.avatar = player;
                gameState.player.avatar.speechVoice = 0;
            }

            // Taken here so the unlock handling at the end can use it after time has been
            // advanced.
            Progression progression = GameWorld.GameState.player.progression;
            if (!startFromBeginning)
            {
                // should we do this after unlock simulation?
                ProgressionScreen.SkipInitialStartup();
            }

            // The town must be built before couples, because couples find their house through
            // nameToBuildingDict, which is filled here.
            if (data.AsDictionary.ContainsKey("town"))
            {
                SetupTown(gameState, data.AsDictionary["town"]);
            }

            if (data.AsDictionary.ContainsKey("couples"))
            {
                SetupCouples(gameState, data.AsDictionary["couples"]);
            }

            // Affairs pick characters by index from gameState.couples, so they run after the
            // couples are set up.
            if (data.AsDictionary.ContainsKey("affairs"))
            {
                SetupAffairs(gameState, data.AsDictionary["affairs"]);
            }

            // When SetupGame has already advanced time, the gap here is zero or negative, so this
            // call only records the last-visited time.
            UpdateGameTime(gameState, targetGameDateTime);

            // Skip drops the pending black book, love potion and level notifications without
            // applying them. Simulate works through them and the other unlocks one at a time.
            if (unlockType == UnlockType.Skip)
            {
                progression.notificationsRequired.blackBookUnlocked = false;
                progression.notificationsRequired.lovePotionUnlocked = false;
                progression.notificationsRequired.levelsUnlocked.Clear();
            }
            else if (unlockType == UnlockType.Simulate)
            {
                SimulateUnlocks(gameState);
            }

            return gameState;
        }
        catch(Exception e)
        {
            Debug.LogError("Error loading config");
            Debug.LogException(e);
        }

        return null;
    }
    
    /// <summary>
    /// Runs one hourly update for each whole or partial hour between now and targetGameDateTime.
    /// The target is read from the field, not from the targetTime argument.
    /// </summary>
    void UpdateGameTime(GameState gameState, DateTime targetTime)
    {
        // Hooked only for the length of the loop so that every simulated hour resolves the game
        // simulation. It is unhooked at the end, so hour changes after loading do not reach this
        // loader.
        gameState.gameTime.HourChanged += OnGameTimeHourChanged;

        TimeSpan timeChange = targetGameDateTime - gameState.gameTime.CurrentDateTime;
        // The counter drops by one each pass, so a fractional gap rounds up. For example,
        // days_elapsed 0.1 gives 2.4 hours, and the loop runs at 2.4, 1.4 and 0.4, which is three
        // updates.
        for (float timeToChange = (float)timeChange.TotalHours; timeToChange > 0; timeToChange--)
        {
            gameState.gameTime.Update(GameTime.SECONDS_PER_HOUR);
        }

        gameState.kittyvilleParameters.gameTimeWhenLastVisited = gameState.gameTime.CurrentDateTime;

        gameState.gameTime.HourChanged -= OnGameTimeHourChanged;
    }

    /// <summary>
    /// The hour argument is unused. Each hour change finishes the previous simulated hour and
    /// prepares the next one.
    /// </summary>
    void OnGameTimeHourChanged(int hour)
    {
        GameWorld.GameState.gameSimulation.ResolvePreviousHourAndPrepareNext();
    }
    
    void SetupGame(GameState gameState, fsData gameData)
    {
        // A missing key reads as 0, so the stat is then updated with 0.
        int numPreviousCouples = GetAsInt(gameData, "num_previous_couples");
        StatHelper.UpdateTownStat(gameState, StatStrings.totalCouplesMovedIn, numPreviousCouples);

        float daysElapsed = GetAsFloat(gameData, "days_elapsed");
        // Only a positive value moves the target. For example, 1.5 sets the target 36 hours ahead
        // and marks the game as not starting from the beginning.
        if (daysElapsed > 0)
        {
            targetGameDateTime = gameState.gameTime.CurrentDateTime.AddDays(daysElapsed);
            startFromBeginning = false;
        }
        
        string unlocks = GetAsString(gameData, "unlocks");
        if (ToolBox.StringCompare(unlocks, "normal"))
        {
            unlockType = UnlockType.Normal;
        }
        else if (ToolBox.StringCompare(unlocks, "simulate"))
        {
            unlockType = UnlockType.Simulate;
        }
        else if (ToolBox.StringCompare(unlocks, "skip"))
        {
            unlockType = UnlockType.Skip;
        }

        int mapSize = GetAsInt(gameData, "map_size");
        // Values of 0 or 1, including a missing key, leave the map at its default size.
        if (mapSize > 1)
            gameState.map.SetMapSizeToLevel(mapSize, true);

        if (gameData.AsDictionary.ContainsKey("types"))
        {
            fsData typesData = gameData.AsDictionary["types"];
            // Each entry is a plain string. Strings that StringToStereoType does not recognise
            // unlock Hipster.
            for (int i = 0; i < typesData.AsList.Count; i++)
            {
                fsData typeData = typesData.AsList[i];
                StereoType stereoType = StringToStereoType(typeData.AsString);
                gameState.player.progression.StereotypeUnlocked(stereoType);
            }
        }

        bool updatePostSetup = GetAsBool(gameData, "update_post_setup");
        // By default time is advanced here, before the player, town and couples exist. Setting
        // update_post_setup to true defers the advance to Load's call after everything is placed.
        if (!updatePostSetup)
        {
            UpdateGameTime(gameState, targetGameDateTime);
        }
    }

    void SetupPlayer(GameState gameState, fsData playerData)
    {
        Player player = gameState.player;
        // Missing or low values clamp to 1, and a level of exactly 1 skips the XP grant. Capping
        // at 20 also caps the row read for the fractional part at 20.
        float level = Mathf.Clamp(GetAsFloat(playerData, "level"), 1f, 20f);
        if (level > 1f)
        {
            startFromBeginning = false;
            int currentLevelIndex = 1;
            int currentXPTotal = 0;

            // as of Xmas 2021 we limit player levels to 20, leaving it at full thresholds length might be broken!
            SpreadsheetTable levelsTable = SpreadsheetDatabase.Instance.GetTable("level_thresholds");

            // Pass n grants the XP gap between rows n-1 and n of column 3, starting from 0. After
            // floor(level) passes, the player's added XP equals that row's value, and a fractional
            // part adds its share of the gap to the next row.
            while (currentLevelIndex <= Mathf.FloorToInt(level))
            {
                int i = currentLevelIndex;
                int requiredLevelXP = int.Parse(levelsTable.arrayData[i][3]);
                int requiredXPIncrease = requiredLevelXP - currentXPTotal;

                // Each level passed is queued as a notification. DoNextUnlock later plays these
                // through if unlocks are simulated, and Skip clears them.
                player.progression.notificationsRequired.LevelUnlocked(currentLevelIndex);
                player.UpdateXP(requiredXPIncrease);
                currentXPTotal = requiredLevelXP;

                // The fraction is taken against currentLevelIndex, so for 2.5 the pass for
                // level 2 gives 0.5, which adds half the XP gap between rows 2 and 3. Earlier passes
                // give a value outside (0, 1) and add nothing.
                float remainingFractionalLevel = level - currentLevelIndex;
                if (remainingFractionalLevel > 0f && remainingFractionalLevel < 1f)
                {
                    requiredLevelXP = int.Parse(levelsTable.arrayData[i + 1][3]);
                    requiredXPIncrease = (int)((requiredLevelXP - currentXPTotal) * remainingFractionalLevel);
                    player.UpdateXP(requiredXPIncrease);
                }

                currentLevelIndex++;
            }
        }

        // The clamped value is applied as a difference from the current total, so the reputation
        // ends at rep. A missing key gives 0.
        int rep = Mathf.Clamp(GetAsInt(playerData, "rep"), 0, 100);
        player.UpdateReputation(rep - player.reputationTotal);

        int coins = GetAsInt(playerData, "coins");
        gameState.AddCoins(coins, true);

        string name = GetAsString(playerData, "name");
        if (!string.IsNullOrEmpty(name))
        {
            // Only the first two space-separated parts are used. For example, "Ann Marie Lee"
            // gives first name "Ann" and last name "Marie", and a single word leaves the last name
            // unchanged.
            string[] names = name.Split(' ');
            gameState.player.firstName = names[0];
            if (names.Length > 1)
            {
                gameState.player.lastName = names[1];
            }
        }
    }

    void SetupTown(GameState gameState, fsData townData)
    {
        if (townData.AsDictionary.ContainsKey("houses"))
        {
            fsData housesData = townData.AsDictionary["houses"];
            // Entries without a name or a "data" object are skipped silently. So are entries whose
            // building comes back null, for example one with no key.
            for (int i = 0; i < housesData.AsList.Count; i++)
            {
                fsData houseData = housesData.AsList[i];
                string houseName = GetAsString(houseData, "name");
                if (!string.IsNullOrEmpty(houseName))
                {
                    if (houseData.AsDictionary.ContainsKey("data"))
                    {
                        Building building = SetupTownBuilding(gameState, houseData.AsDictionary["data"], BuildingType.House);
                        if (building != null)
                        {
                            nameToBuildingDict.Add(houseName, building);
                        }
                    }
                }
            }
        }

        if (townData.AsDictionary.ContainsKey("POI"))
        {
            fsData poiData = townData.AsDictionary["POI"];
            for (int i = 0; i < poiData.AsList.Count; i++)
            {
                fsData buildingData = poiData.AsList[i];
                string buildingName = GetAsString(buildingData, "name");
                if (!string.IsNullOrEmpty(buildingName))
                {
                    if (buildingData.AsDictionary.ContainsKey("data"))
                    {
                        Building building = SetupTownBuilding(gameState, buildingData.AsDictionary["data"], BuildingType.PlaceOfInterest);
                        if (building != null)
                        {
                            nameToBuildingDict.Add(buildingName, building);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns null when "key" is missing or empty. Missing positions read as 0, so the building is
    /// placed at 0,0.
    /// </summary>
    Building SetupTownBuilding(GameState gameState, fsData buildingData, BuildingType buildingType)
    {
        string buildingKey = GetAsString(buildingData, "key");
        if (string.IsNullOrEmpty(buildingKey))
        {
            return null;
        }

        int posX = GetAsInt(buildingData, "pos_x");
        int posY = GetAsInt(buildingData, "pos_y");

        return gameState.AddBuildingToKittyville(posX, posY, Vector3.one, buildingType, buildingKey, true);
    }

    void SetupCouples(GameState gameState, fsData couplesData)
    {
        // Any couple at all, even one that later fails to find a house, counts as the game not
        // starting from the beginning.
        if (couplesData.AsList.Count > 0)
            startFromBeginning = false;

        for (int i = 0; i < couplesData.AsList.Count; i++)
        {
            fsData coupleData = couplesData.AsList[i];

            Character character1 = null;
            if (coupleData.AsDictionary.ContainsKey("character1"))
            {
                character1 = Character.Create();
                SetupCharacter(gameState, coupleData.AsDictionary["character1"], character1);
            }

            Character character2 = null;
            if (coupleData.AsDictionary.ContainsKey("character2"))
            {
                character2 = Character.Create();
                SetupCharacter(gameState, coupleData.AsDictionary["character2"], character2);
            }

            // When only one character is given, the other is random. When both are given, they
            // are used as they are. When neither is given, CreateCharacters builds the couple.
            if (character1 != null && character2 == null)
            {
                character2 = Character.Create();
                character2.NewRandomCharacter(false);
            }
            else if (character1 == null && character2 != null)
            {
                character1 = Character.Create();
                character1.NewRandomCharacter(false);
            }
            else if (character1 == null && character2 == null)
            {
                // A missing compatibility_level reads as 0.
                int compatabilityLevel = GetAsInt(coupleData, "compatibility_level");
                CreateCharacters createCharacters = new CreateCharacters();
                CharacterCouple madeCouple = createCharacters.MakeCoupleWithCompatibility(gameState, compatabilityLevel);
                character1 = madeCouple.character1;
                character2 = madeCouple.character2;
            }

            // Taken before partnering and the level-up attempts so that the scores given in the
            // config, or generated, can be put back afterwards.
            int loveScore1 = character1.Relationships.loveScore;
            int loveScore2 = character2.Relationships.loveScore;

            CharacterCouple couple = new CharacterCouple();
            couple.character1 = character1;
            couple.character2 = character2;

            CharacterRelationshipUpdater relationshipUpdater = new CharacterRelationshipUpdater();
            relationshipUpdater.MakePartners(couple.character1, couple.character2, gameState.gameTime.CurrentDateTime, ActivityHelper.characterScoring);

            string houseName = GetAsString(coupleData, "house");
            // A missing or unknown house name is only logged. The couple stays partnered but is
            // not moved in, and the loop goes on.
            if (!string.IsNullOrEmpty(houseName) && nameToBuildingDict.ContainsKey(houseName))
            {
                gameState.MoveCoupleIntoBuilding(couple, nameToBuildingDict[houseName]);
            }
            else
            {
                Debug.LogError("Couple index " + i + " setup but have no house to move in to");
            }

            int relationshipLevel = GetAsInt(coupleData, "rel_level");
            // Level 2 gets one forced level-up attempt and level 3 gets two. Any other value above
            // 3 satisfies only this first test, so 4 or more gets just one attempt.
            if (relationshipLevel >= 2) // we have to do this AFTER moving into a house otherwise this will compliment them
            {
                relationshipUpdater.HandlePartnerLevelUpAttempt(couple.character1, couple.character2, true, gameState.gameTime.CurrentDateTime);
            }

            if (relationshipLevel == 3)
            {
                relationshipUpdater.HandlePartnerLevelUpAttempt(couple.character1, couple.character2, true, gameState.gameTime.CurrentDateTime);
            }

            // set back as we dont want setup to impact love scores
            character1.Relationships.SetLoveScore(loveScore1);
            character2.Relationships.SetLoveScore(loveScore2);
        }
    }

    void SetupAffairs(GameState gameState, fsData affairsData)
    {
        for (int i = 0; i < affairsData.AsList.Count; i++)
        {
            fsData affairData = affairsData.AsList[i];

            Character character1 = null;
            if (affairData.AsDictionary.ContainsKey("character1"))
            {
                fsData characterData = affairData.AsDictionary["character1"];
                // Both keys are required: a missing one throws, which Load catches and turns into
                // a null result. Any index other than 0, including a negative one, selects the
                // couple's second character.
                int coupleIndex = (int)characterData.AsDictionary["coupleIndex"].AsInt64;
                int characterIndex = (int)characterData.AsDictionary["characterIndex"].AsInt64;
                if (coupleIndex >= 0 && coupleIndex < gameState.couples.Count && characterIndex < 2)
                {
                    character1 = characterIndex == 0 ? gameState.couples[coupleIndex].character1 : gameState.couples[coupleIndex].character2;
                }
            }

            Character character2 = null;
            if (affairData.AsDictionary.ContainsKey("character2"))
            {
                fsData characterData = affairData.AsDictionary["character2"];
                int coupleIndex = (int)characterData.AsDictionary["coupleIndex"].AsInt64;
                int characterIndex = (int)characterData.AsDictionary["characterIndex"].AsInt64;
                if (coupleIndex >= 0 && coupleIndex < gameState.couples.Count && characterIndex < 2)
                {
                    character2 = characterIndex == 0 ? gameState.couples[coupleIndex].character1 : gameState.couples[coupleIndex].character2;
                }
            }

            // An affair is set only when both characters were found, they are not the same
            // character, and the first is not partnered to the second. Only character1 is given
            // the guilt flag.
            if (character1 != null && character2 != null &&
                character1.Relationships.partnerID != character2.GetCharacterID() && character1.GetCharacterID() != character2.GetCharacterID())
            {
                character1.Relationships.affairID = character2.GetCharacterID();
                character2.Relationships.affairID = character1.GetCharacterID();
                character1.Relationships.hadAffair = true;
                character2.Relationships.hadAffair = true;
                character1.Relationships.hasAffairGuilt = true;
            }
        }
    }

    void SetupCharacter(GameState gameState, fsData characterData, Character character)
    {
        // Gender
        string genderStr = GetAsString(characterData, "gender");
        // Each random default is used when its key is missing or unrecognised. Gender ranges over
        // 0–1, sexuality over 0–2 and both types over 0–9.
        int gender = UnityEngine.Random.Range(0, 2);
        if (ToolBox.StringCompare(genderStr, "male"))
        {
            gender = 0;
        }
        else if (ToolBox.StringCompare(genderStr, "female"))
        {
            gender = 1;
        }

        // Sexuality
        string sexualityStr = GetAsString(characterData, "sexuality");
        int sexuality = UnityEngine.Random.Range(0, 3);
        if (ToolBox.StringCompare(sexualityStr, "straight"))
        {
            sexuality = 0;
        }
        else if (ToolBox.StringCompare(sexualityStr, "gay"))
        {
            sexuality = 1;
        }
        else if (ToolBox.StringCompare(sexualityStr, "bi"))
        {
            sexuality = 2;
        }

        // Personality Types
        string outerType = GetAsString(characterData, "outer_type");
        int publicType = UnityEngine.Random.Range(0, 10);
        // A non-empty string that StringToStereoType does not recognise becomes Hipster rather
        // than a random type.
        if (!string.IsNullOrEmpty(outerType))
        {
            publicType = (int)StringToStereoType(outerType);
        }

        string innerType = GetAsString(characterData, "inner_type");
        int privateType = UnityEngine.Random.Range(0, 10);
        if (!string.IsNullOrEmpty(innerType))
        {
            privateType = (int)StringToStereoType(innerType);
        }

        // Inner and outer types must differ. If the config gives both the same value, the inner
        // type is replaced by a random one.
        while (privateType == publicType)
        {
            privateType = UnityEngine.Random.Range(0, 10);
        }

        // Star Rating
        int starRating = Mathf.Max(GetAsInt(characterData, "star_rating"), 1);

        // first names
        character.NewSpecificCharacter(gender, publicType, privateType, sexuality, starRating, false);

        string firstName = GetAsString(characterData, "first_name");
        if (!string.IsNullOrEmpty(firstName))
        {
            character.firstName = firstName;
        }

        // Occupation
        string occupationKey = GetAsString(characterData, "occupation");
        if (string.IsNullOrEmpty(occupationKey))
        {
            // With no occupation given, the key generated by NewSpecificCharacter is reused, so
            // SetupNew below still runs with the chosen shift.
            occupationKey = character.Occupation.occupationKey;
        }

        string occupationShiftStr = GetAsString(characterData, "shift");
        // An absent or unrecognised shift string stays None.
        OccupationShiftType occupationShift = OccupationShiftType.None;
        if (!string.IsNullOrEmpty(occupationShiftStr))
        {
            if (ToolBox.StringCompare(occupationShiftStr, "day"))
            {
                occupationShift = OccupationShiftType.Day;
            }
            else if (ToolBox.StringCompare(occupationShiftStr, "night"))
            {
                occupationShift = OccupationShiftType.Night;
            }
            else if (ToolBox.StringCompare(occupationShiftStr, "early"))
            {
                occupationShift = OccupationShiftType.Early;
            }
            else if (ToolBox.StringCompare(occupationShiftStr, "late"))
            {
                occupationShift = OccupationShiftType.Late;
            }
            else if (ToolBox.StringCompare(occupationShiftStr, "mixed"))
            {
                occupationShift = OccupationShiftType.Mixed;
            }
        }
        character.Occupation.SetupNew(occupationKey, false, occupationShift);

        // Interests
        SetupCharacterInterestOrGP(characterData, "interest1", character.Personality.hobbies, 0);
        SetupCharacterInterestOrGP(characterData, "interest2", character.Personality.hobbies, 1);
        SetupCharacterInterestOrGP(characterData, "interest3", character.Personality.hobbies, 2);

        // Guilty Pleasures
        SetupCharacterInterestOrGP(characterData, "guilty_pleasure1", character.Personality.guiltyPleasures, 0);
        SetupCharacterInterestOrGP(characterData, "guilty_pleasure2", character.Personality.guiltyPleasures, 1);
        SetupCharacterInterestOrGP(characterData, "guilty_pleasure3", character.Personality.guiltyPleasures, 2);
        
        bool innerTypeRevealed = GetAsBool(characterData, "inner_type_revealed");
        if (innerTypeRevealed)
        {
            character.Personality.RevealInnerType();
        }

        bool personalityRevealed = GetAsBool(characterData, "personality_revealed");
        if (personalityRevealed)
        {
            for (int j = 0; j < character.Personality.personalityRevealed.Length; j++)
            {
                character.Personality.personalityRevealed[j] = true;
            }
        }

        bool showingBadHabit = GetAsBool(characterData, "showing_bad_habit");
        if (showingBadHabit)
        {
            character.Personality.badHabitRevealed = true;
            // The revealed flag is paired with a fixed habit control of -10.
            character.Personality.habitControl = -10f;
        }
        
        // This is applied even when the key is absent, in which case the generated love score is
        // replaced by 0.
        int loveScore = GetAsInt(characterData, "love_score");
        character.Relationships.SetLoveScore(loveScore);
    }

    /// <summary>
    /// Writes into the given array in place. An empty or missing value leaves the existing entry as
    /// it is.
    /// </summary>
    void SetupCharacterInterestOrGP(fsData characterData, string propertyName, string[] interestArray, int index)
    {
        string interest = GetAsString(characterData, propertyName);
        if (!string.IsNullOrEmpty(interest))
        {
            interestArray[index] = interest;
        }
    }

#region ProgressionUnlocks
    /// <summary>
    /// Calls DoNextUnlock until it reports that nothing was left to do.
    /// </summary>
    void SimulateUnlocks(GameState gameState)
    {
        while (DoNextUnlock(gameState, gameState.player.progression)) ;
    }

    // written this way so we can choose how many unlocks we want to do
    bool DoNextUnlock(GameState gameState, Progression progression)
    {
        // Each call applies at most one unlock, in this priority: the black book, then queued
        // levels in the order they were added, then random stereotypes up to the maximum, then the
        // love potion, then the max-couples notice. It returns false only when none applies.
        if (progression.notificationsRequired.blackBookUnlocked)
        {
            progression.hasUnlockedBlackbook = true;
            progression.notificationsRequired.blackBookUnlocked = false;
            return true;
        }
        else if (progression.notificationsRequired.levelsUnlocked.Count > 0)
        {
            int level = progression.notificationsRequired.levelsUnlocked[0];
            progression.notificationsRequired.levelsUnlocked.RemoveAt(0);
            progression.PlayerReachedNewLevel(GameWorld.GameState, level);
            return true;
        }
        else if (progression.unlockedSterotypes.Count < progression.maxUnlockableStereoTypes)
        {
            // Draws from 0–9 again until it hits a stereotype that is not yet unlocked.
            int randomSteroTypeIndex = UnityEngine.Random.Range(0, 10);
            while (progression.unlockedSterotypes.Contains((StereoType)randomSteroTypeIndex))
            {
                randomSteroTypeIndex = UnityEngine.Random.Range(0, 10);
            }

            progression.StereotypeUnlocked((StereoType)randomSteroTypeIndex);
            return true;
        }
        else if (progression.notificationsRequired.lovePotionUnlocked)
        {
            progression.notificationsRequired.lovePotionUnlocked = false;
            // Applying the love potion unlock marks the salesman as met and visiting this week on
            // day 1, and sets the love juice count to 1.
            gameState.metSalesman = true;
            gameState.salesmanVisitedThisWeek = true;
            gameState.salesmanVisitDay = 1;
            gameState.player.loveJuiceCount = 1;
            return true;
        }
        else if (progression.notificationsRequired.maxCouplesIncreased)
        {
            progression.notificationsRequired.maxCouplesIncreased = false;
            return true;
        }
        else
        {
            return false;
        }
    }
#endregion ProgressionUnlocks

#region FullSerializerHelpers
    /// <summary>
    /// All four getters return a default (false, 0, 0 or an empty string) when the data is not a
    /// dictionary, the key is missing, or the value has another JSON type.
    /// </summary>
    bool GetAsBool(fsData dictData, string propertyName)
    {
        if (dictData.IsDictionary && dictData.AsDictionary.ContainsKey(propertyName))
        {
            fsData propertyData = dictData.AsDictionary[propertyName];
            if (propertyData.IsBool)
            {
                return propertyData.AsBool;
            }
        }

        return false;
    }

    /// <summary>
    /// Accepts both integer and floating JSON numbers, so "days_elapsed": 2 and 2.0 both give 2.
    /// </summary>
    float GetAsFloat(fsData dictData, string propertyName)
    {
        if (dictData.IsDictionary && dictData.AsDictionary.ContainsKey(propertyName))
        {
            fsData propertyData = dictData.AsDictionary[propertyName];
            if (propertyData.IsDouble)
            {
                return (float)propertyData.AsDouble;
            }
            else if (propertyData.IsInt64)
            {
                return (float)propertyData.AsInt64;
            }
        }

        return 0f;
    }

    int GetAsInt(fsData dictData, string propertyName)
    {
        if (dictData.IsDictionary && dictData.AsDictionary.ContainsKey(propertyName))
        {
            fsData propertyData = dictData.AsDictionary[propertyName];
            // Only integer values are read. A value stored as a double, such as 2.5, yields 0
            // rather than being truncated.
            if (propertyData.IsInt64)
            {
                return (int)propertyData.AsInt64;
            }
        }

        return 0;
    }

    string GetAsString(fsData dictData, string propertyName)
    {
        if (dictData.IsDictionary && dictData.AsDictionary.ContainsKey(propertyName))
        {
            fsData propertyData = dictData.AsDictionary[propertyName];
            if (propertyData.IsString)
            {
                return propertyData.AsString;
            }
        }

        // Returns an empty string rather than null, so callers test with string.IsNullOrEmpty.
        return string.Empty;
    }

    /// <summary>
    /// Any string that matches none of the nine names, including an empty one, maps to Hipster.
    /// </summary>
    StereoType StringToStereoType(string str)
    {
        if (ToolBox.StringCompare(str, "edgy"))
        {
            return StereoType.Edgy;
        }
        else if (ToolBox.StringCompare(str, "vintage"))
        {
            return StereoType.Vintage;
        }
        else if (ToolBox.StringCompare(str, "hippy"))
        {
            return StereoType.Hippy;
        }
        else if (ToolBox.StringCompare(str, "chic"))
        {
            return StereoType.Chic;
        }
        else if (ToolBox.StringCompare(str, "arty"))
        {
            return StereoType.Arty;
        }
        else if (ToolBox.StringCompare(str, "practical"))
        {
            return StereoType.Practical;
        }
        else if (ToolBox.StringCompare(str, "sporty"))
        {
            return StereoType.Sporty;
        }
        else if (ToolBox.StringCompare(str, "glam"))
        {
            return StereoType.Glam;
        }
        else if (ToolBox.StringCompare(str, "geeky"))
        {
            return StereoType.Geeky;
        }
        else
        {
            return StereoType.Hipster;
        }
    }
#endregion FullSerializerHelpers
}
