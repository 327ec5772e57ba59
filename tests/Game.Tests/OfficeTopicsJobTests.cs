// The office interview's other topics as the program joins them: a new game in town, a couple moved in (CreateCharacters,
// GameState) with a problem of the client's own (a house opinion made a problem as CharacterInterviewController's
// test data does), the client taken to the office (client, innerFlow 1, "Office"); then the problems talk's case file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class OfficeTopicsJobTests : GameTests
    {
        // A new game, a client with a house problem in that state and an office appointment, taken into the office
        // and into the problems talk.
        private static (CharacterProblem problem, OfficeSceneRoot office) ClientInOfficeWithProblem(ProblemStatus status)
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
            problem.problemStatus = status;
            state.plannedEvents.Add(new PlannedEvent { clientCharacterID = client.GetCharacterID(), locationKey = LocationHelper.kittyTowers,
                eventType = PlannedEventType.OfficeAppointment, specificDate = GameWorld.GameTime.CurrentDateTime });
            state.client = client;
            Top.Instance.innerFlow = 1;
            Top.Instance.ChangeScene("Office", true);
            Program.Wait(10f);
            Assert.Equal("Office", SceneManager.GetActiveScene().name);
            Pick("problems");
            return (problem, UnityEngine.Object.FindObjectOfType<OfficeSceneRoot>());
        }

        [Fact]
        public void TheProblemGameFindsAnUnknownProblemByQuestions()
        {
            (CharacterProblem problem, OfficeSceneRoot office) = ClientInOfficeWithProblem(ProblemStatus.Undiscovered);
            // The case file's unknown-problems row starts the problem game.
            office.characterInterviewController.problemsController.caseFile.problemsPage.unknownProblemsItem.GetComponent<UICaseFileProblemItemButton>().Pressed();
            Program.Wait(3f);
            Pick("partner");   // a wrong guess: one strike, the first of the three shown
            Image[] strikes = office.characterInterviewController.problemsController.problemGameController.strikeCounter.strikeImages;
            Assert.Equal(new[] { 1f, 0.2f, 0.2f }, strikes.Select(s => s.color.a));
            Pick("home");
            Program.Run("call ConversationTools.NextButtonPressed");
            Program.Wait(2f);
            Pick("house");
            Program.Wait(5f);

            Assert.Equal(ProblemStatus.SharedWithPlayer, problem.problemStatus);
            Assert.Equal(1, GameWorld.GameState.client.State.mistakesMadeInProblemGame);
            Assert.True(office.characterInterviewController.problemsController.caseFile.gameObject.activeSelf);
            Assert.Empty(exceptions);
        }

        // The problem game's information overlay: its tabs open its feed or its bio page (one at a time), its close button
        // closes them.
        [Fact]
        public void TheProblemGamesOverlayTabsOpenTheFeedOrTheBio()
        {
            (CharacterProblem problem, OfficeSceneRoot office) = ClientInOfficeWithProblem(ProblemStatus.Undiscovered);
            office.characterInterviewController.problemsController.caseFile.problemsPage.unknownProblemsItem.GetComponent<UICaseFileProblemItemButton>().Pressed();
            Program.Wait(3f);
            UIOfficeInformationOverlay overlay = office.characterInterviewController.informationOverlay;
            Func<bool[]> shown = () => new[] { overlay.timeline.gameObject.activeInHierarchy, overlay.characterBio.gameObject.activeInHierarchy };
            Assert.Equal(new[] { false, false }, shown());
            Program.Run("click backgroundButton");
            Program.Wait(1f);
            foreach ((string tab, bool[] pages) in new[] { ("kittybookTabButton", new[] { true, false }), ("bioTabButton", new[] { false, true }), ("closePopupButton", new[] { false, false }) })
            {
                Program.Run("click " + tab);
                Assert.Equal(pages, shown());
                Assert.False(overlay.timeline.filterChanger.filterNameText.gameObject.activeInHierarchy);   // no filter bought
            }
            Assert.Empty(exceptions);
        }

        // A client who has made three problem-game mistakes won't discuss unknown problems again today: the unknown row,
        // pressed again, is refused and the case file comes back (the game, started at its strike limit, never ended).
        [Fact]
        public void AfterThreeMistakesTheUnknownProblemsAreNotDiscussedAgain()
        {
            (CharacterProblem problem, OfficeSceneRoot office) = ClientInOfficeWithProblem(ProblemStatus.Undiscovered);
            GameWorld.GameState.client.State.mistakesMadeInProblemGame = 3;
            office.characterInterviewController.problemsController.caseFile.problemsPage.unknownProblemsItem.GetComponent<UICaseFileProblemItemButton>().Pressed();
            Program.Wait(5f);

            Assert.False(office.characterInterviewController.problemsController.problemGameController.strikeCounter.gameObject.activeSelf);
            Assert.True(office.characterInterviewController.problemsController.caseFile.gameObject.activeSelf);
            Assert.Equal(ProblemStatus.Undiscovered, problem.problemStatus);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void AProblemLeftWithDoNothingAsksForAdviceAgainWhenReopened()
        {
            (CharacterProblem problem, OfficeSceneRoot office) = ClientInOfficeWithProblem(ProblemStatus.SharedWithPlayer);
            Program.Run("call UICaseFileProblemItemButton.Pressed");
            Program.Wait(3f);
            Pick("doNothing");
            Assert.Equal(CharacterProblem.ProblemActionType.DoNothing, problem.GetLastActionTaken().actionType);
            // The case file is back; the same problem, opened again, goes on to the advice.
            Program.Run("call UICaseFileProblemItemButton.Pressed");
            Program.Wait(3f);
            Pick("compromise");

            Assert.True(office.characterInterviewController.problemsController.compromiseBubbleController.gameObject.activeInHierarchy);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void ACompromiseIsPlayedOutForTheClientsOwnProblem()
        {
            (CharacterProblem problem, OfficeSceneRoot office) = ClientInOfficeWithProblem(ProblemStatus.SharedWithPlayer);
            // A client in a very good mood: its mood points fly from the love meter into the game's results bar.
            GameWorld.GameState.client.Relationships.SetLoveScore(Thresholds.VeryGoodLoveScore());
            Program.Run("call UICaseFileProblemItemButton.Pressed");
            Program.Wait(3f);
            Pick("compromise");
            Program.Run("call UIChoiceBubble.Button1Clicked");
            Program.Wait(5f);
            CompromiseGame game = office.characterInterviewController.problemsController.compromiseGame;
            Assert.True(game.gameObject.activeInHierarchy);
            // Kitty's first-game tutorial is read, then the meter is stopped in each round.
            Program.Run("click backgroundButton");
            Program.Wait(2f);
            for (int round = 0; round < 3; round++)
            {
                Program.Run("click Stop Button");
                Program.Wait(5f);
            }
            Program.Wait(10f);

            Assert.False(game.gameObject.activeSelf);
            Assert.True(office.characterInterviewController.problemsController.caseFile.gameObject.activeSelf);
            Assert.Empty(exceptions);
        }
    }
}
