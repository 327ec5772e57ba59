/*
 * Runs a level-up conversation between the client and their partner, in which the story graph asks
 * about up to five personality traits in random order and reveals each one on the partner's
 * personality icon strip. Init reads the partner's scheduled location for the current hour and
 * records two flags: whether that location is a house or an unknown building, and whether the
 * partner scores it at zero or above. SetupScriptingVariables passes these flags to the story.
 * PrototypeNodeHandler dispatches custom story nodes by name, and "Start Next Round" draws topics
 * without repetition from the list that Init fills. When the story ends, the "success" variable
 * decides the makeover flags, stats and flow value before the results scene loads.
 */
using System;
using UnityEngine;

#region


#endregion

public class EngagementConversationController : RelationshipLevelUpConversationController
{
    public SceneGiftHandler giftHandler;
    /// <summary>
    /// Set to true when the partner's scheduled building is missing or is a house, and exposed to
    /// the story as "isPartnersHouse".
    /// </summary>
    bool isLocationPartnersHouse;
    /// <summary>
    /// True when the partner's location score is zero or higher, so a score of 0 counts as liked
    /// and -1 does not. Exposed to the story as "partnerLikesLocation".
    /// </summary>
    bool locationBonus;
    /// <summary>
    /// Topic ids 0–4 that have not been asked yet. Each id maps to a story output name in
    /// AskNextQuestion and to the same icon index used by the Reveal nodes.
    /// </summary>
    BetterList<int> personalityTopicsToDiscuss = new BetterList<int>();

    #region implemented abstract members of ConversationController

    public override void Init()
    {
        base.Init();

        Character client = GameWorld.GameState.client;
        Character otherCharacter = GameWorld.GameState.otherCharacter;
        // The location comes from the partner's schedule entry for the current hour, not from the
        // client's schedule.
        ScheduleActivity activity = otherCharacter.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour);
        string location = activity.location;
        Building building = GameWorld.GameState.GetBuilding(location);

        // A location key that resolves to no building is treated the same as a house.
        if (building == null || building.buildingType == BuildingType.House)
        {
            this.isLocationPartnersHouse = true;
        }

        // This local int shadows the bool field of the same name, and only its sign is kept.
        int locationBonus = LocationHelper.ScoreLocationForCharacter(otherCharacter, location);
        this.locationBonus = locationBonus >= 0;

        // Clearing before refilling means each Init starts the rounds with exactly the ids 0, 1,
        // 2, 3, 4 and no leftovers from an earlier conversation.
        this.personalityTopicsToDiscuss.Clear();

        for (int i = 0; i < 5; i++)
        {
            this.personalityTopicsToDiscuss.Add(i);
        }

