/*
 * Tests the helpers the game jobs depend on: saving and loading through FullSerializer, reading
 * CSV rows, matching delimited strings, game-time coroutine delays and the game clock. SaveAndLoad
 * runs an object through the same string-store and binary steps a save file takes, and the
 * BetterList tests use it on GameMapConfig. The coroutine tests share EngineHost's static engine
 * state, so each one resets it at the start and again at the end. They also restore Time.timeScale
 * if they change it.
 */
using FullSerializer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// What the jobs rest on. BetterList inside a game object goes through the save's
    /// path (FullSerializer, string store, binary) and back; CoroutineUtils' game-time delay runs
    /// its action after that much game time and not before.
    /// </summary>
    [Collection("Engine")]
    public class UtilitiesTests
    {
        /// <summary>
        /// Each step's Succeeded is asserted, so a serializer failure fails the test at that step
        /// instead of returning a null object.
        /// </summary>
        private static T SaveAndLoad<T>(T value) where T : class
        {
            // The same steps as SaveHelper.SaveGame and SaveHelper.LoadGame.
            fsSerializer serializer = new fsSerializer();
            fsData data;
            Assert.True(serializer.TrySerialize(value, out data).Succeeded);
            data = fsDataStringStore.ConvertToStringStore(data);
            byte[] bytes = fsBinaryPrinter.ToBinary(data);

            fsData loadedData = fsBinaryParser.Parse(bytes);
            loadedData = fsDataStringStore.ConvertFromStringStore(loadedData);
            T loaded = null;
            // A second fsSerializer does the load, so the result cannot depend on anything the
            // first instance kept from serializing.
            Assert.True(new fsSerializer().TryDeserialize<T>(loadedData, ref loaded).Succeeded);
            return loaded;
        }

        [Fact]
        public void BetterListInGameObjectSurvivesSaveAndLoad()
        {
            GameMapConfig config = new GameMapConfig();
            config.validGroundPositionsList.Add(new IntVector2(3, -2));
            config.validGroundPositionsList.Add(new IntVector2(-7, 11));
            config.validGroundPositionsList.Add(new IntVector2(0, 0));

            GameMapConfig loaded = SaveAndLoad(config);

            // A different list instance shows the items were rebuilt from the bytes, not carried
            // over by reference.
            Assert.NotSame(config.validGroundPositionsList, loaded.validGroundPositionsList);
            Assert.Equal(3, loaded.validGroundPositionsList.size);
            Assert.Equal(new IntVector2(3, -2), loaded.validGroundPositionsList[0]);
            Assert.Equal(new IntVector2(-7, 11), loaded.validGroundPositionsList[1]);
            Assert.Equal(new IntVector2(0, 0), loaded.validGroundPositionsList[2]);
        }

        [Fact]
        public void EmptyBetterListInGameObjectLoadsEmpty()
        {
            GameMapConfig loaded = SaveAndLoad(new GameMapConfig());

            // An empty list must come back as an empty BetterList rather than null, so callers can
            // read size without a null check.
            Assert.NotNull(loaded.validGroundPositionsList);
            Assert.Equal(0, loaded.validGroundPositionsList.size);
        }

        [Fact]
        public void AnEmptyQuotedCsvFieldKeepsTheFieldsAfterIt()
        {
            // Row 0 is the header; row 1 must keep "x" as its third field even though the quoted
            // field before it is empty.
            string[][] rows = CSVHelper.LoadCSVFileAs2DArray("key,Name,Notes\n#a,\"\",x\n");

            Assert.Equal(new[] { "#a", "", "x" }, rows[1]);
        }

        [Fact]
        public void BinarySaveWithoutStringStoreLoads()
        {
            GameView view = new GameView();
            view.largeTextSize = 31;
            fsData data;
            Assert.True(new fsSerializer().TrySerialize(new SaveData { gameView = view }, out data).Succeeded);

            SaveData loaded;
            // The data skips ConvertToStringStore here, so LoadBinaryData must still read binary
            // written without the string store; largeTextSize 31 must survive.
            Assert.True(SaveHelper.LoadBinaryData(fsBinaryPrinter.ToBinary(data), out loaded));
            Assert.Equal(31, loaded.gameView.largeTextSize);
        }

        [Fact]
        public void DelimitedStringContainsSkipsEmptyTokens()
        {
            // "home" in an activity's Location column matches a house key such as "home12".
            Assert.True(ToolBox.DelimitedStringContains("home,#location016", ",", "home12"));
            // The empty token between the two commas must not count as a match for an unrelated
            // key.
            Assert.False(ToolBox.DelimitedStringContains("home,,#location016", ",", "#location028"));
        }

        [Fact]
        public void AfterGameSecondsRunsAfterThatMuchGameTimeAndNotBefore()
        {
            EngineHost.Reset();
            int calls = 0;

            CoroutineUtils.AfterGameSecondsCoroutine(1f, () => calls++);

            // 0.9 seconds in 0.1 steps stays under the 1 second delay, so the action has not run
            // yet.
            EngineHost.Run(0.9f, 0.1f);
            Assert.Equal(0, calls);

            // A further 0.2 seconds brings the total to 1.1, past the delay, so the action runs
            // exactly once.
            EngineHost.Run(0.2f, 0.1f);
            Assert.Equal(1, calls);

            // It runs once only.
            EngineHost.Run(2f, 0.1f);
            Assert.Equal(1, calls);

            EngineHost.Reset();
        }

        [Fact]
        public void AfterGameSecondsCountsGameTimeNotRealTime()
        {
            EngineHost.Reset();
            int calls = 0;
            // At half speed each real second counts as 0.5 game seconds; it is reset to 1 at the
            // end so later tests run at normal speed.
            Time.timeScale = 0.5f;

            CoroutineUtils.AfterGameSecondsCoroutine(1f, () => calls++);

            // 1.5 real seconds are 0.75 game seconds.
            EngineHost.Run(1.5f, 0.1f);
            Assert.Equal(0, calls);

            // 2.2 real seconds are 1.1 game seconds.
            EngineHost.Run(0.7f, 0.1f);
            Assert.Equal(1, calls);

            Time.timeScale = 1f;
            EngineHost.Reset();
        }

        [Fact]
        public void TheGameClockRunsOnPastMidnightWithoutJumpingBack()
        {
            GameTime gameTime = new GameTime();
            // Starting at hour 23 and adding 3590 seconds puts the clock at 23:59:50, ten seconds
            // before midnight.
            gameTime.Init(23);
            gameTime.Update(3590f);
            // 23:59:50 plus 20 seconds is 00:00:10 on the next day.
            gameTime.Update(20f);
            System.DateTime afterMidnight = gameTime.CurrentDateTime;
            Assert.Equal(10, afterMidnight.Second);

            // Five more seconds must give exactly afterMidnight plus five, so the date stays on
            // the new day instead of jumping back.
            gameTime.Update(5f);
            Assert.Equal(afterMidnight.AddSeconds(5), gameTime.CurrentDateTime);
        }
    }
}
