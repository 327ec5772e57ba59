// The office job as the program joins it: a new game in town, a couple moved in (CreateCharacters, GameState) with
// a problem shared with the player and an office appointment now, the client taken to the office as the lobby does
// it (client, innerFlow 1, "Office"); the interview's topic menu, the problems talk, the case file, the advice
// "do nothing", then leaving the office back to the town.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class OfficeJobTests : GameTests
    {
        [Fact]
        public void AClientInterviewTalksThroughAProblemTakesTheAdviceAndLeavesTheOffice()
        {
            Program.Run("call TitleSceneRoot.StartGame");
            Program.Wait(20f);
            GameState state = GameWorld.GameState;
            CharacterCouple couple = new CreateCharacters().MakeNewApplicantCouple(state);
            Building house = state.map.buildings.FirstOrDefault(b => b.buildingType == BuildingType.House && b.couple == null)
                ?? state.AddBuildingToKittyville(3, 5, new Vector2(1f, 1f), BuildingType.House, "#house001", true);
            state.MoveCoupleIntoBuilding(couple, house);
            Character client = couple.character1;
            CharacterOpinion opinion = OpinionHelper.UpdateHouseOpinion(client, LocationHelper.homeString, -10f, GameWorld.GameTime.CurrentDateTime);
            CharacterProblem problem = client.Relationships.problems.AddNewProblem(opinion, client.Relationships.loveScore, client.Relationships.PartnerRelationship.level, GameWorld.GameTime.CurrentDateTime);
            problem.problemStatus = ProblemStatus.SharedWithPlayer;
            state.plannedEvents.Add(new PlannedEvent { clientCharacterID = client.GetCharacterID(), locationKey = LocationHelper.kittyTowers,
                eventType = PlannedEventType.OfficeAppointment, specificDate = GameWorld.GameTime.CurrentDateTime });

            state.client = client;
            Top.Instance.innerFlow = 1;
            Top.Instance.ChangeScene("Office", true);
            Program.Wait(10f);
            Assert.Equal("Office", SceneManager.GetActiveScene().name);
            Assert.DoesNotContain(state.plannedEvents, e => e.eventType == PlannedEventType.OfficeAppointment);

            Pick("problems");
            Program.Run("call UICaseFileProblemItemButton.Pressed");
            Program.Wait(3f);
            Pick("doNothing");
            Assert.Equal(CharacterProblem.ProblemActionType.DoNothing, problem.GetLastActionTaken().actionType);
            Program.Run("call OfficeProblemsController.CancelCaseFileSelection");
            Program.Wait(3f);
            Pick("leave");
            Program.Wait(10f);

            Assert.Equal("Kittyville", SceneManager.GetActiveScene().name);
            Assert.Null(state.client);
            Assert.Contains(problem, client.Relationships.problems.problemList);
            Assert.Empty(exceptions);
        }

        // A new game, a couple moved in, the client (set up further by setUp) with a house problem shared with the player,
        // taken into the office's problems talk and that problem pressed in the case file.
        private static Character ClientWithHouseProblemPressedInOffice(Action<Character> setUp)
        {
            Program.Run("call TitleSceneRoot.StartGame");
            Program.Wait(20f);
            GameState state = GameWorld.GameState;
            Character client = MoveCoupleIn(state).character1;
            setUp(client);
            CharacterOpinion opinion = OpinionHelper.UpdateHouseOpinion(client, LocationHelper.homeString, -10f, GameWorld.GameTime.CurrentDateTime);
            client.Relationships.problems.AddNewProblem(opinion, client.Relationships.loveScore, client.Relationships.PartnerRelationship.level, GameWorld.GameTime.CurrentDateTime).problemStatus = ProblemStatus.SharedWithPlayer;
            state.client = client;
            Top.Instance.innerFlow = 1;
            Top.Instance.ChangeScene("Office", true);
            Program.Wait(10f);

            Pick("problems");
            Program.Run("call UICaseFileProblemItemButton.Pressed");
            Program.Wait(3f);
            return client;
        }

        // A compromise won in the office: the client's house problem, the advice "make the house feel more like home", the
        // meter stopped at the middle of each sweep (the scoring zones sit about it); the case file then shows the new
        // advice and the talk goes on, so the client can leave.
        [Fact]
        public void AWonCompromiseAddsTheAdviceToTheCaseFileAndTheTalkGoesOn()
        {
            Character client = ClientWithHouseProblemPressedInOffice(c => { });
            // The draw that lays the meter's scoring zones about the middle of each sweep.
            UnityEngine.Random.InitState(1);
            Pick("compromise");
            Program.Run("click Choice 1");
            UnityEngine.UI.Button stop = UnityEngine.Object.FindObjectOfType<CompromiseGame>().GetComponentsInChildren<UnityEngine.UI.Button>(true).First(b => b.name == "Stop Button");
            for (int round = 0; round < 3; round++)
            {
                for (int i = 0; i < 400 && !stop.IsInteractable(); i++)
                {
                    if (UnityEngine.Object.FindObjectOfType<TopKittyMessage>() != null)
                    {
                        Program.Run("call TopKittyMessage.ContinueButtonPressed");
                    }
                    Program.Wait(0.05f);
                }
                Program.Wait(round < 2 ? 0.775f : 0.725f);
                Program.Run("click Stop Button");
            }
            Program.Wait(8f);

            Assert.Contains(client.State.adviceTracking.currentAdviceList, a => a.Category == AdviceCategory.House);
            Program.Run("call OfficeProblemsController.CancelCaseFileSelection");
            Program.Wait(3f);
            Pick("leave");
            Program.Wait(10f);
            Assert.Equal("Kittyville", SceneManager.GetActiveScene().name);
            Assert.Empty(exceptions);
        }

        // A client with a success-3 job (an engineer) plays the compromise at difficulty 3, the table's last level: its
        // normal and its paid weights are read, and the game opens with its Stop Button.
        [Fact]
        public void ACompromiseOpensForAClientWithASuccessThreeJob()
        {
            ClientWithHouseProblemPressedInOffice(client => client.Occupation.successLevel = 3);
            Pick("compromise");
            Program.Run("click Choice 1");
            Program.Wait(1f);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<CompromiseGame>());
            Assert.Empty(exceptions);
        }

        // A client whose compromise slots are full (one slot before a partner level; a chores advice already in it) is not
        // offered a compromise for the house problem (the case file would have no row to show the new advice in).
        [Fact]
        public void AClientWithNoFreeCompromiseSlotIsNotOfferedACompromise()
        {
            ClientWithHouseProblemPressedInOffice(client => FillACompromiseSlot(client, GameWorld.GameTime.CurrentDateTime));
            UIChoiceBubble bubble = UnityEngine.Object.FindObjectOfType<UIChoiceBubble>();
            Assert.Contains(bubble.buttons, b => b.gameObject.activeInHierarchy && (string)b.tag == "doNothing");
            Assert.DoesNotContain(bubble.buttons, b => b.gameObject.activeInHierarchy && (string)b.tag == "compromise");
            Assert.Empty(exceptions);
        }
    }
}
