// The two mini-games that the location code launches, played through their own handlers on a set seed; the result
// must reach the callbacks the callers set (PartnerArgumentController, IDTheTypeController).
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class MiniGameTests
    {
        // ---- Blackjack ----

        private static BlackjackGame NewBlackjack(List<bool> roundResults, List<int> failedAttempts, bool continueOnFailedAttempt)
        {
            EngineHost.Reset();
            BlackjackGame game = EngineHost.CreateSceneObject<BlackjackGame>("Blackjack Game");
            // As PartnerArgumentController.Init sets it up.
            game.continueOnFailedAttempt = continueOnFailedAttempt;
            game.onRoundComplete = success => roundResults.Add(success);
            game.onFailedAttempt = () => failedAttempts.Add(game.AttemptsRemaining);
            return game;
        }

        [Fact]
        public void BlackjackHittingUntilBustLosesEveryAttemptThenTheRound()
        {
            List<bool> roundResults = new List<bool>();
            List<int> failedAttempts = new List<int>();
            BlackjackGame game = NewBlackjack(roundResults, failedAttempts, false);
            Random.InitState(1234);

            game.Populate();
            game.DoNextRound();
            // Each hand: keep hitting; a hand ends on a bust (or on 21, which stands by itself).
            // Hands that are settled on the deal are skipped over by the seed; the draft asserts
            // the seed gives three bust hands in a row.
            for (int attempt = 0; attempt < 3; attempt++)
            {
                while (game.PlayerTotal < 21)
                {
                    game.HitButtonPressed();
                }
                Assert.True(game.PlayerTotal > 21);

                if (attempt < 2)
                {
                    // The story's "Do Next Round" after a failed attempt: same round again.
                    Assert.Equal(new List<int> { 2, 1 }.GetRange(0, attempt + 1), failedAttempts);
                    Assert.Empty(roundResults);
                    game.Reset(true);
                    game.DoNextRound();
                }
            }

            Assert.Equal(new List<bool> { false }, roundResults);
            Assert.Equal(0, game.AttemptsRemaining);
        }

        [Fact]
        public void BlackjackStandingOnAGoodHandReportsTheOutcomeTheTotalsGive()
        {
            // Over a run of seeds, stand on the dealt hand: the callback must say win exactly when
            // the player beats the dealer or the dealer busts, and a set seed must give both.
            bool sawWin = false;
            bool sawLoss = false;
            for (int seed = 1; seed <= 60; seed++)
            {
                List<bool> roundResults = new List<bool>();
                List<int> failedAttempts = new List<int>();
                BlackjackGame game = NewBlackjack(roundResults, failedAttempts, false);
                Random.InitState(seed);

                game.Populate();
                game.DoNextRound();
                if (roundResults.Count == 0 && failedAttempts.Count == 0)
                {
                    game.StandButtonPressed();
                }

                if (roundResults.Count == 1)
                {
                    Assert.True(roundResults[0]);
                    Assert.True(game.PlayerTotal > game.DealerTotal || game.DealerTotal > 21 || game.PlayerTotal == 21);
                    sawWin = true;
                }
                else if (failedAttempts.Count == 1)
                {
                    Assert.True(game.PlayerTotal < game.DealerTotal && game.DealerTotal <= 21 || game.DealerTotal == 21);
                    Assert.Equal(2, game.AttemptsRemaining);
                    sawLoss = true;
                }
            }

            Assert.True(sawWin);
            Assert.True(sawLoss);
        }

        [Fact]
        public void BlackjackHandTotalsCountAcesAsElevenWhereTheyFit()
        {
            // Cards: 0 = ace, 12 = king, 8 = nine, 4 = five (card % 13 + 1 is the rank).
            Assert.Equal(21, BlackjackGame.GetHandTotal(Hand(0, 12)));
            Assert.Equal(21, BlackjackGame.GetHandTotal(Hand(0, 0, 8)));
            Assert.Equal(15, BlackjackGame.GetHandTotal(Hand(0, 8, 4)));
            Assert.Equal(20, BlackjackGame.GetHandTotal(Hand(12, 25)));
        }

        private static BetterList<int> Hand(params int[] cards)
        {
            BetterList<int> hand = new BetterList<int>();
            for (int i = 0; i < cards.Length; i++)
            {
                hand.Add(cards[i]);
            }
            return hand;
        }

        // ---- ID the type ----

        private static IDTheTypeGame NewIDTheType(List<bool> results, int difficulty, int seed)
        {
            EngineHost.Reset();
            SpreadsheetDatabase.Instance.Initialise();
            GameWorld.Instance.Initialise();
            Random.InitState(seed);

            IDTheTypeGame game = EngineHost.CreateSceneObject<IDTheTypeGame>("ID The Type Game");
            // As IDTheTypeController's "Init ID The Type Game" and "ID The Type Game" nodes do.
            game.Init(difficulty);
            game.Populate(difficulty);
            game.onGameComplete = success => results.Add(success);
            return game;
        }

        [Fact]
        public void IDTheTypePickingTheCharacterOfTheNamedTypeWins()
        {
            List<bool> results = new List<bool>();
            IDTheTypeGame game = NewIDTheType(results, 2, 42);

            Assert.Equal(4, game.LineUp.size);
            int correctIndex = game.LineUp.IndexOf(game.correctCharacter);
            game.CharacterPressed(correctIndex);

            Assert.Equal(new List<bool> { true }, results);
        }

        [Fact]
        public void IDTheTypePickingADecoyLosesAndEveryDecoyIsAnotherType()
        {
            List<bool> results = new List<bool>();
            IDTheTypeGame game = NewIDTheType(results, 3, 42);

            Assert.Equal(5, game.LineUp.size);
            int decoyIndex = -1;
            for (int i = 0; i < game.LineUp.size; i++)
            {
                if (game.LineUp[i] != game.correctCharacter)
                {
                    Assert.NotEqual(game.correctCharacter.outerTypeNumber, game.LineUp[i].outerTypeNumber);
                    decoyIndex = i;
                }
            }

            game.CharacterPressed(decoyIndex);
            // A second pick is ignored.
            game.CharacterPressed(game.LineUp.IndexOf(game.correctCharacter));

            Assert.Equal(new List<bool> { false }, results);
        }

        // ---- Jar opener ----

        [Fact]
        public void JarOpenerPlayedAgainAsksForAsManyNumbersAsItsDifficultyGives()
        {
            EngineHost.Reset();
            JarOpener game = EngineHost.CreateSceneObject<JarOpener>("Jar Opener Game");

            // As MiniGamesTestingScene.TestJarOpener starts each game on the same jar: difficulty 1 gives three numbers.
            game.Init(1);
            string secondSequence = game.Init(1);

            Assert.Equal(3, secondSequence.Split(',').Length);
        }
    }
}
