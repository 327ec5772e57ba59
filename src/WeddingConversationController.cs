/*
 * Runs the wedding conversation scene and drives a vows mini game from named story nodes. Init
 * looks up the officiant and finds the wedding place from the partner's schedule. It records a
 * town wedding stat for non-house places, loads the vows game and the gifts, and wires the game's
 * choice callback. PrototypeNodeHandler stores the current context and node so that game callbacks
 * can advance the story later. "Start Game" and "Choose Next Vow" wait for those callbacks instead
 * of moving on at once. OnStoryEnded reads "gameOutcome" to decide win or loss, updates makeovers
 * and stats, and switches to the results scene.
 */
using UnityEngine;
using FullSerializer;

public class WeddingConversationController : RelationshipLevelUpConversationController
{
    public SceneGiftHandler giftHandler;

    private WeddingVowsGame vowsGame;
    private bool isLocationPartnersHouse;
    private Character officiantNPC;
    /// <summary>
    /// Set when a vow is chosen, and read by the "Current Vow Topic" node to pick its output.
    /// </summary>
    private string nextVowTopicOutputName;

    public override void Init()
    {
        base.Init();

        Character character1 = GameWorld.GameState.client;
        Character character2 = GameWorld.GameState.otherCharacter;

        this.MakeOfficiantCharacter();

        // The wedding place is taken from the partner's activity at the current hour.
        ScheduleActivity scheduledWedding = character2.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour);
        string locationName = scheduledWedding.location;
        Building location = GameWorld.GameState.GetBuilding(locationName);
        // A missing building is treated the same as a house: both count as the partner's house and
        // record no place stat.
        if (location == null || location.buildingType == BuildingType.House)
        {
            this.isLocationPartnersHouse = true;
        }
        else if (GameWorld.GameState.isTrackingLocationVisits)
        {
            // The "<place>_wedding" stat is the count that TownInspectionControllerStatsHandler
            // reads to build its wedding place question.
            StatHelper.UpdateTownStat(GameWorld.GameState, locationName + "_wedding");
        }

        this.LoadWeddingVowsGame();
        this.giftHandler.Load();

        vowsGame.onItemChosen = this.OnVowsGameItemChosen;
        // The game stays hidden until the "Start Game" node populates it.
        SceneToolbox.SetActive(vowsGame.gameObject, false);

