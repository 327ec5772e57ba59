// The travelling salesman as the program joins him, from a game whose intro is done (TownGameTests): the
// love potion's unlock told by the progression screen plans his first visit to Kitty Towers, whose lobby he takes a
// free bottle to; a later week's visit (GameSimulation queues it on his day) sells love juice at the lobby's price.
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SalesmanJobTests : TownGameTests
    {
        // The salesman's talk in the lobby: his slot is chosen, then his lines are tapped on (each tap 3 s after the last).
        private static void TalkToTheSalesman(int taps)
        {
            Program.Run("click Client 1");
            for (int tap = 0; tap < taps; tap++)
            {
                Program.Wait(3f);
                Program.Run("click tapToContinueButton");
            }
            Program.Wait(3f);
        }

        // His day comes: the next hour queues his visit, and Kitty Towers opens from the clock.
        private static void ToHisDay()
        {
            GameState state = GameWorld.GameState;
            state.salesmanVisitedThisWeek = false;
            state.salesmanVisitDay = DateHelper.DayOfWeekAsInt(GameWorld.GameTime.CurrentDateTime);
            for (int i = 0; i < 120 && state.gameSimulation.playerEventList.size == 0; i++)
            {
                Program.Run("call TopKittyMessage.ContinueButtonPressed");
                Program.Wait(1f);
            }
            Program.Run("call UIGameClock.KittyTowersButtonPressed");
            Program.Wait(3f);
        }

        [Fact]
        public void TheSalesmanVisitsOnceLovePotionIsUnlockedAndSellsLoveJuice()
        {
            GameState state = GameWorld.GameState;
            state.player.progression.notificationsRequired.lovePotionUnlocked = true;
            town.Flow(KittyvilleSceneFlow.Progression);
            for (int tap = 0; tap < 5 && town.CurrentScreenFlow == KittyvilleSceneFlow.Progression; tap++)
            {
                Program.Run("call ProgressionScreen.FullscreenButtonPressed");
                Program.Wait(2f);
            }
            Assert.Contains(state.plannedEvents, e => e.eventType == PlannedEventType.SalesmanVisit);

            // The clock holds at his visit; its event button opens the lobby, where he gives a free bottle and goes.
            Program.Run("click eventButton");
            Program.Wait(3f);
            Program.Run("click backgroundButton");
            Program.Wait(1f);
            TalkToTheSalesman(4);
            Assert.Equal(KittyvilleSceneFlow.Kittyville, town.CurrentScreenFlow);
            Assert.True(state.metSalesman);
            Assert.Equal(1, state.player.loveJuiceCount);

            // His day comes: the next hour queues his visit. Two bottles are bought at 60 each, and he leaves the lobby.
            state.player.coins = 500;
            ToHisDay();
            TalkToTheSalesman(2);
            // The four-bottle offer, and so its price, is for a later love-juice level.
            Assert.Null(GameObject.Find("buyFourCostText"));
            Program.Run("click buyTwo");
            Program.Wait(1f);
            Program.Run("click tapToContinueButton");
            Program.Wait(6f);
            Program.Run("click tapToContinueButton");
            Program.Wait(3f);
            Assert.Equal(3, state.player.loveJuiceCount);
            Assert.Equal(380u, state.player.coins);
            Assert.DoesNotContain(state.gameSimulation.playerEventList.ToList(), e => e.eventType == PlayerEventType.SalesmanVisit);
            Assert.NotNull(GameObject.Find("backButton"));
            Assert.Empty(exceptions);
        }

        [Fact]
        public void LoveJuiceIsSoldAtTheReducedPriceOnceItsLevelRisesAfterTheLobbyWasShown()
        {
            // The lobby is shown at the full price; the love juice level then rises, and on his day two bottles cost 30 each.
            GameState state = GameWorld.GameState;
            Program.Run("call UIGameClock.KittyTowersButtonPressed");
            Program.Wait(3f);
            Program.Run("click backgroundButton");
            Program.Wait(1f);
            Program.Run("click backButton");
            Program.Wait(3f);
            state.player.progression.loveJuiceLevel = 1;
            state.metSalesman = true;
            state.player.coins = 500;
            ToHisDay();
            Program.Run("click backgroundButton");
            Program.Wait(1f);
            TalkToTheSalesman(2);
            Program.Run("click buyTwo");
            Program.Wait(1f);

            Assert.Equal(440u, state.player.coins);
            Assert.Empty(exceptions);
        }
    }
}
