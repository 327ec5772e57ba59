// The friends' and partners' location flows as the program joins them: a new game in the town, couples moved in as
// the game moves couples in, the relationship brought to where the simulation raises the player event (or where the
// game plans the event), then the "Location" scene with the flow that the help screen sets; the player reads each
// line, answers, plays the mini-game and continues from the results, until the scene changes; no exception logged.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class LocationFlows2JobTests : GameTests
    {
        private readonly HashSet<string> gamesPlayed = new HashSet<string>();
        private readonly List<string> logs = new List<string>();
        // What the confrontation's hint cost when the player pressed it.
        private uint hintPaid;

        public LocationFlows2JobTests() : base(11)
        {
            Program.Run("call TitleSceneRoot.StartGame");
            Program.Wait(20f);
        }

        protected override void OnLog(string text, string stackTrace, LogType type)
        {
            base.OnLog(text, stackTrace, type);
            logs.Add(text);
        }

        private static DateTime Now
        {
            get { return GameWorld.GameTime.CurrentDateTime; }
        }

        // The answer the partner is looking for when the confrontation game asks (the game prints it as it sets the
        // question), the interviewer's liking at the job interview, the lie where kitty marks one; else the first.
        private int ChoiceToTake(UIChoiceBubble choice)
        {
            if (UnityEngine.Object.FindObjectOfType<ConfrontationGame>() != null)
            {
                gamesPlayed.Add("confrontation");
                // The first question's hint is bought with the host's click; another question is asked in its place.
                if (hintPaid == 0 && GameObject.Find("cheatButtonObject") != null)
                {
                    uint coins = GameWorld.GameState.player.coins;
                    string asked = choice.titleText.text;
                    Program.Run("click cheatButtonObject");
                    Program.Wait(1f);
                    hintPaid = coins - GameWorld.GameState.player.coins;
                    choice = UnityEngine.Object.FindObjectOfType<UIChoiceBubble>();
                    Assert.NotEqual(asked, choice.titleText.text);
                }
                // The newest line printed that names one of the buttons on screen (other lines may come after it).
                for (int i = logs.Count - 1; i >= 0; i--)
                {
                    int index = Array.FindIndex(choice.buttons, button => button.gameObject.activeSelf && Equals(button.tag, logs[i]));
                    if (index >= 0)
                    {
                        return index;
                    }
                }
                return 0;
            }
            if (UnityEngine.Object.FindObjectOfType<JobInterviewController>() != null && Array.Exists(choice.buttons, button => Equals(button.tag, "choiceB")))
            {
                // The interviewer's questions (on this town's jobs, all on how active one is): the answer that suits the
                // interviewer, the first when they are active.
                gamesPlayed.Add("interview");
                return GameWorld.GameState.otherCharacter.Personality.pActive ? 0 : 1;
            }
            // Kitty marks the gossip's answers as truth or lie: the lie.
            int lie = Array.FindIndex(choice.buttons, button => button.gameObject.activeSelf
                && Array.Exists(button.GetComponentsInChildren<UIChoiceBubbleTruthOrLie>(), mark => mark.text.text == "LIE"));
            return Math.Max(lie, 0);
        }

        // The fruit machine: pulls the lever down while it can (holding the first reel after the first spin), nudges the
        // first reel with the nudges left after the last spin, then continues from the result.
        private bool PlayFruitMachine()
        {
            FruitMachine machine = UnityEngine.Object.FindObjectOfType<FruitMachine>();
            if (machine == null)
            {
                return false;
            }
            gamesPlayed.Add("fruit machine");
            if (machine.continueButton.gameObject.activeInHierarchy)
            {
                machine.continueButton.onClick.Invoke();
            }
            else if (Top.Instance.Kitty.backgroundButton.gameObject.activeInHierarchy)
            {
                // Kitty's message over the machine is tapped away first, as a player must.
                Program.Run("click backgroundButton");
            }
            else if (machine.lever.GetComponent<Collider>().enabled && machine.GetRemainingSpins() > 0)
            {
                // After a spin the first reel's fruit is held; the lever, where the screen shows it, is pulled down.
                if (machine.wheelClass[0].holdButton.interactable && !machine.wheelClass[0].hold)
                {
                    Assert.StartsWith("fruit_", machine.wheelClass[0].GetSelectedItem().fruitSprite.sprite.name);
                    Program.Run("click Hold 1");
                    gamesPlayed.Add(machine.wheelClass[0].hold ? "hold" : "no hold");
                }
                Vector3 lever = Camera.main.WorldToScreenPoint(machine.lever.transform.position);
                Program.Run("press lever");
                Program.Run("drag " + (int)lever.x + " " + (int)(lever.y - 250f));
                Program.Run("release");
            }
            else if (machine.GetRemainingSpins() == 0 && machine.GetRemainingNudges() > 0 && !machine.enabled)
            {
                // The last spin's nudges: the first reel's nudge button, below the reels.
                Assert.InRange(Camera.main.WorldToScreenPoint(machine.wheelClass[0].downButton.transform.position).y, 0f, 540f);
                Program.Run("click Nudge 1");
            }
            return true;
        }

        [Fact]
        public void FriendsGossipAboutANeighbourAndALieCostsAStrike()
        {
            GameState gameState = GameWorld.GameState;
            CharacterCouple first = MoveCoupleIn(gameState);
            CharacterCouple second = MoveCoupleIn(gameState);
            // Friends, one of whom knows the other's partner, as the simulation wants for a friends' chat.
            new CharacterRelationshipUpdater().MakeFriends(gameState, first.character1, second.character1, Now, ActivityHelper.characterScoring);
            new CharacterRelationshipUpdater().MakeAcquaintances(gameState, first.character1, second.character2, Now, ActivityHelper.characterScoring);

            GoToLocation(first.character1, second.character1, LocationSceneFlow.FriendChat);
            PlayUntil("Kittyville", PlayFruitMachine, ChoiceToTake);

            // The answer kitty marks as a lie costs the client a strike with the friend.
            CharacterRelationship friendsView = second.character1.Relationships.GetRelationshipWithCharacter(first.character1.GetCharacterID());
            Assert.Equal(1, friendsView.strike);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void AFriendWithThreeStrikesIsWonBackByAnApology()
        {
            GameState gameState = GameWorld.GameState;
            CharacterCouple first = MoveCoupleIn(gameState);
            CharacterCouple second = MoveCoupleIn(gameState);
            new CharacterRelationshipUpdater().MakeFriends(gameState, first.character1, second.character1, Now, ActivityHelper.characterScoring);
            CharacterRelationship friendsView = second.character1.Relationships.GetRelationshipWithCharacter(first.character1.GetCharacterID());
            friendsView.strike = 3;

            GoToLocation(first.character1, second.character1, LocationSceneFlow.FriendConfrontation);
            PlayUntil("Kittyville", PlayFruitMachine, ChoiceToTake);

            Assert.Equal(0, friendsView.strike);
            Assert.Equal(CharacterRelationshipType.Friend, friendsView.relationshipType);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void EnemiesPlayTheFruitMachineToBecomeFriendsAgain()
        {
            GameState gameState = GameWorld.GameState;
            CharacterCouple first = MoveCoupleIn(gameState);
            CharacterCouple second = MoveCoupleIn(gameState);
            new CharacterRelationshipUpdater().MakeEnemies(gameState, first.character1, second.character1, Now, ActivityHelper.characterScoring);

            GoToLocation(first.character1, second.character1, LocationSceneFlow.FriendReconciliation);
            PlayUntil("Kittyville", PlayFruitMachine, ChoiceToTake);

            Assert.Contains("fruit machine", gamesPlayed);
            Assert.Contains("hold", gamesPlayed);
            Assert.Equal(CharacterRelationshipType.Friend, second.character1.Relationships.GetRelationshipWithCharacter(first.character1.GetCharacterID()).relationshipType);
            Assert.Empty(exceptions);
        }

        // No caller in the game leaves this flow's scene (its controller's story end stays put): the player reads until the
        // story has run out.
        [Fact]
        public void PartnersCompareATraitAndBothSeeItRevealed()
        {
            GameState gameState = GameWorld.GameState;
            CharacterCouple couple = MoveCoupleIn(gameState);

            GoToLocation(couple.character1, couple.character2, LocationSceneFlow.PartnerPersonalityReveal);
            PlayUntil("Location", PlayFruitMachine, ChoiceToTake);
            for (int i = 0; i < 60; i++)
            {
                ConversationTools tools = UnityEngine.Object.FindObjectOfType<ConversationTools>();
                if (tools != null && tools.nextButton.gameObject.activeInHierarchy)
                {
                    Program.Run("call ConversationTools.NextButtonPressed");
                }
                else if (UnityEngine.Object.FindObjectOfType<UIChoiceBubble>() != null)
                {
                    Program.Run("call UIChoiceBubble.Button1Clicked");
                }
                Program.Wait(1f);
            }

            // The first trait asked about, activity, is now known on both sides.
            Assert.True(couple.character1.Personality.personalityRevealed[0]);
            Assert.True(couple.character2.Personality.personalityRevealed[0]);
            Assert.True(couple.character1.Relationships.PartnerRelationship.GetInfoTracking(CharacterInfoCategory.PersonalityActiveRelaxed).revealed);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void AClientWhoAnswersTheInterviewerWellGetsTheJob()
        {
            GameState gameState = GameWorld.GameState;
            CharacterCouple couple = MoveCoupleIn(gameState);
            Character client = couple.character1;
            // The town's recruitment centre posts a dog walker's job, as the simulation's job advert does.
            Building centre = gameState.AddBuildingToKittyville(5, 10, Vector2.one, BuildingType.PlaceOfInterest, LocationHelper.recruitmentCenter, true);
            Job job = new Job { id = gameState.GenerateID(), createdDate = Now, activeTimeInDays = 3f, occupationKey = "#occupation002", shift = "day" };
            job.postingCharacterId = gameState.GetPlaceOfInterestCharacter(LocationHelper.recruitmentCenter).GetCharacterID();
            gameState.AddPotentialJob(job);
            // The interview as the schedule screen plans it, and as the help screen starts it.
            PlannedEvent interview = new PlannedEvent { clientCharacterID = client.GetCharacterID(), otherCharacterID = -1, specificDate = Now, locationKey = centre.townKey, eventType = PlannedEventType.JobInterview, problemID = -1, data = job.id };
            job.previousApplicants.Add(client.GetCharacterID());
            job.currentApplicantId = client.GetCharacterID();
            gameState.currentEvent = interview;

            GoToLocation(client, null, LocationSceneFlow.JobInterview);
            PlayUntil("Kittyville", PlayFruitMachine, ChoiceToTake);

            Assert.Contains("interview", gamesPlayed);
            Assert.True(job.taken);
            Assert.Equal("#occupation002", client.Occupation.occupationKey);
            Assert.Equal(1, gameState.stats.GetIntStatValue(StatStrings.jobsChanged));
            Assert.Empty(exceptions);
        }

        [Fact]
        public void AClientWhoKnowsTheirPartnerSavesTheRelationshipInTheConfrontation()
        {
            GameState gameState = GameWorld.GameState;
            CharacterCouple couple = MoveCoupleIn(gameState);
            couple.character2.Relationships.SetLoveScore(-60);
            gameState.player.coins = 100;

            GoToLocation(couple.character1, couple.character2, LocationSceneFlow.Confrontation);
            PlayUntil("Character Results", PlayFruitMachine, ChoiceToTake);
            Assert.Equal((int)CharacterResultsSceneFlow.SavedRelationship, Top.Instance.innerFlow);
            PlayUntil("Kittyville", PlayFruitMachine, ChoiceToTake);

            Assert.Contains("confrontation", gamesPlayed);
            Assert.Equal(15u, hintPaid);
            Assert.Equal(1, gameState.stats.GetIntStatValue(StatStrings.totalRelationshipsSaved));
            Assert.Empty(exceptions);
        }
    }
}
