/*
 * Runs a confrontation between the client and a friend whose story decides whether the friendship
 * is saved. The custom node "Reset Friendship Strikes" clears the friend's strikes toward the
 * client, counts an avoided enemy relationship, and animates the counter before the story
 * continues. Every other prototype node is passed by name to the conversation's story-output
 * chooser. When the story ends, a false "savedFriendship" makes the two enemies, and the
 * FriendsConfrontation event for the pair is removed before the game returns to the "Kittyville"
 * scene.
 */
using FullSerializer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FriendConfrontationController : LocationConversationController
{
    public UIStrikesCounter strikesCounter;

    protected override void SetupScriptingVariables(StoryContext storyContext, Character client, Character friend)
    {
        base.SetupScriptingVariables(storyContext, client, friend);
        StoryVariableHelper.SetCharacterVariableValue(storyContext, "client", client);
        StoryVariableHelper.SetCharacterVariableValue(storyContext, "friend", friend);

        // The difficulty comes from the game state's current other character, not from the friend
        // parameter.
        MiniGameHelper.SetCharacterAsOtherCharacter();
        storyContext.SetVariable("difficulty", MiniGameHelper.GetDifficulty());
    }

    protected override void PrototypeNodeHandler(StoryContext context, FullSerializer.fsData nodeData, FullSerializer.fsData inputData)
    {
        this.currentStoryContext = context;
        this.currentNodeData = nodeData;

        // The raw node-name value is kept so unmatched nodes can pass it as a string to the
        // story-output chooser.
        fsData node = nodeData.AsDictionary["data"].AsDictionary["node name"];
        string nodeName = nodeData.AsDictionary["data"].GetDictionaryString("node name");

        if (ToolBox.StringCompare(nodeName, "Reset Friendship Strikes"))
        {
            CharacterRelationship rel = GameWorld.GameState.otherCharacter.Relationships.GetRelationshipWithCharacter(GameWorld.GameState.client.GetCharacterID());
            
            // The counter takes the old count before ResetStrikes clears it, so it animates from
            // that value down to zero.
            this.strikesCounter.SetInitialStrikes(rel.strike);
            rel.ResetStrikes();

            StatHelper.UpdateWeeklyMissionStat(GameWorld.GameState, StatStrings.enemyRelationshipsAvoided);
            SceneToolbox.SetActive(this.strikesCounter.gameObject, true);
            this.strikesCounter.ResetStrikes(() =>
            {
                SceneToolbox.SetActive(this.strikesCounter.gameObject, false);
                // The counter is hidden and the story continues only after the reset animation
                // completes.
                context.GoToDefaultOutput(nodeData);
            });
        }
        else
        {
            // Any other prototype node is handed to the story-output chooser under the "Prototype"
            // label, with this context and node.
            this.conversationHandler.chooseStoryOutput.Setup("Prototype", node.AsString, context, nodeData);
        }
    }

    protected override void OnStoryEnded(StoryContext context)
    {
        // Reads the "value" entry of the "savedFriendship" story variable.
        bool success = context.GetVariable("savedFriendship").AsDictionary["value"].AsBool;

        if (!success)
        {
            CharacterRelationshipUpdater updater = new CharacterRelationshipUpdater();

            // The enemy relationship is made before base.OnStoryEnded runs.
            updater.MakeEnemies(GameWorld.GameState, GameWorld.GameState.client, GameWorld.GameState.otherCharacter, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
        }

        base.OnStoryEnded(context);

        // Remove event

        for (int i = 0; i < GameWorld.GameState.gameSimulation.playerEventList.size; i++)
        {
            // Only the first event matching FriendsConfrontation and both current ids is removed,
            // because the loop breaks after one removal.
            if (GameWorld.GameState.gameSimulation.playerEventList[i].eventType != PlayerEventType.FriendsConfrontation)
            {
                continue;
            }

            if (GameWorld.GameState.gameSimulation.playerEventList[i].clientCharacterID != GameWorld.GameState.client.GetCharacterID())
            {
                continue;
            }

            if (GameWorld.GameState.gameSimulation.playerEventList[i].otherCharacterID != GameWorld.GameState.otherCharacter.GetCharacterID())
            {
                continue;
            }

            GameWorld.GameState.gameSimulation.playerEventList.RemoveAt(i);
            break;
        }

        // innerFlow is set to -1 before returning to the "Kittyville" scene.
        Top.Instance.innerFlow = -1;
        Top.Instance.ChangeScene("Kittyville", true);
    }

    public override void Init()
    {
        base.Init();
    }

    #region editor testing

    /// <summary>
    /// Builds two random couples in houses for testing. The client is made friends with
    /// couple2.character1, and that friend's strikes toward the client are set to 3, the threshold
    /// FriendChatController treats as a friendship problem. The client is then scheduled at the
    /// debug location for the current hour.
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

        CharacterRelationshipUpdater updater = new CharacterRelationshipUpdater();
        updater.MakePartners(couple1.character1, couple1.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);

        Building bld = GameWorld.GameState.AddBuildingToKittyville(3, 5, new Vector2(1f, 1f), BuildingType.House, "#house001", true);
        GameWorld.GameState.MoveCoupleIntoBuilding(couple1, bld);

        CharacterCouple couple2 = couplemaker.GetCouple(clientParams, clientsPartnerParams);
        updater.MakePartners(couple2.character1, couple2.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
        Building bld2 = GameWorld.GameState.AddBuildingToKittyville(8, 8, new Vector2(1f, 1f), BuildingType.House, "#house001", true);
        GameWorld.GameState.MoveCoupleIntoBuilding(couple2, bld2);

        GameWorld.GameState.otherCharacter = couple2.character1;

        updater.MakeFriends(GameWorld.GameState, couple1.character1, couple2.character1, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
        couple2.character1.Relationships.GetRelationshipWithCharacter(couple1.character1.GetCharacterID()).strike = 3;
        CharacterRelationship poiRel1 = couple1.character2.Relationships.GetRelationshipWithCharacter(couple1.character1.GetCharacterID());
        couple1.character2.Relationships.SetLoveScore(20);

        Building bld3 = GameWorld.GameState.AddBuildingToKittyville(5, 5, Vector2.one, BuildingType.PlaceOfInterest, "#location004", true);

        ScheduleActivity activity = GameWorld.GameState.client.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour);

        activity.location = GameDebug.locationKey;

        GameDebug.SetMiniGameDifficulty();
    }

    #endregion
}
