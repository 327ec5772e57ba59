// The town's screens as the program joins them, from a game whose intro is done: a new game is started, the intro's end
// state is set by the game's own skip (ProgressionScreen.SkipInitialStartup) with its first applicants moved into the
// starter house (GameState.MoveCoupleIntoBuilding), saved by the game, and continued from the next boot's title.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class TownScreensJobTests : TownGameTests
    {
        [Fact]
        public void MessagesAreReadAndCharactersOpenedFromTheDirectoryAndTheMap()
        {
            GameState state = GameWorld.GameState;
            PrivateMessageThread kittyThread = state.privateMessageInbox.GetThreadForCharacter(state.kitty.GetCharacterID());
            int unread = state.privateMessageInbox.CountInboxUnreadMessages();
            Assert.True(kittyThread.CountUnreadMessages() > 0);

            // Once the mood filters are bought, the kittyfeed button's feed shows them: the bad posts' filter is chosen.
            state.player.progression.hasUnlockedMoodFilters = true;
            Program.Run("call UIGameClock.KittyfeedButtonPressed");
            Program.Run("click badPostsImage");
            Assert.Equal("Filter: Bad Posts", town.uiKittyvilleOverlay.socialTimeline.timeline.filterChanger.filterNameText.text);
            Assert.Equal("background_green", town.uiKittyvilleOverlay.socialTimeline.timeline.filterChanger.badPostsImage.sprite?.name);
            Program.Run("call UIGameClock.KittyfeedButtonPressed");

            // The clock's kittybox button opens the directory; the kitty's entry opens its messages, which are read.
            Program.Run("call UIGameClock.KittyboxButtonPressed");
            Program.Run("click Kitty Directory Item");
            Assert.Equal(0, kittyThread.CountUnreadMessages());
            Assert.True(state.privateMessageInbox.CountInboxUnreadMessages() < unread);

            // Back to the directory: one entry a resident; an entry's messages lead to the character's profile.
            Program.Run("call UISidebarDirectory.BackButtonPressed");
            // Its sort buttons: by couple (the couple one entry), then by name again.
            Program.Run("click couplesSortButton");
            Assert.Single(UnityEngine.Object.FindObjectsOfType<UIDirectoryCoupleItem>());
            Program.Run("click nameSortButton");
            UIDirectoryItem[] entries = UnityEngine.Object.FindObjectsOfType<UIDirectoryItem>();
            Assert.Equal(new[] { couple.character1.GetCharacterID(), couple.character2.GetCharacterID() }.OrderBy(id => id), entries.Select(e => e.CharacterID).OrderBy(id => id));
            // Each entry shows its resident's mood by its face's picture, as does its profile picture.
            Assert.All(entries.SelectMany(e => new[] { e.moodIconImage, e.profilePic.emoticonImage }), image => Assert.Contains(image.sprite?.name, new[] { "happy_2", "happy_1", "neutral", "angry_1", "angry_2" }));
            // (This one's type not yet known to the player.)
            state.GetCharacterByID(entries[0].CharacterID).Personality.outerTypeRevealed = false;
            entries[0].PrivateMessageButtonPressed();
            Program.Run("call UIPrivateMessages.ShowCharacterOverviewScreen");
            Assert.Equal(KittyvilleSceneFlow.CharacterOverview, town.CurrentScreenFlow);
            Assert.Equal(entries[0].CharacterID, state.client.GetCharacterID());
            Assert.Equal(state.client.genderNumber == 0 ? "male" : "female", town.characterOverviewScreen.characterBio.genderImage.sprite?.name);
            // Its likes page: a tap on the eye colour swatch names, in the bio's pop-up, the eye colour the character likes
            // (a colour's name, not its table key).
            Program.Run("click Tab 2 0");
            Program.Run("click eyePreferenceImage 0");
            Assert.Matches("^[a-z]+ eyes$", UnityEngine.Object.FindObjectsOfType<UIBio>().Single(bio => bio.popUpGroup.alpha > 0f).popUpText.text);
            // Its type reveal's button buys the reveal of the character's type (whose name doesn't show before).
            state.AddCoins(100, false);
            Assert.False(UnityEngine.Object.FindObjectOfType<CharacterOverviewScreen>().characterBio.bioTypeReveal.stereotypeText.gameObject.activeInHierarchy);
            uint coins = state.player.coins;
            Program.Run("click revealButton 0");
            Assert.True(state.client.Personality.outerTypeRevealed);
            Assert.Equal(coins - PriceHelper.GetPrice("#cost_reveal_stereotype"), state.player.coins);
            // The partner's row on its contacts page puts the partner's bio beside the client's by its compare button.
            Program.Run("click Contacts Tab");
            Program.Run("click Partner Tab");
            Program.Run("click Compare Button");
            CharacterOverviewScreen profile = UnityEngine.Object.FindObjectOfType<CharacterOverviewScreen>();
            Assert.True(profile.characterCompareRT.gameObject.activeInHierarchy);
            Character partner = state.client == couple.character1 ? couple.character2 : couple.character1;
            Assert.StartsWith(partner.GetDisplayName(), profile.characterPartnerBio.characterNameText.text);
            Program.Run("call CharacterOverviewScreen.BackButtonPressed");

            // An entry's invite button opens the profile at its case file.
            Program.Run("call UIGameClock.KittyboxButtonPressed");
            UnityEngine.Object.FindObjectsOfType<UIDirectoryItem>()[0].InviteButtonPressed();
            Assert.Equal(KittyvilleSceneFlow.CharacterOverviewWithCaseFile, town.CurrentScreenFlow);
            Program.Run("call UICaseFile.ShowAdvicePage");
            Program.Run("call UICaseFile.ShowProblemsPage");
            Program.Run("call CharacterOverviewScreen.BackButtonPressed");
            Assert.Equal(KittyvilleSceneFlow.Kittyville, town.CurrentScreenFlow);

            // The kittyfeed button opens the social timeline tab.
            Program.Run("call UIGameClock.KittyfeedButtonPressed");
            Assert.Equal(UISocialTimelineOverlay.PopoutTab.Kittybook, town.uiKittyvilleOverlay.socialTimeline.showingTab);
            Program.Run("call UIGameClock.KittyfeedButtonPressed");

            // A salon's appointment button (its pop-up's) opens the appointment screen, whose back button leaves it.
            UnityEngine.Object.FindObjectOfType<KittyvilleMapOverlay>().uiLocationPopup.MakeAppointmentButtonPressed();
            Assert.Equal(KittyvilleSceneFlow.ScheduleEvent, town.CurrentScreenFlow);
            Program.Run("click scheduleBackButtonGO");
            Program.Wait(1f);
            Assert.Equal(KittyvilleSceneFlow.Kittyville, town.CurrentScreenFlow);

            // A tap on the couple's house opens its pop-up with the residents; an entry opens that character's profile.
            Program.Run("click #house001(Clone)");
            UILocationPopupCharacter[] residents = UnityEngine.Object.FindObjectsOfType<UILocationPopupCharacter>();
            Assert.Equal(2, residents.Length);
            residents[1].Pressed();
            Assert.Equal(KittyvilleSceneFlow.CharacterOverview, town.CurrentScreenFlow);
            Assert.Same(residents[1].character, state.client);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void AClockHeldByAnInactionMessageIsFreedFromItsEventButtonAfterFastForward()
        {
            // A worried message left unanswered: its inaction message holds the clock, with the event button shown.
            new CharacterRelationshipUpdater().SendRelationshipInactionPM(couple.character1, couple.character2, false, GameWorld.GameTime.CurrentDateTime);
            Program.Run("call UIGameClock.FastforwardButtonPressed");
            Program.Wait(2f);
            Assert.True(town.gameSimulationController.IsPaused);

            // Fast forward closed the panel; the event button opens its directory, the resident's Results ends the hold.
            Program.Run("click eventButton");
            Assert.True(town.uiKittyvilleOverlay.socialTimeline.gameObject.activeInHierarchy);
            UnityEngine.Object.FindObjectsOfType<UIDirectoryItem>().First(e => e.CharacterID == couple.character1.GetCharacterID()).privateMessageButton.onClick.Invoke();
            // Its messages show the Results button in place of the invite one.
            Assert.False(UnityEngine.Object.FindObjectOfType<UIPrivateMessages>().inviteToOfficeButton.gameObject.activeSelf);
            Program.Run("click resultsButton");
            Assert.False(GameWorld.GameState.privateMessageInbox.DoesInboxContainBlockingMessage());
            Assert.Empty(exceptions);
        }

        [Fact]
        public void AResidentsAcquaintanceIsListedOnTheProfilesContactsPage()
        {
            CharacterCouple neighbours = MoveNeighboursIn();
            new CharacterRelationshipUpdater().MakeAcquaintances(GameWorld.GameState, couple.character1, neighbours.character1, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);

            UIFriendsList.FriendUIInfo row = Assert.Single(ContactsTab("Acquaintances Tab"));
            Assert.Same(neighbours.character1, row.uiItem.friendCharacter);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void AResidentsFriendIsListedWithTheirWeeklyPlanOnTheProfilesFriendsTab()
        {
            CharacterCouple neighbours = MoveNeighboursIn();
            Character client = couple.character1;
            new CharacterRelationshipUpdater().MakeFriends(GameWorld.GameState, client, neighbours.character1, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
            client.State.plannedActivities.Add(new PlannedActivity { activityKey = "#activityName02", associatedKey = client.Personality.hobbies[0], activityType = ScheduleActivityType.Interest,
                clientCharacterID = client.GetCharacterID(), otherCharacterID = neighbours.character1.GetCharacterID(), dayOfWeek = DayOfWeek.Thursday, hour = 17 });

            UIFriendsList.FriendUIInfo row = Assert.Single(ContactsTab("Friends Tab"));
            Assert.Same(neighbours.character1, row.uiItem.friendCharacter);
            Assert.Single(row.uiItem.additionalInfoRT.GetComponentsInChildren<UIFriendsListPlannedActivityItem>());
            Assert.Single(row.uiItem.additionalInfoRT.GetComponentsInChildren<UIFriendsListActivityTotals>());
            Assert.Empty(exceptions);
        }

        [Fact]
        public void AnEventCommentsCoinsAreCollectedFromTheFeedByItsCoinButton()
        {
            // The couple's level up, which the client's friend comments on in the feed: the comment carries 10 coins.
            CharacterCouple neighbours = MoveNeighboursIn();
            DateTime now = GameWorld.GameTime.CurrentDateTime;
            new CharacterRelationshipUpdater().MakeFriends(GameWorld.GameState, couple.character1, neighbours.character1, now, ActivityHelper.characterScoring);
            new CharacterRelationshipUpdater().HandlePartnerLevelUpAttempt(couple.character1, couple.character2, true, now);
            Program.Wait(20f);
            uint coins = GameWorld.GameState.player.coins;

            Program.Run("click kittybookTabButton");
            Program.Run("click coinButton");
            Assert.Equal(coins + 10, GameWorld.GameState.player.coins);
            Assert.Empty(exceptions);
        }

        private CharacterCouple MoveNeighboursIn()
        {
            GameState state = GameWorld.GameState;
            CharacterCouple neighbours = new CreateCharacters().MakeNewApplicantCouple(state);
            state.MoveCoupleIntoBuilding(neighbours, state.AddBuildingToKittyville(5, 5, new Vector2(1f, 1f), BuildingType.House, "#house001", true));
            return neighbours;
        }

        // The first resident's profile opened from the directory, at its contacts page's tab: the rows listed.
        private List<UIFriendsList.FriendUIInfo> ContactsTab(string tab)
        {
            Program.Run("call UIGameClock.KittyboxButtonPressed");
            UnityEngine.Object.FindObjectsOfType<UIDirectoryItem>().First(e => e.CharacterID == couple.character1.GetCharacterID()).PrivateMessageButtonPressed();
            Program.Run("call UIPrivateMessages.ShowCharacterOverviewScreen");
            Program.Run("click Contacts Tab");
            Program.Run("click " + tab);
            return town.characterOverviewScreen.contactsPage.friendsList.friendUIInfoList.ToList();
        }
    }
}