        // The gift is loaded here so that Populate can attach it to the scene's positioner later.
        this.giftHandler.Load();
    }

    public override void Populate()
    {
        GiftPositioner otherGiftPositioner = sceneRoot.GetGiftPositioner();

        // When the scene supplies no gift positioner, the gift is simply not placed.
        if (otherGiftPositioner != null)
        {
            giftHandler.AttachGiftToPositioner(otherGiftPositioner);
        }
    }

    protected override void SetupScriptingVariables(StoryContext storyContext, Character client, Character partner)
    {
        base.SetupScriptingVariables(storyContext, client, partner);

        StoryVariableHelper.SetCharacterVariableValue(storyContext, "client", client);
        StoryVariableHelper.SetCharacterVariableValue(storyContext, "partner", partner);
        storyContext.SetVariable("partnerLikesLocation", locationBonus);
        storyContext.SetVariable("isPartnersHouse", this.isLocationPartnersHouse);

    }

    protected override void PrototypeNodeHandler(StoryContext context, FullSerializer.fsData nodeData, FullSerializer.fsData inputData)
    {
        string nodeName = nodeData.AsDictionary["data"].GetDictionaryString("node name");

        if (ToolBox.StringCompare(nodeName, "Show Personality UI"))
        {
            // The icons are filled for the partner and animated in. The story resumes 0.4 game
            // seconds later so the entrance plays before the next node runs.
            this.sceneRoot.commonUI.candidatePersonalityIcons.Fill(GameWorld.GameState.otherCharacter, false);
            this.sceneRoot.commonUI.candidatePersonalityIcons.Enter();
            CoroutineUtils.AfterGameSecondsCoroutine(0.4f, () => { context.GoToDefaultOutput(nodeData); });
        }
        else if (ToolBox.StringCompare(nodeName, "Hide Personality UI"))
        {
            this.sceneRoot.commonUI.candidatePersonalityIcons.Exit();
            // The story waits 0.5 game seconds so the exit animation can finish before it
            // continues.
            CoroutineUtils.AfterGameSecondsCoroutine(0.5f, () => { context.GoToDefaultOutput(nodeData); });
        }
        else if (ToolBox.StringCompare(nodeName, "Start Next Round"))
        {
            // Once all five topics have been drawn, the graph leaves through "end" instead of
            // asking another question.
            if (this.personalityTopicsToDiscuss.Count > 0)
            {
                this.AskNextQuestion(context, nodeData);
            }
            else
            {
                context.GoToNamedOutput(nodeData, "end");
            }
        }
        else if (ToolBox.StringCompare(nodeName, "Reveal Activity"))
        {
            // Each Reveal node passes the icon index that matches AskNextQuestion's topic id:
            // activity 0, organisation 1, social 2, tradition 3, spiciness 4.
            this.RevealPersonality(CharacterInfoCategory.PersonalityActiveRelaxed, 0, context, nodeData);
        }
        else if (ToolBox.StringCompare(nodeName, "Reveal Organisation"))
        {
            this.RevealPersonality(CharacterInfoCategory.PersonalityMethodicalCarefree, 1, context, nodeData);
        }
        else if (ToolBox.StringCompare(nodeName, "Reveal Social"))
        {
            this.RevealPersonality(CharacterInfoCategory.PersonalityExtrovertIntrovert, 2, context, nodeData);
        }
        else if (ToolBox.StringCompare(nodeName, "Reveal Tradition"))
        {
            this.RevealPersonality(CharacterInfoCategory.PersonalityTraditionalExperimental, 3, context, nodeData);
        }
        else if (ToolBox.StringCompare(nodeName, "Reveal Spiciness"))
        {
            this.RevealPersonality(CharacterInfoCategory.PersonalityRomanticSpicy, 4, context, nodeData);
        }
        else
        {
            // Node names not handled here fall through to the level-up base handler.
            base.PrototypeNodeHandler(context, nodeData, inputData);
        }
    }

    #endregion

    /// <summary>
    /// Picks a uniformly random remaining topic, removes it so it cannot come up again, and follows
    /// the output named after it. For example, with the list [0, 2, 4] and Random.Range returning
    /// 1, id 2 is chosen, the story follows "social", and the list becomes [0, 4]. Only called
    /// while the list is non-empty.
    /// </summary>
    void AskNextQuestion(StoryContext context, FullSerializer.fsData nodeData)
    {
        int topicChoice = UnityEngine.Random.Range(0, this.personalityTopicsToDiscuss.Count);
        string outputName = string.Empty;

        switch (this.personalityTopicsToDiscuss[topicChoice])
        {
            case 0:
                outputName = "activity";
                break;
            case 1:
                outputName = "organisation";
                break;
            case 2:
                outputName = "social";
                break;
            case 3:
                outputName = "tradition";
                break;
            case 4:
                outputName = "spiciness";
                break;
        }

        this.personalityTopicsToDiscuss.RemoveAt(topicChoice);
        context.GoToNamedOutput(nodeData, outputName);
    }

    void RevealPersonality(CharacterInfoCategory infoCategory, int traitIndex, StoryContext context, FullSerializer.fsData nodeData)
    {
        // Running tweens are stopped first so the pulse and highlight do not overlap an earlier
        // animation. The icon is then coloured by the story's "roundCorrect" value, and the story
        // continues at once.
        this.sceneRoot.commonUI.candidatePersonalityIcons.StopTweens();
        this.sceneRoot.commonUI.candidatePersonalityIcons.QuickPulseIcon(traitIndex);
        bool correct = context.GetVariableValue("roundCorrect").AsBool;
        this.sceneRoot.commonUI.candidatePersonalityIcons.HighlightSingleIcon(traitIndex, correct);

        context.GoToDefaultOutput(nodeData);
    }

    /// <summary>
    /// Continues whatever story and node the base class currently holds through their default
    /// output.
    /// </summary>
    void ExitCurrentConversationNode()
    {
        this.currentStoryContext.GoToDefaultOutput(this.currentNodeData);
    }

    protected override void OnStoryEnded(StoryContext context)
    {

        // Reads the "value" entry of the "success" story variable from currentStoryContext rather
        // than from the context parameter. The same flag drives both message updates and the
        // success branch.
        bool lovePointsChanged = this.currentStoryContext.GetVariable("success").AsDictionary["value"].AsBool;
        UpdateMessagesAndEventsForCharacters(lovePointsChanged);

        if (lovePointsChanged)
        {
            // The makeover flag depends on how many appearance categories changed. Exactly 4 sets
            // EngagementFull, any other positive count sets EngagementPartial, and 0 sets neither.
            // The flags are OR-ed in, so bits that were already set are kept.
            int changedAppearanceCategories = NumberOfChangedAppearanceCategories(GameWorld.GameState.client);

            if (changedAppearanceCategories > 0)
            {
                if (changedAppearanceCategories == 4)
                {
                    GameWorld.GameState.client.State.levelUpMakeovers |= LevelUpMakeovers.EngagementFull;
                }
                else
                {
                    GameWorld.GameState.client.State.levelUpMakeovers |= LevelUpMakeovers.EngagementPartial;
                }
            }

            // Because the engagement count is checked before UpdateTownStat runs, the
            // post-engagement tutorial is sent only when the stored count is still 0.
            if (GameWorld.GameState.stats.GetIntStatValue(StatStrings.totalEngagements, null) == 0)
            {
                GameWorld.GameState.gameSimulation.SendTutorialMessage("#tutPostEngagement1");
            }

            StatHelper.UpdateTownStat(GameWorld.GameState, StatStrings.totalEngagements);
            StatHelper.UpdateWeeklyMissionStat(GameWorld.GameState, StatStrings.successfulLevelUps, 1);
            // innerFlow is set to 0 on success and 1 on failure before the scene change.
            Top.Instance.innerFlow = 0;
        }
        else
        {
            Top.Instance.innerFlow = 1;
        }

        // Appearances are updated on both outcomes before the "Character Results" scene loads.
        UpdateAppearancesAfterEvent(GameWorld.GameState.client, true);
        Top.Instance.ChangeScene("Character Results", true);
    }

    #region editor testing

    /// <summary>
    /// Builds a testing scenario. A random couple becomes client and partner, they are made
    /// partners and moved into a house, and the partner's love score is set to 20. Both of their
    /// schedules for the current hour are then pointed at the debug location, a "levelUpGift" story
    /// variable is stored for the client, and affair data and mini-game difficulty are added.
    /// </summary>
    protected override void CreateTestData()
    {
        CharacterCreateParameters clientParams = new CharacterCreateParameters();
        CharacterCreateParameters clientsPartnerParams = new CharacterCreateParameters();
        clientParams.FullRandom();
        clientsPartnerParams.FullRandom();
        CharacterCoupleMaker couplemaker = new CharacterCoupleMaker();
        CharacterCouple couple1 = couplemaker.GetCouple(clientParams, clientsPartnerParams);

        GameWorld.GameState.client = couple1.character1;
        GameWorld.GameState.otherCharacter = couple1.character2;

        CharacterRelationshipUpdater updater = new CharacterRelationshipUpdater();
        updater.MakePartners(couple1.character1, couple1.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);

        Building bld = GameWorld.GameState.AddBuildingToKittyville(3, 5, new Vector2(1f, 1f), BuildingType.House, "#house001", true);
        GameWorld.GameState.MoveCoupleIntoBuilding(couple1, bld);

        CharacterRelationship poiRel1 = couple1.character1.Relationships.GetRelationshipWithCharacter(couple1.character2.GetCharacterID());
        CharacterRelationship poiRel2 = couple1.character2.Relationships.GetRelationshipWithCharacter(couple1.character1.GetCharacterID());
        couple1.character2.Relationships.SetLoveScore(20);

        Building bld2 = GameWorld.GameState.AddBuildingToKittyville(-3, -3, Vector2.one, BuildingType.PlaceOfInterest, "#location006", true);
        // Both characters are scheduled at the debug location, so the schedule lookup in Init
        // resolves that key for the partner.
        couple1.character1.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour).location = GameDebug.locationKey;
        couple1.character2.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour).location = GameDebug.locationKey;

        StoryDataStoreContainer dataContainer = GameWorld.GameState.storyManager.dataStore.GetCharacterContainer(couple1.character1.GetCharacterID().ToString());
        // The gift variable is stored in the client's story data container, keyed by the client's
        // id as a string.
        dataContainer.AddVariable("levelUpGift", StoryVariableHelper.stringString, "#giftName01");

        CreateTestDataAffair(updater, couplemaker, couple1, clientParams, clientsPartnerParams);

        GameDebug.SetMiniGameDifficulty();
    }
    #endregion
}
