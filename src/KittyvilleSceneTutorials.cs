/*
 * Turns named actions raised by Top.Instance.Kitty's onMessageAction into tutorial side effects.
 * These are: unlocking progression flags, refreshing parts of the Kittyville overlay, choosing the
 * tutorial's client and other character, and pointing the tutorial controller at the next button
 * to press. Populate, called from KittyvilleSceneRoot.SceneLoaded, caches the scene root and
 * subscribes; OnDestroy unsubscribes. Several actions read GameState.couples[0], so they expect at
 * least one couple to exist. When Top.Instance.isDebug is set, Shift with A, S or Z highlights the
 * feed, box or fast-forward button on the main map.
 */
using UnityEngine;
using UnityEngine.UI;

public class KittyvilleSceneTutorials : MonoBehaviour
{
    /// <summary>
    /// Cached by Populate. The action handlers and the debug branch of Update read it, so Populate
    /// must run before them.
    /// </summary>
    private KittyvilleSceneRoot sceneRoot;
    
    public TutorialController tutorialController;
    public Button kittyFeedButton;
    public Button kittyBoxButton;
    public Button fastForwardButton;
    public Button kittyPMButton;
    public Button shopButton;
    public Button buildingShopButton;
    public Button privateMessageInviteButton;
    public Button overviewInviteButton;
    
    public void Populate()
    {
        sceneRoot = GetComponent<KittyvilleSceneRoot>();

        // Subscribed here rather than on Awake, so actions are only handled once the scene root
        // has set up the tutorials.
        Top.Instance.Kitty.onMessageAction += OnKittyTutorialAction;
    }

    private void OnDestroy()
    {
        Top.Instance.Kitty.onMessageAction -= OnKittyTutorialAction;
    }

