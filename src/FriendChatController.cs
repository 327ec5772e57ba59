/*
 * Runs a chat between the client and a friend about a third character, choosing that subject and a
 * topic before the story begins. SetupScriptingVariables calls SetupScenarioVariables, which picks
 * a subject by weight from the friend's mutual acquaintances and the two partners, then looks for
 * a topic on which the friend's score of the subject is non-zero. The subject, flags and
 * difficulty are then exposed to the story. PrototypeNodeHandler sends "Choose Topic" to the
 * output named after that topic and manages friendship strikes, reconciliation and enemies.
 * OnCheckChoiceOption labels truth and lie options from the story's clientScore. OnStoryEnded
 * removes the matching FriendsChat event and returns to the "Kittyville" scene.
 */
using FullSerializer;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FriendChatController : LocationConversationController
{
    /// <summary>
    /// Displays the strike count on the friend's relationship toward the client.
    /// </summary>
    public UIStrikesCounter strikesCounter;

    string chosenInterest = string.Empty;
    /// <summary>
    /// Chosen by SetupScenarioVariables and exposed to the story as "subject".
    /// </summary>
    Character subjectCharacter;
    /// <summary>
    /// True when the subject is neither the client's partner nor the friend's partner.
    /// </summary>
    bool subjectIsFriend;
    /// <summary>
    /// When the subject is a partner, tells which one: true for the friend's partner, false for the
    /// client's.
    /// </summary>
    bool subjectIsFriendsPartner;
    bool clientKnowsSubject;
    /// <summary>
    /// One of "clothes", "hairstyle", "facial", "occupation" or "interest". The story's "Choose
    /// Topic" node uses it as an output name.
    /// </summary>
    string topicName = string.Empty;

    protected override void SetupScriptingVariables(StoryContext storyContext, Character client, Character friend)
    {
        base.SetupScriptingVariables(storyContext, client, friend);
        StoryVariableHelper.SetCharacterVariableValue(storyContext, "client", client);
        StoryVariableHelper.SetCharacterVariableValue(storyContext, "friend", friend);

        // This must run before "subject" is set, because it fills subjectCharacter and both flags.
        this.SetupScenarioVariables(client, friend);
        
        StoryVariableHelper.SetCharacterVariableValue(storyContext, "subject", this.subjectCharacter);

        storyContext.SetVariable("subjectIsFriend", this.subjectIsFriend);
        storyContext.SetVariable("subjectIsFriendsPartner", this.subjectIsFriendsPartner);

        // The difficulty is computed for the friend after SetCharacter selects them.
        MiniGameHelper.SetCharacter(friend);
        storyContext.SetVariable("difficulty", MiniGameHelper.GetDifficulty());
    }

    protected override void PrototypeNodeHandler(StoryContext context, FullSerializer.fsData nodeData, FullSerializer.fsData inputData)
    {
        // The context and node are stored so OnCheckChoiceOption can read story variables from the
        // current context.
        this.currentStoryContext = context;
        this.currentNodeData = nodeData;

        // Both characters come from the scene visuals, not from GameState.
        Character client = this.clientVisuals.character;
        Character friend = this.friendVisuals.character;
        string nodeName = nodeData.AsDictionary["data"].GetDictionaryString("node name");

        if (ToolBox.StringCompare(nodeName, "Choose Topic"))
        {
            // Follows the output whose name matches the topic picked in SetupScenarioVariables.
            context.GoToNamedOutput(nodeData, this.topicName);
        }
        else if (ToolBox.StringCompare(nodeName, "Update Friendship Strikes"))
        {
            // Strikes are read from the friend's relationship toward the client.
            CharacterRelationship friendsRelationship = friend.Relationships.GetRelationshipWithCharacter(client.GetCharacterID());
            SceneToolbox.SetActive(this.strikesCounter.gameObject,true);
            // The counter first shows the stored count and then animates one more strike.
            this.strikesCounter.SetInitialStrikes(friendsRelationship.strike);
            this.strikesCounter.AddStrike();
            this.strikesCounter.onStrikeAdded = () =>
            {
                // The stored strike count is raised only inside this callback. After 1.5 game
                // seconds the counter is hidden and the story continues.
                friendsRelationship.strike++;
                CoroutineUtils.AfterGameSecondsCoroutine(1.5f, () =>
                {
                    SceneToolbox.SetActive(this.strikesCounter.gameObject, false);
                    context.GoToDefaultOutput(nodeData);
                });
            };
        }
        else if (ToolBox.StringCompare(nodeName, "Is Friendship Problem"))
        {
            CharacterRelationship rel = friend.Relationships.GetRelationshipWithCharacter(client.GetCharacterID());
            // Three or more strikes counts as a problem, so 2 gives false and 3 gives true. The
            // result is written as the node output "problem", and the call stack is popped instead
            // of following an output.
            bool problemExists = (rel.strike >= 3);

            StoryVariableHelper.MakeNodeOutputVariable(nodeData, "problem", StoryVariableHelper.boolString, new fsData(problemExists));
            context.PopCallStack();
        }
        else if (ToolBox.StringCompare(nodeName, "Reset Strikes"))
        {
            CharacterRelationship rel = friend.Relationships.GetRelationshipWithCharacter(client.GetCharacterID());
            // Strikes are cleared in the data before the counter animates back to zero, and the
            // story continues only when that reset animation completes.
            rel.ResetStrikes();
            SceneToolbox.SetActive(this.strikesCounter.gameObject, true);
            this.strikesCounter.ResetStrikes(() =>
            {
                SceneToolbox.SetActive(this.strikesCounter.gameObject, false);
                context.GoToDefaultOutput(nodeData);
            });
        }
        else if (ToolBox.StringCompare(nodeName, "Save Friendship"))
        {
            CharacterRelationship rel = friend.Relationships.GetRelationshipWithCharacter(client.GetCharacterID());

            // Clears the strikes without any counter animation and counts an avoided enemy
            // relationship toward the weekly mission.
            rel.ResetStrikes();

            StatHelper.UpdateWeeklyMissionStat(GameWorld.GameState, StatStrings.enemyRelationshipsAvoided);
            context.GoToDefaultOutput(nodeData);
        }
        else if (ToolBox.StringCompare(nodeName, "Make Enemies"))
        {
            CharacterRelationshipUpdater updater = new CharacterRelationshipUpdater();

            // Marks client and friend as enemies using the current game time and character
            // scoring, then continues.
            updater.MakeEnemies(GameWorld.GameState, client, friend, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
            context.GoToDefaultOutput(nodeData);
        }
    }

    public override void Init()
    {
        base.Init();
    }

    public override void Populate()
    {
        // Every choice shown by the conversation handler is filtered through OnCheckChoiceOption.
        this.conversationHandler.onCheckChoiceOption = OnCheckChoiceOption;
    }

    /// <summary>
    /// Applies only to the "truthLie" dataset. A clientScore of 0 shows "neutral" as Truth. A
    /// positive score hides "neutral", marks "love" as Truth and "hate" as Lie; a negative score
    /// does the reverse. For example, clientScore 2 gives love Truth and hate Lie. Options of other
    /// datasets, and unmatched names, return Display.
    /// </summary>
    ChoiceButtonDisplayType OnCheckChoiceOption(string dataset, string optionName)
    {
        if (ToolBox.StringCompare(dataset, "truthLie"))
        {
            // friendScore is only printed, and only clientScore affects the result.
            int friendScore = (int)currentStoryContext.GetVariableValue("friendScore").AsInt64;
            print("friend score = " + friendScore);
            int clientScore = (int)currentStoryContext.GetVariableValue("clientScore").AsInt64;

            if (ToolBox.StringCompare(optionName, "neutral"))
            {
                if (clientScore != 0)
                {
                    return ChoiceButtonDisplayType.Hidden;
                }
                else
                {
                    return ChoiceButtonDisplayType.Truth;
                }
            }
            else if (ToolBox.StringCompare(optionName, "love"))
            {
                if (clientScore > 0)
                {
                    return ChoiceButtonDisplayType.Truth;
                }
                else
                {
                    return ChoiceButtonDisplayType.Lie;
                }
            }
            else if (ToolBox.StringCompare(optionName, "hate"))
            {
                if (clientScore < 0)
                {
                    return ChoiceButtonDisplayType.Truth;
                }
                else
                {
                    return ChoiceButtonDisplayType.Lie;
                }
            }
        }
        return ChoiceButtonDisplayType.Display;
    }

    /// <summary>
    /// Builds weighted subject candidates. Each of the friend's established relationships counts,
    /// except those with the two chatters and both partners, and is kept with weight 3 when the
    /// client also has a record for that character. The client's partner is added with weight 1 and
    /// the friend's partner with weight 1.5, each only when the other side has a record for them.
    /// For example, one mutual acquaintance plus both partners gives the ids with weights [3, 1,
    /// 1.5].
    /// </summary>
    void SetupScenarioVariables(Character client, Character friend)
    {
        BetterList<int> friendsFriendIDs = new BetterList<int>();
        BetterList<float> weights = new BetterList<float>();
        BetterList<CharacterRelationship> clientsRelationships = client.Relationships.GetListOfRelationships();
        BetterList<CharacterRelationship> friendsRelationships = friend.Relationships.GetListOfRelationships();
        int i;

        for (i = 0; i < friendsRelationships.Count; i++)
        {
            if (friendsRelationships[i].relationshipType == CharacterRelationshipType.NotEstablished)
            {
                continue;
            }

            int friendID = friendsRelationships[i].characterID;

            if (friendID == client.GetCharacterID() || friendID == friend.GetCharacterID())
            {
                continue;
            }

            if (friendID == client.Relationships.partnerID || friendID == friend.Relationships.partnerID)
            {
                continue;
            }

            CharacterRelationship clientRelationship = ToolBox.Find(clientsRelationships, (CharacterRelationship rel1) =>
            {
                return rel1.characterID == friendID;
            });

            // Any relationship record the client holds qualifies, whatever its type.
            if (clientRelationship != null)
            {
                friendsFriendIDs.Add(friendID);
                weights.Add(3.0f);
            }
        }

        CharacterRelationship friendToClientsPartner = ToolBox.Find(friendsRelationships, (CharacterRelationship rel1) =>
        {
            return rel1.characterID == client.Relationships.partnerID;
        });

        if (friendToClientsPartner != null)
        {
            friendsFriendIDs.Add(client.Relationships.partnerID);
            weights.Add(1.0f);
        }

        CharacterRelationship clientToFriendsPartner = ToolBox.Find(clientsRelationships, (CharacterRelationship rel1) =>
        {
            return rel1.characterID == friend.Relationships.partnerID;
        });

        if (clientToFriendsPartner != null)
        {
            friendsFriendIDs.Add(friend.Relationships.partnerID);
            weights.Add(1.5f);
        }

        // The ids and weights lists are filled in matching order, so each weight belongs to the id
        // at the same position.
        WeightedGroup<int> chooser = new WeightedGroup<int>(friendsFriendIDs.buffer, weights.buffer);
        // 0 means no subject has been settled yet.
        int topicCharacterID = 0;
        BetterList<string> topicChooser = new BetterList<string>();

        // Each pass draws a candidate, sets its weight to 0 and removes it so it cannot be drawn
        // again, then tries its topics. If every topic scores 0, the id goes back to 0 so the next
        // candidate is tried.
        while (topicCharacterID == 0 && friendsFriendIDs.Count > 0) // while we haven't yet chosen a character with a valid topic
        {
            topicCharacterID = chooser.GetRandomElement();
            this.subjectCharacter = GameWorld.GameState.GetCharacterByID(topicCharacterID);
            chooser.SetWeight(topicCharacterID, 0f);
            friendsFriendIDs.Remove(topicCharacterID);

            // Anyone other than the two partners counts as a friend subject. For a partner,
            // subjectIsFriendsPartner records which partner it is.
            if (topicCharacterID != client.Relationships.partnerID && topicCharacterID != friend.Relationships.partnerID)
            {
                this.subjectIsFriend = true;
            }
            else
            {
                this.subjectIsFriend = false;
                this.subjectIsFriendsPartner = (topicCharacterID == friend.Relationships.partnerID);
            }

            // The five topics are refilled for each candidate. The inner loop empties the list
            // unless it finds a topic, and in that case the outer loop ends.
            topicChooser.Add("clothes");
            topicChooser.Add("hairstyle");
            topicChooser.Add("facial");
            topicChooser.Add("occupation");
            topicChooser.Add("interest");

            int valueScore = 0;

            // Topics are drawn randomly without replacement until the friend's score of the
            // subject on one is non-zero. Positive and negative scores both end the search.
            while (valueScore == 0 && topicChooser.Count > 0) // while we haven't yet chosen a valid topic
            {
                this.topicName = topicChooser[UnityEngine.Random.Range(0, topicChooser.Count)];
                topicChooser.Remove(this.topicName);

                switch (this.topicName)
                {
                    case "clothes":
                        valueScore = ActivityHelper.characterScoring.ScoreClothes(friend, this.subjectCharacter);

                        break;
                    case "hairstyle":
                        valueScore = ActivityHelper.characterScoring.ScoreHairstyle(friend, this.subjectCharacter);

                        break;
                    case "facial":
                        valueScore = ActivityHelper.characterScoring.ScoreFace(friend, this.subjectCharacter);

                        break;
                    case "occupation":
                        valueScore = ActivityHelper.characterScoring.ScoreOccupation(friend, this.subjectCharacter);

                        break;
                    case "interest":
                        // Interest tries indices 0, 1 and 2 in turn and keeps the first non-zero
                        // score.
                        valueScore = ActivityHelper.characterScoring.ScoreInterest(friend, this.subjectCharacter, 0);

                        if (valueScore == 0)
                        {
                            valueScore = ActivityHelper.characterScoring.ScoreInterest(friend, this.subjectCharacter, 1);

                            if (valueScore == 0)
                            {
                                valueScore = ActivityHelper.characterScoring.ScoreInterest(friend, this.subjectCharacter, 2);
                            }
                        }

                        break;
                    default:
                        valueScore = 0;
                        break;
                }
            }

            if (valueScore == 0)
            {
                topicCharacterID = 0;
            }
        }

        // Used when there were no candidates or none had a non-zero topic. The subject falls back
        // to the friend's partner with the "hairstyle" topic, whatever its score.
        if (topicCharacterID == 0) // if no suitable topic has come up in chats with any friends
        {
            topicCharacterID = friend.Relationships.partnerID;
            this.topicName = "hairstyle";
            this.subjectCharacter = GameWorld.GameState.GetCharacterByID(topicCharacterID);
            this.subjectIsFriend = false;
            this.subjectIsFriendsPartner = true;
        }
    }

    protected override void OnStoryEnded(StoryContext context)
    {
        // Base handling runs first. Then only the first event of type FriendsChat whose client and
        // other ids match the current pair is removed.
        base.OnStoryEnded(context);

        // Remove event

        for (int i = 0; i < GameWorld.GameState.gameSimulation.playerEventList.size; i++)
        {
            if (GameWorld.GameState.gameSimulation.playerEventList[i].eventType != PlayerEventType.FriendsChat)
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

    #region editor testing

    /// <summary>
    /// Builds three random couples for testing. The client is couple1.character1 and the friend is
    /// couple2.character1, and their strikes toward each other are reset to 0. The friend knows the
    /// client's partner and both members of couple3, and the client knows couple3.character2, so
    /// SetupScenarioVariables has mutual candidates as well as partners to choose from.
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
        updater.HandlePartnerLevelUpAttempt(couple1.character1, couple1.character2, true, GameWorld.GameTime.CurrentDateTime);

        Building bld = GameWorld.GameState.AddBuildingToKittyville(3, 3, new Vector2(1f, 1f), BuildingType.House, "#house001", true);
        GameWorld.GameState.MoveCoupleIntoBuilding(couple1, bld);

        CharacterCouple couple2 = couplemaker.GetCouple(clientParams, clientsPartnerParams);
        updater.MakePartners(couple2.character1, couple2.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
        Building bld2 = GameWorld.GameState.AddBuildingToKittyville(13, 13, new Vector2(1f, 1f), BuildingType.House, "#house001", true);
        GameWorld.GameState.MoveCoupleIntoBuilding(couple2, bld2);
        updater.MakePartners(couple2.character1, couple2.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);

        updater.MakeFriends(GameWorld.GameState, couple1.character1, couple2.character1, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
        couple1.character2.Relationships.SetLoveScore(20);

        Building bld3 = GameWorld.GameState.AddBuildingToKittyville(5, 5, Vector2.one, BuildingType.PlaceOfInterest, "#location004", true);
        // The client's partner has their first personality trait marked as revealed.
        couple1.character2.Personality.personalityRevealed[0] = true;

        GameWorld.GameState.otherCharacter = couple2.character1;

        couple1.character1.Relationships.GetRelationshipWithCharacter(couple2.character1.GetCharacterID()).strike = 0;
        couple2.character1.Relationships.GetRelationshipWithCharacter(couple1.character1.GetCharacterID()).strike = 0;
        updater.MakeAcquaintances(GameWorld.GameState, couple2.character1, couple1.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);

        CharacterCouple couple3 = couplemaker.GetCouple(clientParams, clientsPartnerParams);
        GameWorld.GameState.couples.Add(couple3);
        GameWorld.GameState.gameSimulation.NewCoupleAddedToWorld(couple3);
        updater.MakePartners(couple3.character1, couple3.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);

        updater.MakeFriends(GameWorld.GameState, couple2.character1, couple3.character1, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
        updater.MakeFriends(GameWorld.GameState, couple2.character1, couple3.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
        updater.MakeFriends(GameWorld.GameState, couple1.character1, couple3.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);

        ScheduleActivity activity = GameWorld.GameState.client.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour);

        // The client is scheduled at the debug location for the current hour.
        activity.location = GameDebug.locationKey;


        GameDebug.SetMiniGameDifficulty();
    }

    #endregion
}
