/*
 * Shows one character's private message thread as a pooled list and drives the invite and results
 * buttons under it. Populate stores the character ID, rebuilds the list through UpdateMessages,
 * then picks the kitty or profile picture. The button handlers all read that stored ID, so
 * Populate has to run first. Reading messages and finishing inaction messages change shared state
 * in GameWorld.GameState.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using System.Linq;

public class UIPrivateMessages : MonoBehaviour {
    public RelationshipUpdateScreen relationshipUpdateScreen;
    public ScrollRect scrollRect;
    public UIProfilePicture profilePic;
    public Image kittyPic;
    public TextMeshProUGUI characterText;
    public UIPrivateMessageItem itemPrefab;
    public Button inviteToOfficeButton;
    public TextMeshProUGUI inviteToOfficeButtonText;
    public Button resultsButton;
    public Sprite buttonRegularSprite;
    public Sprite buttonDisabledSprite;
    public TextMeshProUGUI emptyInboxText;
    /// <summary>
    /// An item counts as free when its GameObject is inactive; the pool only ever grows.
    /// </summary>
    private BetterList<UIPrivateMessageItem> itemPool = new BetterList<UIPrivateMessageItem>();

    /// <summary>
    /// Close sets this back to zero, so the next Populate counts as a new character and resets the
    /// scroll, even for the same ID.
    /// </summary>
    private int characterID = 0;

    public void Populate (int characterID)
    {
        // The template stays inactive; clones of an inactive object also start inactive until
        // AddItem activates them.
        SceneToolbox.SetActive(itemPrefab.gameObject, false);

        // Compared before the field is overwritten, so refreshing the same thread keeps the scroll
        // position.
        bool newCharacter = (this.characterID != characterID);

        this.characterID = characterID;

        Character character = GameWorld.GameState.GetCharacterByID(characterID);
        
        characterText.text = string.Format ("{0}", character.GetDisplayName());

        // Runs before the picture branch, because it sets the invite button's visibility, which
        // the non-kitty branch reads back through activeSelf.
        UpdateMessages();

        if (newCharacter)
        {
            //Scroll to the top
            scrollRect.normalizedPosition = new Vector2(0f, 0f);
        }

        if (character == GameWorld.GameState.kitty)
        {
            SceneToolbox.SetActive(kittyPic.gameObject, true);
            SceneToolbox.SetActive(profilePic.gameObject, false);
            SceneToolbox.SetActive(inviteToOfficeButton.gameObject, false);
        }
        else
        {
            SceneToolbox.SetActive(kittyPic.gameObject, false);
            SceneToolbox.SetActive(profilePic.gameObject, true);
            profilePic.Populate(characterID);

            // Visible only when invites are unlocked and UpdateMessages left the button active,
            // that is, when no inaction response is waiting.
            SceneToolbox.SetActive(inviteToOfficeButton.gameObject, GameWorld.GameState.player.progression.inviteUnlocked && inviteToOfficeButton.gameObject.activeSelf);
        }
    }

    public void Close ()
    {
        characterID = 0;
    }

    public void ShowCharacterOverviewScreen()
    {
        Character character = GameWorld.GameState.GetCharacterByID(characterID);
        // For characters outside town this does nothing.
        if (GameWorld.GameState.DoesCharacterLiveInTown (characterID))
        {
            GameWorld.GameState.client = character; //Set the Kitty type so the correct information is shown

            KittyvilleSceneRoot sceneRoot = GetComponentInParent<KittyvilleSceneRoot>();
            sceneRoot.Flow(KittyvilleSceneFlow.CharacterOverview);
        }
    }

    public void BringClientIntoOffice()
    {
        Character character = GameWorld.GameState.GetCharacterByID(characterID);
        if (character != null)
        {
            ScheduleEventScreen.ScheduleOfficeAppointment(character);

            (Top.Instance.sceneRoot as KittyvilleSceneRoot).Flow(KittyvilleSceneFlow.ScheduleEvent);
        }
    }

    public void UpdateMessages()
    {
        // Deactivating every pooled item first means each message below takes a free item and
        // nothing from an earlier thread lingers.
        ResetPool();

        // Set when any message is read here for the first time, so the simulation refresh runs
        // once after the loop rather than once per message.
        bool markSimulationAsDirty = false;

        //Inaction message stuff
        bool inactionResponseAvailable = false;

        //If we have messages in inbox, hide the Empty Message
        PrivateMessageThread messageThread = GameWorld.GameState.privateMessageInbox.GetThreadForCharacter(characterID);
        if (messageThread.messages.size > 0)
        {
            messageThread.RemoveInvalidMessages(GameWorld.GameState); //Reset this message thread of any stale messages

            SceneToolbox.SetActive(emptyInboxText.gameObject, false);

            for (var i = 0; i < messageThread.messages.size; i++)
            {
                AddItem(messageThread.messages[i]);

                // Only newly read messages get the tutorial check, so reopening a thread does not
                // repeat it.
                if (!messageThread.messages[i].messageRead)
                {
                    messageThread.messages[i].messageRead = true;

                    markSimulationAsDirty = true;

                    CheckForMessageTutorial(messageThread.messages[i]);
                }

                //Inaction message stuff
                if (!inactionResponseAvailable)
                {
                    // After the first inaction message still NotStarted is found, later ones are
                    // not checked; one is enough to show the results button.
                    if (messageThread.messages[i] is RelationshipInactionMessage)
                    {
                        RelationshipInactionMessage inaction = messageThread.messages[i] as RelationshipInactionMessage;
                        if (inaction.actionState == ActionMessageState.NotStarted)
                        {
                            inactionResponseAvailable = true;
                        }
                    }
                }
            }
        }
        else
        {
            SceneToolbox.SetActive(emptyInboxText.gameObject, true);
        }
        
        //Inaction Messages - hide invite button and show results button
        bool isExistingInvite = false;
        if (!inactionResponseAvailable)
        {
            // Searched only when the results button will not show. A planned office appointment or
            // hypnotherapy session for this character counts as an existing invite.
            for (var i = 0; i < GameWorld.GameState.plannedEvents.size; i++)
            {
                if (GameWorld.GameState.plannedEvents[i].clientCharacterID == characterID &&
                    (GameWorld.GameState.plannedEvents[i].eventType == PlannedEventType.OfficeAppointment || 
                    GameWorld.GameState.plannedEvents[i].eventType == PlannedEventType.Hypnotherapy))
                {
                    //The character already has an invite scheduled
                    isExistingInvite = true;
                    break;
                }
            }
        }

        SceneToolbox.SetActive(inviteToOfficeButton.gameObject, !inactionResponseAvailable);
        SceneToolbox.SetActive(resultsButton.gameObject, inactionResponseAvailable);

        // States are chosen in priority order: pending inaction response, existing invite, any
        // blocking message anywhere in the inbox, then enabled. A character already invited while
        // another thread blocks shows Invited, not Disabled.
        if (inactionResponseAvailable)
        {
            //Move the Results button to be at the end of the list in the button bar
            resultsButton.GetComponent<RectTransform>().SetAsLastSibling();
        }
        else if (isExistingInvite)
        {
            //We can't set regular buttons to be disabled - they go purple when you click on them. That's why we need custom disable sprite
            inviteToOfficeButton.interactable = false;
            inviteToOfficeButton.image.sprite = buttonDisabledSprite;
            inviteToOfficeButtonText.text = GameText.Hardcoded("Invited");
        }
        else if (GameWorld.GameState.privateMessageInbox.DoesInboxContainBlockingMessage())
        {
            inviteToOfficeButton.interactable = false;
            inviteToOfficeButton.image.sprite = buttonDisabledSprite;
            inviteToOfficeButtonText.text = GameText.Hardcoded("Disabled");
        }
        else
        {
            // Restores the regular sprite and text, which an earlier refresh may have replaced.
            inviteToOfficeButton.interactable = true;
            inviteToOfficeButton.image.sprite = buttonRegularSprite;
            inviteToOfficeButtonText.text = GameText.Hardcoded("Invite");
        }

        if (markSimulationAsDirty)
        {
            UpdateGameSimulation();
        }
    }

    public bool CanShowPrivateMessages ()
    {
        //Can show messages from within the town
        if (!GameWorld.GameState.DoesCharacterLiveInTown(characterID))
        {
            return false;
        }

        return true;
    }

    public void ResultsButtonPressed()
    {
        //This button shows when there is an inaction event message
        PrivateMessageThread messageThread = GameWorld.GameState.privateMessageInbox.GetThreadForCharacter(characterID);
        // Walks from the last message to the first and handles every NotStarted inaction message,
        // not only one. Marking each Finished means the next UpdateMessages no longer finds a
        // pending response and shows the invite button again.
        for (var i = messageThread.messages.size - 1; i >= 0; i--)
        {
            if (messageThread.messages[i] is RelationshipInactionMessage)
            {
                RelationshipInactionMessage inaction = messageThread.messages[i] as RelationshipInactionMessage;
                if (inaction.actionState == ActionMessageState.NotStarted)
                {
                    //Mark the inaction as finished
                    inaction.actionState = ActionMessageState.Finished;

                    Character client = GameWorld.GameState.GetCharacterByID(characterID);
                    Character loverCharacter = GameWorld.GameState.GetCharacterByID(inaction.subjectCharacterID);

                    // A level-up result plays in place on the relationship update screen; any
                    // other result loads the Character Results scene.
                    if (inaction.isLevelUpMessage)
                    {
                        relationshipUpdateScreen.Populate(RelationshipUpdateScreen.DisplayStatus.LevelUpInaction, client, loverCharacter);
                        relationshipUpdateScreen.StartAnimation();

                        //Hide whole news console to make room for the updatescreen to take place
                        UIKittyvilleOverlay overlay = GetComponentInParent<UIKittyvilleOverlay>();
                        if (overlay != null)
                        {
                            overlay.SetActiveAndInteractable(false, true);
                            overlay.Hide();
                        }
                    }
                    else
                    {
                        //Set the client & otherCharacter, so they are read in the Character Results scene
                        GameWorld.GameState.client = client;
                        GameWorld.GameState.otherCharacter = loverCharacter;

                        //This is some Hack for Unity not clearing the scroll rect post data, when we are entering entirely new scene as opposed to reusing an old one
                        Top.Instance.innerFlow = 2;
                        Top.Instance.ChangeScene("Character Results", true);
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// The flag is always set, but an immediate update is forced only when the current scene root
    /// is a KittyvilleSceneRoot.
    /// </summary>
    private void UpdateGameSimulation()
    {
        //Mark simulation state as changed to force update to private messages sprites etc.
        GameWorld.GameState.gameSimulation.markSimulationStateAsChanged = true;

        KittyvilleSceneRoot sceneRoot = Top.Instance.sceneRoot as KittyvilleSceneRoot;
        if (sceneRoot != null)
        {
            sceneRoot.gameSimulationController.ForceUpdateSimulation();
        }
    }

    private void AddItem(PrivateMessage message)
    {
        UIPrivateMessageItem item = GetItemFromPool();
        SceneToolbox.SetActive(item.gameObject, true);
        SceneToolbox.SetParent(item.gameObject, scrollRect.content.gameObject, false);

        item.Populate(message);
    }

    /// <summary>
    /// Returns the first inactive pooled item or clones the template and adds it. Since AddItem
    /// activates each item at once, calls never hand out the same item twice: with three pooled
    /// items and five messages, three are reused and two created.
    /// </summary>
    private UIPrivateMessageItem GetItemFromPool()
    {
        UIPrivateMessageItem item = null;
        for (var i = 0; i < itemPool.size; i++)
        {
            if (!itemPool[i].gameObject.activeSelf)
            {
                item = itemPool[i];
                break;
            }
        }

        if (item == null)
        {
            GameObject go = Instantiate<GameObject> (itemPrefab.gameObject);
            item = go.GetComponent<UIPrivateMessageItem>();
            itemPool.Add(item);
        }

        return item;
    }

    private void ResetPool()
    {
        for (var i = 0; i < itemPool.size; i++)
        {
            SceneToolbox.SetActive(itemPool[i].gameObject, false);
        }
    }

    private void CheckForMessageTutorial(PrivateMessage message)
    {
        //After getting a relationship downgrade event, show a tutorial cue
        if (message is RelationshipThresholdMessage)
        {
            var relMessage = (RelationshipThresholdMessage)message;
            // Only a threshold message scoring below the mid love threshold triggers the cue, and
            // only while that tutorial is unseen. The sender becomes the client and the subject
            // the other character before the message shows.
            if (relMessage.relationshipScore < Thresholds.MidLoveScore() && !GameWorld.GameState.player.tutorial.HasSeenMessage("#tutRelDowngrade1"))
            {
                GameWorld.GameState.client = GameWorld.GameState.GetCharacterByID(relMessage.senderCharacterID);
                GameWorld.GameState.otherCharacter = GameWorld.GameState.GetCharacterByID(relMessage.subjectCharacterID);
                Top.Instance.ShowTutorialMessage("#tutRelDowngrade1");
            }
        }
    }
}
