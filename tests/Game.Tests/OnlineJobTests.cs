// The online features as the program joins them, from a game whose intro is done (set up as in TownGameTests), against
// the local stand-in of the game's document store (GAME_ONLINE_STORE, a folder of documents), and without it.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Drives the online profile page and the black book's matchmaker import and letters through
    /// the running game by scripted commands, against a folder of JSON documents named by the
    /// GAME_ONLINE_STORE variable. A test that uses the store points the variable at its own
    /// temporary folder, then reads or writes documents there as store/db/id.json and checks both
    /// the screens and the files the game leaves behind. The helpers open a screen by flow and
    /// button calls and return the component found after a short wait. Disposal clears the variable
    /// before deleting the folder, so a later test starts without a store unless it sets one.
    /// </summary>
    public class OnlineJobTests : TownGameTests, IDisposable
    {
        /// <summary>
        /// A fresh folder name for each instance; xUnit builds a new instance for each test, so
        /// each test gets its own documents.
        /// </summary>
        private readonly string store = Path.Combine(Path.GetTempPath(), "online-tests-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// An explicit interface implementation can't be called by its simple name, so the
        /// Dispose() call inside runs the inherited public Dispose.
        /// </summary>
        void IDisposable.Dispose()
        {
            // Cleared first, so a failing folder deletion can't leave the variable pointing at a
            // half-removed store.
            Environment.SetEnvironmentVariable("GAME_ONLINE_STORE", null);
            Dispose();
            // A test that never wrote to the store leaves no folder; Directory.Delete then throws
            // DirectoryNotFoundException, an IOException, which is ignored here with any other
            // deletion error.
            try
            {
                Directory.Delete(store, true);
            }
            catch (IOException)
            {
            }
        }

        // The profile's online page, from Kitty Towers' lobby.
        private static UIOnlineOverview OpenOnlinePage()
        {
            // The avatar info opens from the lobby, so the flow must reach Kitty Towers before the
            // next two calls.
            Program.Run("call KittyvilleSceneRoot.Flow KittyTowers");
            Program.Run("call LobbyController.OpenAvatarInfo");
            Program.Run("call UIAvatarInfo.OnlineButtonClicked");
            Program.Wait(0.1f);
            return UnityEngine.Object.FindObjectOfType<UIOnlineOverview>();
        }

        // The black book's matchmaker import: a username and a code, and the import button.
        private static MatchmakerImportScreen Import(string username, string code)
        {
            // An import screen already open is reused, so a test can try several codes in a row
            // without reopening the black book.
            if (UnityEngine.Object.FindObjectOfType<MatchmakerImportScreen>() == null)
            {
                Program.Run("call KittyvilleSceneRoot.Flow KittyTowersWithBlackBook");
                Program.Run("call BlackBookScreen.ShowOnlineScreen");
                Program.Run("call BlackBookScreen.ShowMatchmakerImportScreen");
            }
            // Clears the failure panel an earlier attempt in the same test may have left, before
            // the fields are typed again.
            Program.Run("call MatchmakerImportScreen.FailedOKButtonClicked");
            Program.Run("type usernameInputField " + username);
            Program.Run("type codeInputField " + code);
            Program.Run("call MatchmakerImportScreen.ImportButtonClicked");
            Program.Wait(0.1f);
            return UnityEngine.Object.FindObjectOfType<MatchmakerImportScreen>();
        }

        private JObject Document(string db, string id)
        {
            string path = Path.Combine(store, db, id + ".json");
            // A missing file gives null rather than throwing, so a test can tell an absent
            // document from a present one.
            return File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : null;
        }

        [Fact]
        public void EnablingOnlineUploadsTheAvatarAndDisablingDeletesIt()
        {
            // Set before the page opens, so the game's requests go to this test's folder.
            Environment.SetEnvironmentVariable("GAME_ONLINE_STORE", store);
            Player player = GameWorld.GameState.player;

            // Not opted in: online, and the button that uploads the avatar.
            UIOnlineOverview page = OpenOnlinePage();
            // Opted out with a store set, the status reads as online and the upload button is
            // offered.
            Assert.Contains("Online", page.onlineStatusText.text);
            Assert.True(page.enableOnlineButton.gameObject.activeInHierarchy);

            // Enable Online: the avatar is posted, its new id kept; the page reloads from the store.
            Program.Run("call UIOnlineOverview.EnableOnlineButtonPressed");
            Program.Wait(1f);
            Assert.True(player.onlineOptIn);
            Assert.False(string.IsNullOrEmpty(player.onlineID));
            // The avatar is stored in the lovelife folder under the id the player now holds.
            JObject avatar = Document("lovelife", player.onlineID);
            Assert.Equal(player.avatar.firstName, (string)avatar["character_data"]["firstName"]);
            // A first write gets a revision whose counter prefix is 1.
            Assert.StartsWith("1-", (string)avatar["_rev"]);
            Program.Run("call UIOnlineOverview.ResultContinueButtonClicked");
            Program.Wait(1f);
            // The continue button reloads the page from the store, so these texts reflect the
            // uploaded document.
            Assert.Equal("Online", page.avatarDataText.text);
            Assert.Equal("Your online ID is " + player.onlineID, page.onlineIDText.text);

            // Disable Online and its confirmation: the avatar is deleted by its revision, kept as a tombstone.
            Program.Run("call UIOnlineOverview.DisableOnlineButtonPressed");
            Program.Run("call UIOnlineOverview.ConfirmDeleteOnline");
            Program.Wait(1f);
            Assert.Equal("Deleted all player information from the server!", page.resultText.text);
            // The file stays, flagged deleted, so the id can be written again later.
            Assert.True((bool)Document("lovelife", player.onlineID)["_deleted"]);
            Program.Run("call UIOnlineOverview.ResultContinueButtonClicked");
            Program.Wait(1f);
            Assert.Equal("Click the 'Enable Online' button to upload your avatar.", page.avatarDataText.text);

            // Enable Online again: the same id comes back to life.
            string id = player.onlineID;
            Program.Run("call UIOnlineOverview.EnableOnlineButtonPressed");
            Program.Wait(1f);
            Assert.Equal(id, player.onlineID);
            // Traced: upload gives 1-, the deletion 2-, the second upload 3-, on the same id.
            Assert.StartsWith("3-", (string)Document("lovelife", id)["_rev"]);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void TheMatchmakerImportRefusesAWrongCodeAndAUsedCoupleAndMovesTheRightOneIn()
        {
            Environment.SetEnvironmentVariable("GAME_ONLINE_STORE", store);
            GameState state = GameWorld.GameState;
            // One shared person template; only names and gender differ between the two partners
            // below.
            JObject person = JObject.Parse("{\"sexualityNumber\":0,\"stereotypeNumber\":2,\"birthdayDay\":3,\"birthdayMonth\":4," +
                "\"speechVoice\":0,\"speechPitch\":1.0,\"hobby1\":\"#interest007\",\"hobby2\":\"#interest008\",\"hobby3\":\"#interest009\"," +
                "\"badHabit\":\"#badHabit001\",\"occupation\":\"#occupation001\",\"guiltyPleasure\":\"#interest001\",\"pActive\":true," +
                "\"pControl\":false,\"pIntro\":true,\"pOld\":false,\"pRom\":true,\"hairColourPreference\":1,\"eyeColourPreference\":1," +
                "\"vegetarian\":false,\"horoscopeBelief\":false,\"pActiveRev\":false,\"pControlRev\":false,\"pIntroRev\":false," +
                "\"pOldRev\":false,\"pRomRev\":false,\"revBH\":false,\"revHoroscopeBelief\":false}");
            // Every listed appearance field gets the value 1, so both partners carry a full set of
            // appearance values.
            foreach (string part in ("colour_skin colour_hair colour_eyes eyes face body nose mouth hairstyle eyebrows facial_hair make_up " +
                "clothing_inner clothing_outer accessories_body glasses accessories_hair earring colour_clothes_inner colour_clothes_outer " +
                "colour_clothes_accessory colour_hair_accessory colour_glasses colour_earring").Split(' '))
            {
                person[part] = 1;
            }
            // DeepClone gives each partner its own copy, so setting names on one leaves the other
            // and the template untouched.
            JObject c1 = (JObject)person.DeepClone();
            c1["firstName"] = "Tom";
            c1["lastName"] = "Reed";
            c1["genderNumber"] = 0;
            JObject c2 = (JObject)person.DeepClone();
            c2["firstName"] = "Ada";
            c2["lastName"] = "Moss";
            c2["genderNumber"] = 1;
            Directory.CreateDirectory(Path.Combine(store, "mm-2-ll"));
            // The document the import finds for username samantha and code 1234; its venue number
            // decides the place named in the import text.
            File.WriteAllText(Path.Combine(store, "mm-2-ll", "samanth-1234.json"),
                new JObject { { "_id", "samanth-1234" }, { "_rev", "1-a" }, { "user", "samantha" }, { "venue", 1 }, { "c1", c1 }, { "c2", c2 } }.ToString());
            // A deleted document for code 9999, which the import reports as expired or used; code
            // 1111 has no document at all.
            File.WriteAllText(Path.Combine(store, "mm-2-ll", "samanth-9999.json"), "{\"_id\":\"samanth-9999\",\"_rev\":\"2-b\",\"_deleted\":true}");

            // The house is emptied first (the house's pop-up's evict button), so the imported couple can move in.
            state.AddCoins(500, false);
            CharacterCouple resident = state.couples[0];
            // Maps the resident's house key to the town's building object, which the location
            // pop-up needs.
            KittyvilleBuilding house = town.kittyvilleBuilder.FindKittyvilleBuildingForBuilding(state.GetBuilding(LocationHelper.GetHouseKeyForCharacter(resident.character1)));
            town.kittyvilleController.OpenBuildingIndicator(house);
            Program.Run("call UILocationPopup.KickButtonPressed");
            Program.Wait(3f);
            Program.Run("call EvictCoupleScreen.EvictButtonClicked");
            // The long wait lets the eviction finish before the import needs the empty house.
            Program.Wait(12f);

            // No document for this code gives the check-the-code message.
            MatchmakerImportScreen screen = Import("samantha", "1111");
            Assert.Contains("Check the username and code", screen.errorMessageText.text);
            // A tombstone gives the expired-or-used message instead.
            screen = Import("samantha", "9999");
            Assert.Contains("expired or already been used", screen.errorMessageText.text);

            // The right code: the pair, who matched them and where; chosen, they move into the empty house.
            screen = Import("samantha", "1234");
            Assert.True(screen.importedParentRT.gameObject.activeInHierarchy);
            Assert.Equal("Tom Reed & Ada Moss", screen.namesText.text);
            Assert.Contains("samantha", screen.importInfoText.text);
            Assert.Contains("The Blue Plate", screen.importInfoText.text);
            Program.Run("call MatchmakerImportScreen.ChooseImportButtonClicked");
            Program.Run("call CoupleComparisonScreen.MoveInButtonPressed");
            // Clicking the house by its object name picks it as the new home.
            Program.Run("click " + house.name);
            Program.Wait(5f);
            // Single throws unless exactly one couple has that first name, so a duplicate move-in
            // fails here too.
            CharacterCouple imported = state.couples.ToList().Single(c => c.character1.firstName == "Tom");
            Assert.Equal(CharacterType.MatchmakerImport, imported.character2.characterType);
            Assert.Equal(house.building, state.GetBuilding(LocationHelper.GetHouseKeyForCharacter(imported.character1)));
            // A used code is flagged deleted, the same shape as the 9999 document.
            Assert.True((bool)Document("mm-2-ll", "samanth-1234")["_deleted"]);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void TheFullBlackBookShowsItsLockedPageAndNoLetter()
        {
            // Level 2's permit for two couples: the black book's letters; one is opened and its couple moves into a new house.
            GameState state = GameWorld.GameState;
            // Level 2 raises the permit, which makes the black book's letters available.
            state.player.progression.PlayerReachedNewLevel(state, 2);
            state.AddCoins(500, false);
            Program.Run("call KittyvilleSceneRoot.Flow KittyTowersWithBlackBook");
            Program.Wait(2f);
            Program.Run("click backgroundButton");
            Program.Wait(1f);
            Program.Run("click Application Letter");
            Program.Run("call CoupleComparisonScreen.MoveInButtonPressed");
            Program.Wait(1f);
            Program.Run("click Shop Item Button 0");
            Program.Run("click buyButton");
            // The house is built on tile 2,2 before the couple can move in.
            Program.Run("tile 2 2");
            Program.Run("click Confirm Build");
            Program.Wait(5f);
            // Two couples is the count the level-2 permit allows, so the book must now show as
            // full.
            Assert.Equal(2, state.couples.Count);

            // The permit is full: the locked page, and no letter left to press.
            Program.Run("call KittyvilleSceneRoot.Flow KittyTowersWithBlackBook");
            Program.Wait(1f);
            BlackBookScreen blackBook = UnityEngine.Object.FindObjectOfType<BlackBookScreen>();
            Assert.True(blackBook.lockedRT.gameObject.activeInHierarchy);
            // No active letter may remain once the permit is full.
            Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<UIApplicationsItem>(), letter => letter.gameObject.activeInHierarchy);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void WithoutTheSettingEveryRequestFailsAtOnceAndTheGameAnswersOffline()
        {
            // The variable is never set here and earlier tests clear it on disposal, so every
            // request fails at once.
            UIOnlineOverview page = OpenOnlinePage();
            Assert.Contains("Offline", page.onlineStatusText.text);
            Assert.Equal("Please enable the internet on your device.", page.avatarDataText.text);

            // Offline, the import shows its failure panel with the same check-the-code message as
            // a missing document.
            MatchmakerImportScreen screen = Import("samantha", "1234");
            Assert.True(screen.importFailedRT.gameObject.activeInHierarchy);
            Assert.Contains("Check the username and code", screen.errorMessageText.text);
            Assert.Empty(exceptions);
        }
    }
}