    /// <summary>
    /// Actions are matched by name with ToolBox.StringCompare. A name that matches no branch does
    /// nothing.
    /// </summary>
    private void OnKittyTutorialAction(string actionName)
    {
        if (ToolBox.StringCompare(actionName, "unlockKittyFeed"))
        {
            GameWorld.GameState.player.progression.kittyFeedUnlocked = true;
            sceneRoot.uiKittyvilleOverlay.socialTimeline.Populate();
            sceneRoot.uiKittyvilleOverlay.liveFeed.Show();
            tutorialController.SetupButton(kittyFeedButton);
        }
        else if (ToolBox.StringCompare(actionName, "unlockKittyBox"))
        {
            GameWorld.GameState.player.progression.kittyBoxUnlocked = true;
            sceneRoot.uiKittyvilleOverlay.socialTimeline.Populate();
            tutorialController.SetupButton(kittyBoxButton);
            
            // Unlocking the box also delivers Kitty's first private message into Kitty's thread,
            // stamped with the current game time.
            KittyPrivateMessage firstMessage = new KittyPrivateMessage("#kittyFirstPM");
            firstMessage.messageSendDateTime = GameWorld.GameTime.CurrentDateTime;

            PrivateMessageThread threadWithKitty = GameWorld.GameState.privateMessageInbox.GetThreadForCharacter(GameWorld.GameState.kitty.GetCharacterID());
            GameWorld.GameState.privateMessageInbox.AddMessageToThread(threadWithKitty, firstMessage);
        }
        else if (ToolBox.StringCompare(actionName, "unlockFastForward"))
        {
            // Fast forward is a view flag. The clock is repopulated so its button reflects the
            // flag, and the button is made interactable directly.
            GameWorld.GameView.fastForwardUnlocked = true;
            sceneRoot.uiKittyvilleOverlay.gameClock.Populate();
            fastForwardButton.interactable = true;
            tutorialController.SetupButton(fastForwardButton);
        }
        else if (ToolBox.StringCompare(actionName, "clickKittyPM"))
        {
            tutorialController.SetupButton(kittyPMButton);
        }
        else if (ToolBox.StringCompare(actionName, "clickShop"))
        {
            // Unlocking the shop also allows building by clicking the map.
            GameWorld.GameState.player.progression.shopUnlocked = true;
            sceneRoot.uiKittyvilleOverlay.gameClock.Populate();
            GameWorld.GameView.canClickMapToBuild = true;
            tutorialController.SetupButton(shopButton);
        }
        else if (ToolBox.StringCompare(actionName, "clickBuildingShop"))
        {
            tutorialController.SetupButton(buildingShopButton);
        }
        else if (ToolBox.StringCompare(actionName, "clickKittyBox"))
        {
            // A first problem may come before the Kitty box tutorial, so the box it points at is unlocked here too.
            GameWorld.GameState.player.progression.kittyBoxUnlocked = true;
            sceneRoot.uiKittyvilleOverlay.socialTimeline.Populate();
            tutorialController.SetupButton(kittyBoxButton);
        }
        else if (ToolBox.StringCompare(actionName, "clickKittyBoxFirstPM"))
        {   
            // Picks whichever partner of the first couple has unread messages, checking character1
            // first. For example, if character1's thread has 0 unread, character2 becomes the
            // client and character1 the other character.
            CharacterCouple firstCouple = GameWorld.GameState.couples[0];
            Character newestMessageCharacter = null;

            PrivateMessageThread threadWithCharacter1 = GameWorld.GameState.privateMessageInbox.GetThreadForCharacter(firstCouple.character1.GetCharacterID());
            if (threadWithCharacter1.CountUnreadMessages() > 0)
            {
                newestMessageCharacter = firstCouple.character1;
            }
            else
            {
                newestMessageCharacter = firstCouple.character2;
            }

            GameWorld.GameState.client = newestMessageCharacter;
            GameWorld.GameState.otherCharacter = newestMessageCharacter == firstCouple.character1 ? firstCouple.character2 : firstCouple.character1;

            tutorialController.SetupButton(kittyBoxButton);
        }
        else if (ToolBox.StringCompare(actionName, "clickFirstPM"))
        {
            // Relies on the client set by an earlier action such as clickKittyBoxFirstPM or
            // setFirstCouple.
            Character clientCharacter = GameWorld.GameState.client;

            UIDirectory directory = sceneRoot.uiKittyvilleOverlay.socialTimeline.directory.directory;
            UIDirectoryItem directoryItem = directory.GetItemForCharacterID(clientCharacter.GetCharacterID());

            // The directory item is looked up now but highlighted after 0.05 game seconds via
            // CoroutineUtils. inviteUnlocked is set right away, before that delay.
            CoroutineUtils.AfterGameSecondsCoroutine(0.05f, () =>
                {
                    tutorialController.SetupButton(directoryItem.privateMessageButton);
                }
            );

            GameWorld.GameState.player.progression.inviteUnlocked = true;
        }
        else if (ToolBox.StringCompare(actionName, "clickPMInvite"))
        {
            // The invite button is highlighted unless the client already has an OfficeAppointment
            // or Hypnotherapy planned. With no client, it is always highlighted.
            bool showTutorial = false;
            if (GameWorld.GameState.client != null)
            {
                for (int i = 0; i < GameWorld.GameState.plannedEvents.size; ++i)
                {
                    PlannedEvent eventInMind = GameWorld.GameState.plannedEvents[i];
                    if (eventInMind.clientCharacterID == GameWorld.GameState.client.GetCharacterID())
                    {
                        if (eventInMind.eventType == PlannedEventType.OfficeAppointment ||
                            eventInMind.eventType == PlannedEventType.Hypnotherapy)
                        {
                            showTutorial = true;
                        }
                    }
                }
            }
            if (showTutorial == false)
            {
                tutorialController.SetupButton(privateMessageInviteButton);
            }
        }
        else if (ToolBox.StringCompare(actionName, "showMapIndicators"))
        {
            sceneRoot.kittyvilleController.RefreshMapIndicators();
        }
        else if (ToolBox.StringCompare(actionName, "clickProblemPM"))
        {
            CharacterCouple firstCouple = GameWorld.GameState.couples[0];
            Character characterWithProblem = null;
            // character1 is chosen when it has any problem; otherwise character2 is chosen, even
            // if it has none.
            if (firstCouple.character1.Relationships.problems.problemList.Count > 0)
            {
                characterWithProblem = firstCouple.character1;
            }
            else
            {
                characterWithProblem = firstCouple.character2;
            }

            UIDirectory directory = sceneRoot.uiKittyvilleOverlay.socialTimeline.directory.directory;
            UIDirectoryItem directoryItem = directory.GetItemForCharacterID(characterWithProblem.GetCharacterID());

            CoroutineUtils.AfterGameSecondsCoroutine(0.05f, () =>
                {
                    tutorialController.SetupButton(directoryItem.privateMessageButton);
                }
            );
        }
        else if (ToolBox.StringCompare(actionName, "clickOverviewInvite"))
        {
            tutorialController.SetupButton(overviewInviteButton);
        }
        else if (ToolBox.StringCompare(actionName, "setFirstCouple"))
        {
            CharacterCouple couple = null;
            if (GameWorld.GameState.stats.GetIntStatValue(StatStrings.totalHappyEverAfters) == 0)
            {
                // This only happens if the player abandons the tutorial and starts a new game.
                couple = GameWorld.GameState.couples[0];
            }
            else
            {
                // This is the normal case where a player is alreadly in the old couples state.
                couple = GameWorld.GameState.oldCouples[0];
            }

            // The chosen couple's character1 becomes the client and character2 the other
            // character.
            if (couple != null)
            {
                GameWorld.GameState.client = couple.character1;
                GameWorld.GameState.otherCharacter = couple.character2;
            }
        }
    }

    void Update()
    {
        // Debug-only shortcuts, active on the main map while left Shift is held.
        if (Top.Instance.isDebug && Input.GetKey(KeyCode.LeftShift) && sceneRoot.CurrentScreenFlow == KittyvilleSceneFlow.Kittyville)
        {
            if (Input.GetKeyDown(KeyCode.A))
            {
                tutorialController.SetupButton(kittyFeedButton);
            }
            else if (Input.GetKeyDown(KeyCode.S))
            {
                tutorialController.SetupButton(kittyBoxButton);
            }
            else if (Input.GetKeyDown(KeyCode.Z))
            {
                tutorialController.SetupButton(fastForwardButton);
            }
        }
    }
}
