// The town's jobs as the program joins them, from a game whose intro is done: a new game is started, the intro's end
// state is set by the game's own skip (ProgressionScreen.SkipInitialStartup) with its first applicants moved into the
// starter house (GameState.MoveCoupleIntoBuilding), saved by the game, and continued from the next boot's title.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public abstract class TownGameTests : GameTests
    {
        protected readonly KittyvilleSceneRoot town;
        protected readonly CharacterCouple couple;

        protected TownGameTests()
        {
            Program.Run("call TitleSceneRoot.StartGame");
            Program.Wait(20f);
            GameState state = GameWorld.GameState;
            ProgressionScreen.SkipInitialStartup();
            CharacterCouple applicants = state.pendingCouples[0];
            state.MoveCoupleIntoBuilding(applicants, state.map.buildings.ToList().First(b => b.buildingType == BuildingType.House));
            state.pendingCouples.Remove(applicants);
            SaveHelper.SaveGame("GameA", true);

            Boot();
            Program.Run("call TitleSceneRoot.StartTitleScene");
            Program.Wait(10f);
            Program.Run("call TitleSceneRoot.StartGame");
            // The clock runs once the clouds give way to the map, so the jobs start there, near the saved hour.
            for (int second = 0; second < 20 && town?.CurrentScreenFlow != KittyvilleSceneFlow.Kittyville; second++)
            {
                Program.Wait(1f);
                town = UnityEngine.Object.FindObjectOfType<KittyvilleSceneRoot>();
            }
            couple = GameWorld.GameState.couples[0];
        }
    }
}