        if (GameWorld.GameState.client.genderNumber == GameWorld.GameState.otherCharacter.genderNumber)
        {
            GameWorld.GameState.stats.UpdateStat(StatStrings.totalGayWeddings, null);
        }
    }

    public override void Populate()
    {
        // The gift is attached only when the scene provides a positioner.
        GiftPositioner positioner = sceneRoot.GetGiftPositioner();
        
        if (positioner != null)
        {
            this.giftHandler.AttachGiftToPositioner(positioner);
        }
    }

    protected override void SetupScriptingVariables(StoryContext storyContext, Character client, Character partner)
    {
        base.SetupScriptingVariables(storyContext, client, partner);

        StoryVariableHelper.SetCharacterVariableValue(storyContext, "client", client);
        StoryVariableHelper.SetCharacterVariableValue(storyContext, "partner", partner);
        StoryVariableHelper.SetCharacterVariableValue(storyContext, "officiant", officiantNPC);

        // A bad habit counts as showing only when it is used, revealed and scored negatively by
        // the other character.
        storyContext.SetVariable("clientShowingBadHabit", 
                                 client.Personality.useBadHabit && client.Personality.badHabitRevealed &&
                                 ActivityHelper.characterScoring.ScoreBadHabit(partner, client) < 0);
        storyContext.SetVariable("partnerShowingBadHabit",
                                 partner.Personality.useBadHabit && partner.Personality.badHabitRevealed && 
                                 ActivityHelper.characterScoring.ScoreBadHabit(client, partner) < 0);

        storyContext.SetVariable("isPartnersHouse", this.isLocationPartnersHouse);
    }

    protected override void PrototypeNodeHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        string nodeStr = nodeData.AsDictionary["data"].GetDictionaryString("node name");
        // Stored because the vows game callbacks run later and must advance this same node.
        this.currentStoryContext = context;
        this.currentNodeData = nodeData;

        if (ToolBox.StringCompare(nodeStr, "Start Game"))
        {
            MiniGameHelper.SetCharacterAsOtherCharacter();
            int difficulty = MiniGameHelper.GetDifficulty();
            vowsGame.Populate(difficulty);
            // The story does not advance here; OnVowsGameIntroComplete moves it on once the intro
            // ends.
            this.vowsGame.onIntroComplete = this.OnVowsGameIntroComplete;
        }
        else if (ToolBox.StringCompare(nodeStr, "Random Vow Topic"))
        {
            vowsGame.ChooseNextTopic();
            context.SetVariable("vowTopic", vowsGame.GetTopicText(vowsGame.CurrentTopic));
            context.GoToDefaultOutput(nodeData);
        }
        else if (ToolBox.StringCompare(nodeStr, "Choose Next Vow"))
        {
            // The story waits here until OnVowsGameItemChosen advances it.
            vowsGame.DoNextRound();
        }
        else if (ToolBox.StringCompare(nodeStr, "Current Vow Topic"))
        {
            // Routes by the output name recorded for the last chosen vow.
            context.GoToNamedOutput(nodeData, this.nextVowTopicOutputName);
        }
        else if (ToolBox.StringCompare(nodeStr, "Game Finished"))
        {
            bool complete = vowsGame.CheckGameFinished();
            if (complete)
            {
                context.GoToNamedOutput(nodeData, "yes");
            }
            else
            {
                context.GoToNamedOutput(nodeData, "no");
            }
        }
        else if (ToolBox.StringCompare(nodeStr, "Hide Scenario Scoring"))
        {
            UIScenarioScoringBar scroingBar = GameObject.FindObjectOfType<UIScenarioScoringBar>();
            SceneToolbox.SetActive(scroingBar.gameObject, false);
            context.GoToDefaultOutput(nodeData);
        }
        else if (ToolBox.StringCompare(nodeStr, "DEBUG fake game results"))
        {
            // A value of -2 is read as a loss by OnStoryEnded, since only positive outcomes win.
            context.SetVariable("gameOutcome", -2);
            context.GoToDefaultOutput(nodeData);
        }
        else
        {
            base.PrototypeNodeHandler(context, nodeData, inputData);
        }
    }

    private void OnVowsGameIntroComplete()
    {
        // Clearing the callback keeps a later intro event from advancing the story a second time.
        vowsGame.onIntroComplete = null;
        currentStoryContext.GoToDefaultOutput(this.currentNodeData);
    }

    private void OnVowsGameItemChosen(WeddingVowsGameTopic chosenTopic)
    {
        bool correct = (chosenTopic == vowsGame.CurrentTopic);
        // A wrong choice routes to its own output. Any other choice routes to the current topic,
        // even when it is a different real topic. For example, picking Wrong2 gives "wrong2".
        // Picking Love while Health is current gives "health" with correct set to false.
        if (chosenTopic == WeddingVowsGameTopic.Wrong1 || chosenTopic == WeddingVowsGameTopic.Wrong2 ||
            chosenTopic == WeddingVowsGameTopic.Wrong3 || chosenTopic == WeddingVowsGameTopic.Wrong4)
        {
            this.nextVowTopicOutputName = ConvertVowTopicToOutputString(chosenTopic);
        }
        else
        {
            this.nextVowTopicOutputName = ConvertVowTopicToOutputString(vowsGame.CurrentTopic);
        }

        StoryVariableHelper.MakeNodeOutputVariable(this.currentNodeData,
                                                   "correct", StoryVariableHelper.boolString,
                                                   new fsData(correct));
        this.currentStoryContext.GoToDefaultOutput(this.currentNodeData);
    }

    protected override void OnStoryEnded(StoryContext context)
    {
        // Reads from the stored context, with "gameOutcome" expected as a dictionary holding
        // "value".
        fsData valueData = currentStoryContext.GetVariable("gameOutcome").AsDictionary["value"];
        int result = (int)valueData.AsInt64;
        bool wonVowGame = result > 0;

        GameWorld.GameState.RemoveTemporaryCharacter(this.officiantNPC);
        this.UpdateMessagesAndEventsForCharacters(wonVowGame);

        if (wonVowGame)
        {
            // Four changed appearance categories add the full makeover flag, 1 to 3 add the
            // partial flag, and 0 adds neither. The flags are OR'd into any already set.
            int makeoverChanges = this.NumberOfChangedAppearanceCategories(GameWorld.GameState.client);
            if (makeoverChanges > 0)
            {
                if (makeoverChanges == 4)
                {
                    GameWorld.GameState.client.State.levelUpMakeovers |= LevelUpMakeovers.WeddingFull;
                }
                else
                {
                    GameWorld.GameState.client.State.levelUpMakeovers |= LevelUpMakeovers.WeddingPartial;
                }
            }

            var stats = GameWorld.GameState.stats;
            // This is checked before the increment below, so the tutorial is sent only for the
            // first recorded marriage.
            if (stats.GetIntStatValue(StatStrings.totalMarriages, null) == 0)
            {
                GameWorld.GameState.gameSimulation.SendTutorialMessage("#tutPostWedding1");
            }
            StatHelper.UpdateTownStat(GameWorld.GameState, StatStrings.totalMarriages);
            StatHelper.UpdateWeeklyMissionStat(GameWorld.GameState, StatStrings.successfulLevelUps, 1);
            GameWorld.GameState.player.miniGameTracking.AddMiniGame(GameWorld.GameState, "wedVows", MiniGameHelper.GetDifficulty());
            Top.Instance.innerFlow = 0;
        }
        else
        {
            Top.Instance.innerFlow = 1;
        }
        
        UpdateAppearancesAfterEvent(GameWorld.GameState.client, true);
        UpdateAppearancesAfterEvent(GameWorld.GameState.otherCharacter, true);
        Top.Instance.ChangeScene("Character Results", true);
    }

    /// <summary>
    /// Loyalty maps to "faithful". Any value not listed gives an empty string.
    /// </summary>
    private string ConvertVowTopicToOutputString(WeddingVowsGameTopic topic)
    {
        string outputStr = string.Empty;
        switch (topic)
        {
            case WeddingVowsGameTopic.Death:
                outputStr = "death";
                break;
            case WeddingVowsGameTopic.Future:
                outputStr = "future";   
                break;
            case WeddingVowsGameTopic.Health:
                outputStr = "health";
                break;
            case WeddingVowsGameTopic.Love:
                outputStr = "love";
                break;
            case WeddingVowsGameTopic.Loyalty:
                outputStr = "faithful";
                break;
            case WeddingVowsGameTopic.Strength:
                outputStr = "strength";
                break;
            case WeddingVowsGameTopic.Time:
                outputStr = "time";
                break;
            case WeddingVowsGameTopic.Wealth:
                outputStr = "wealth";
                break;
            case WeddingVowsGameTopic.Wrong1:
                outputStr = "wrong1";
                break;
            case WeddingVowsGameTopic.Wrong2:
                outputStr = "wrong2";
                break;
            case WeddingVowsGameTopic.Wrong3:
                outputStr = "wrong3";
                break;
            case WeddingVowsGameTopic.Wrong4:
                outputStr = "wrong4";
                break;
        }
        return outputStr;
    }

    private void MakeOfficiantCharacter()
    {
        officiantNPC = GameWorld.GameState.GetPlaceOfInterestCharacter("officiant");
    }

    private void LoadWeddingVowsGame()
    {
        GameObject instance = this.LoadDynamicSceneObject("Wedding Vows Game");
        if (instance != null)
        {
            this.vowsGame = instance.GetComponent<WeddingVowsGame>();
        }
    }

    /// <summary>
    /// Sets up a random couple who are partners living in a house, with a level-up attempt, partner
    /// level 2 and a love score of 20. Both are scheduled at a new place of interest for the
    /// current hour, so Init finds a non-house wedding place.
    /// </summary>
    protected override void CreateTestData()
    {
        CharacterCreateParameters charParams1 = new CharacterCreateParameters();
        CharacterCreateParameters charParams2 = new CharacterCreateParameters();
        charParams1.FullRandom();
        charParams2.FullRandom();

        CharacterCoupleMaker coupleCreator = new CharacterCoupleMaker();
        CharacterCouple couple = coupleCreator.GetCouple(charParams1, charParams2);

        GameWorld.GameState.client = couple.character1;
        GameWorld.GameState.otherCharacter = couple.character2;

        CharacterRelationshipUpdater relationshipUpdater = new CharacterRelationshipUpdater();
        relationshipUpdater.MakePartners(couple.character1, couple.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);

        Building house = GameWorld.GameState.AddBuildingToKittyville(3, 5, new Vector2(1, 1), BuildingType.House, "#house001", true);
        GameWorld.GameState.MoveCoupleIntoBuilding(couple, house);

        relationshipUpdater.HandlePartnerLevelUpAttempt(couple.character1, couple.character2, true, GameWorld.GameTime.CurrentDateTime);

        CharacterRelationship rel = couple.character1.Relationships.GetRelationshipWithCharacter(couple.character2.GetCharacterID());
        rel = couple.character2.Relationships.GetRelationshipWithCharacter(couple.character1.GetCharacterID());

        couple.character2.Relationships.SetLoveScore(20);
        couple.character1.Relationships.PartnerRelationship.level = 2;
        couple.character2.Relationships.PartnerRelationship.level = 2;

        string locationKey = GameDebug.locationKey;
        GameWorld.GameState.AddBuildingToKittyville(5, 5, Vector2.one, BuildingType.PlaceOfInterest, locationKey, true);
        ScheduleActivity act = couple.character1.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour);
        act.location = locationKey;
        act = couple.character2.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour);
        act.location = locationKey;

        this.CreateTestDataAffair(relationshipUpdater, coupleCreator, couple, charParams1, charParams2);
        GameDebug.SetMiniGameDifficulty();
    }
}
