/*
 * Runs the hotel lobby scene. UpdateClientsInLobby builds the client list from the current hour's
 * planned events and from player events, and Populate lays that list into three character slots.
 * Choosing a slot goes through the currentClientIndex setter into ChosenClientChanged, which
 * either speaks a client line and offers the hotseat button or starts the salesman dialogue. That
 * dialogue is a small state machine: SalesmanDialogue reads rows of the "salesman" table and
 * raises flags, and TapToContinueButtonPressed consumes them to show the love juice UI, the
 * purchase menu or the walk-out. Populate must run first, because its Init call creates the slot
 * characters that every other method indexes.
 */
using UnityEngine;
using TMPro;
using System;
using System.Text;
using System.Collections;
using DarkTonic.MasterAudio;
using UnityEngine.UI;

/// <summary>
/// A MonoBehaviour whose entry point is Populate. Leaving the lobby is passed to the owner through
/// onCharacterSelected and onBackToMap rather than handled here.
/// </summary>
public class LobbyController : MonoBehaviour
{
    public TextMeshProUGUI floorNumberText;

    /// <summary>
    /// The setter calls ChosenClientChanged only when the value actually changes, so choosing the
    /// already chosen slot again does nothing. The value -1 means no client is chosen.
    /// </summary>
    private int currentClientIndex
    {
        get
        {
            return _currentClientIndex;
        }
        set
        {
            if (value != _currentClientIndex)
            {
                _currentClientIndex = value;
                ChosenClientChanged();
            }
        }
    }
    /// <summary>
    /// Starts at -2, which differs from the -1 used for "no client". The first ClientChosen(-1)
    /// therefore still counts as a change. ShowLobby writes -2 back into this field for the same
    /// reason.
    /// </summary>
    private int _currentClientIndex = -2;

    /// <summary>
    /// Init fills the three parallel arrays below by slot index from these objects, so slot i, its
    /// character, its button and its speech bubble anchor all share index i.
    /// </summary>
    public GameObject[] clientGameObjects = new GameObject[3];
    private ConversationCharacter[] clientConversationCharacters = new ConversationCharacter[3];
    private Button[] clientButtons = new Button[3];
    private Transform[] clientSpeechBubblePositions = new Transform[3];

    /// <summary>
    /// CanTapTimeout activates this button after each salesman line, and TapToContinueButtonPressed
    /// hides it again as its first step.
    /// </summary>
    public Button tapToContinueButton;
    public Button deselectClientButton;
    public GameObject loveJuiceUI;
    public TextMeshProUGUI loveJuiceAmountUI;

    private Character currentCharacter;

    /// <summary>
    /// Holds slot 0's local position as Init first found it. UpdateClientsInLobby moves slot 0 to
    /// salesmanPosition whenever the salesman is present, and Populate puts it back here before
    /// rebuilding the list.
    /// </summary>
    private Vector3 oldClientPos;

    #region Salesman Vars
    /// <summary>
    /// The local position slot 0 is moved to while the salesman is in the lobby.
    /// </summary>
    public Vector3 salesmanPosition;
    public UISpeechBubble speechBubble;
    public UIChoiceBubble lovePotionOptions;
    /// <summary>
    /// Key of the next row to read from the "salesman" table. An empty value ends the conversation,
    /// and SalesmanDialogue then does nothing.
    /// </summary>
    private string dialogueLine = string.Empty;
    public ConversationTools conversationTools;
    /// <summary>
    /// The planned salesman event that led to the first meeting. The "backToMap" ending removes it
    /// from plannedEvents.
    /// </summary>
    private PlannedEvent salesEvent;
    /// <summary>
    /// The salesman player event currently running. The "refreshLobby" ending removes it from
    /// playerEventList after the fade.
    /// </summary>
    private PlayerEvent salesmanVisit;
    /// <summary>
    /// Raised by the "refreshLobby" table action. TapToContinueButtonPressed reaches its final
    /// branch only when this is the one flag still set, and that branch clears it.
    /// </summary>
    private bool endSalesmanDialogue;
    private bool endInitalSalesmanSetup;
    /// <summary>
    /// A placeholder price. Init replaces it from the price table on every Populate.
    /// </summary>
    private int loveJuiceCost = 100;
    private bool showSalesmanMenu;
    private bool waitForSalesmanAnimation;
    /// <summary>
    /// Raised by "uiShow" and consumed first among the flags by TapToContinueButtonPressed, which
    /// fades in the love juice counter.
    /// </summary>
    private bool showLoveJuiceUI;
    public UIChoiceButton buyOne;
    public UIChoiceButton buyTwo;
    public UIChoiceButton buyThree;
    public UIChoiceButton buyFour;
    /// <summary>
    /// Number of love juice units AnimateLoveJuiceUI adds, one per pulse. PurchaseLovePotion sets
    /// it to the option bought, and the "addLoveJuice" action sets it to 1 without going through
    /// the purchase call.
    /// </summary>
    private int amountToBuy;
    public TextMeshProUGUI buyOneCostText;
    public TextMeshProUGUI buyTwoCostText;
    public TextMeshProUGUI buyThreeCostText;
    public TextMeshProUGUI buyFourCostText;
    #endregion

    public GameObject toHotseatButton;

    public GameObject backButton;
    public GameObject playerInfoButton;
    public Button blackBookButton;
    public Button friendsLeaderboardButton;
    public Button newVillageButton;

    /// <summary>
    /// Invoked by TakeClientToOffice with the chosen character, which is null if no client was
    /// chosen.
    /// </summary>
    public Action<Character> onCharacterSelected;
    public Action onBackToMap;

    /// <summary>
    /// Characters present this hour, in slot order: clients[i] is drawn in clientGameObjects[i].
    /// Populate shows at most the first three.
    /// </summary>
    public BetterList<Character> clients = new BetterList<Character> ();
    public GameObject characterPrefab;

    public AnimationCollection characterAnimationCollection;
    public AnimationCollection lobbyCharacterAnimationCollection;

    /// <summary>
    /// Guards the one-time half of Init, so the slot characters are instantiated only once however
    /// often Populate runs.
    /// </summary>
    private bool inited;

    public NameBadge nameBadgePrefab;
    public RectTransform nameBadgeParent;

    private NameBadge nameBadge;

    public GameObject lobbyUI;

    /// <summary>
    /// The client last taken to the office. Populate redraws them in slot 2 playing the exit
    /// animation. UpdateClientsInLobby clears it when they are a client again this hour, and
    /// BackToMap clears it as well.
    /// </summary>
    public Character lastChosenCharacter;

    /// <summary>
    /// default game audio for lobby
    /// </summary>
    PlaySoundResult ambientLobbySound, ambientLobbyMusic, ambientLobbyRainSound;

    #region Avatar Stuff
    public UIAvatarInfo avatarInfo;
    #endregion

    public GameObject blackBookLock;

    /// <summary>
    /// Non-null while the salesman stands in the lobby; AfterSalesmanWalkedOut clears it.
    /// ChosenClientChanged uses it to suppress Kitty's "choose a client" prompt and to route a
    /// choice into SalesmanDialogue.
    /// </summary>
    private Character salesmanCharacter;

    #region callbacks
    public Action onEditAvatar;
    #endregion

    public PlayerInfoScreen playerInfoScreen;

    public OnlineFriendLeaderboardScreen friendLeaderboardScreen;

    public RainVisualsController rainVisualsController;

    public RectTransform newVillagePopupRT;
    /// <summary>
    /// Created on the first NewVillageKittyMessage and reused for every message in that chain
    /// afterwards.
    /// </summary>
    private KittyMessageUI newVillageMessageUI;

    void OnConfirmEditAvatar()
    {
        if (onEditAvatar != null)
            onEditAvatar();
    }

    /// <summary>
    /// Order matters here. Init must run before the slots are touched. Slot 0 is restored before
    /// UpdateClientsInLobby, which may move it again for the salesman. ShowLobby runs only after
    /// the slots are filled, because its ClientChosen(-1) resets every visible client.
    /// </summary>
    public void Populate()
    {
        HideAll();
        avatarInfo.onConfirmEditAvatar = OnConfirmEditAvatar;
        #region set up client scene
        SceneToolbox.SetActive(this.gameObject, true);
        SceneToolbox.SetActive(deselectClientButton.gameObject, true);
        Init();
        // Undoes the salesman placement from an earlier visit, so an ordinary client stands in the
        // normal spot.
        if (clientGameObjects[0].transform.localPosition != oldClientPos)
        {
            clientGameObjects[0].transform.localPosition =  oldClientPos;
        }
        UpdateClientsInLobby();
        // Slots with an index below clients.size get a character and an interactable button; the
        // others are hidden. For example, with two clients, slots 0 and 1 are shown and slot 2 is
        // hidden unless the block below reuses it.
        for (int i = 0; i < clientConversationCharacters.Length; i++)
        {
            if (i < clients.size)
            {
                SceneToolbox.SetActive(clientGameObjects[i].gameObject, true);
                clientConversationCharacters[i].Visuals.character = clients[i];
                clientConversationCharacters[i].Visuals.GenerateCharacter();
                SetCharacterExpressionBasedOnMood(clientConversationCharacters[i].Visuals);
                clientButtons[i].interactable = true;
            }
            else
                SceneToolbox.SetActive(clientGameObjects[i].gameObject, false);
        }

        // The departing client always takes slot 2. Idle animations are switched off so the exit
        // clip is not replaced, and the button is disabled so the leaving character can't be
        // chosen.
        if (lastChosenCharacter != null)
        {
            int i = 2;
            SceneToolbox.SetActive(clientGameObjects[i].gameObject, true);
            clientConversationCharacters[i].Visuals.character = lastChosenCharacter;
            clientConversationCharacters[i].Visuals.GenerateCharacter();
            SetCharacterExpressionBasedOnMood(clientConversationCharacters[i].Visuals);
            clientConversationCharacters[i].Animator.SetPlayIdleAnimations(false);
            clientConversationCharacters[i].Anim.Animation.Play("characterAnim_exit_lobby");
            clientButtons[i].interactable = false;
        }

        #endregion

        // The name badge is instantiated once under nameBadgeParent and repopulated on each visit.
        if (nameBadge == null)
        {
            GameObject nameBadgeGO = GameObject.Instantiate<GameObject>(this.nameBadgePrefab.gameObject);

            SceneToolbox.SetActive(nameBadgeGO, true);
            SceneToolbox.SetParent(nameBadgeGO, this.nameBadgeParent.gameObject, false);

            nameBadge = nameBadgeGO.GetComponent<NameBadge>();
        }

        nameBadge.Populate(GameWorld.GameState.player);
        SceneToolbox.SetActive(nameBadge.strapImage, false);
        // The floor label shows the player's display level.
        floorNumberText.text = GameWorld.GameState.player.GetDisplayLevel().ToString();

        ShowLobby();

        // PlayRainAmbientSFX runs first, so ambientLobbyRainSound is non-null only when it is
        // raining. That decides the music volume below.
        rainVisualsController.Populate(this.gameObject);
        PlayRainAmbientSFX();
        // Music ducks under rain but never drops below half volume. Rain group volume 0.3 gives
        // max(0.7, 0.5) = 0.7, and 0.8 gives max(0.2, 0.5) = 0.5.
        float currMusicVol = 1f;
        if (ambientLobbyRainSound != null)
        {
            float rainVol = MasterAudio.GetGroupVolume("amb_rain_interior_layer");
            currMusicVol = Mathf.Max(1f - rainVol, 0.5f);
        }
        // StopMusicAndAmbient only pauses the lobby ambience and music, so a later visit resumes
        // them. The ducked volume is applied only when they are first created.
        if (ambientLobbySound != null)
        {
            ambientLobbySound.ActingVariation.VarAudio.UnPause();
            ambientLobbyMusic.ActingVariation.VarAudio.UnPause();
        }
        else
        {
            ambientLobbySound = MasterAudio.PlaySound("amb_kitty_towers_lobby", volumePercentage: currMusicVol);
            ambientLobbyMusic = MasterAudio.PlaySound("musak_kitty_towers_lobby", volumePercentage: currMusicVol);
        }
        // The lobby tutorial message is shown only when at least one client is present.
        if (clients.Count > 0)
        {
            Top.Instance.ShowTutorialMessage("#tutLobby1");
        }
        
        UpdateLoveJuiceCount();
        // The love juice counter stays hidden until a salesman action fades it in.
        SceneToolbox.SetActive(loveJuiceUI, false);

        // some exceptions for a new game...
        SceneToolbox.SetActive(newVillageButton.transform.parent.gameObject, false);
        // The new village button appears only under a KittyvilleSceneRoot and only once the end
        // game scenario is complete. Any other scene root also loses the black book and
        // leaderboard buttons.
        if (Top.Instance.sceneRoot is KittyvilleSceneRoot)
        {
            SceneToolbox.SetActive(blackBookButton.gameObject, true);
            SceneToolbox.SetActive(friendsLeaderboardButton.gameObject, true);
            if(GameWorld.GameState.endGameScenarioComplete)
                SceneToolbox.SetActive(newVillageButton.transform.parent.gameObject, true);
        } else
        {
            SceneToolbox.SetActive(blackBookButton.gameObject, false);
            SceneToolbox.SetActive(friendsLeaderboardButton.gameObject, false);
        }
    }

    #region Avatar Methods

    public void OpenAvatarInfo()
    {
        HideAll();
        SceneToolbox.SetActive(avatarInfo.gameObject, true);
        avatarInfo.Populate(GameWorld.GameState.player.avatar);
    }

    /// <summary>
    /// Closing avatar info returns to the stats screen, not to the lobby.
    /// </summary>
    public void CloseAvatarInfo()
    {
        HideAll();
        ShowStats();
    }
    #endregion

    /// <summary>
    /// Rebuilds clients from scratch in two passes. The first pass covers planned events at the
    /// towers in the current hour and date. The second covers salesman player events inside their
    /// minute window and is skipped when Kitty was found.
    /// </summary>
    public void UpdateClientsInLobby()
    {
        clients.Clear();
        #region planned events
        bool foundKitty = false;
        for (int i = 0; i < GameWorld.GameState.plannedEvents.size; i++)
        {
            PlannedEvent plannedEvent = GameWorld.GameState.plannedEvents[i];
            // A planned event counts only if its location, clock hour and calendar date all match
            // the game's current time.
            if (plannedEvent.locationKey == LocationHelper.kittyTowers)
            {
                if (plannedEvent.specificDate.Hour != GameWorld.GameTime.CurrentHour)
                    continue;
                if (plannedEvent.specificDate.Date != GameWorld.GameTime.CurrentDateTime.Date)
                    continue;
                
                
                // Kitty's appointment overrides everything: the list is cleared to hold only
                // Kitty, and both passes end.
                if (plannedEvent.clientCharacterID == GameWorld.GameState.kitty.GetCharacterID())
                {
                    clients.Clear();
                    clients.Add(GameWorld.GameState.kitty);
                    foundKitty = true;
                    break;
                }
                // Any other non-salesman event adds its client once, even when the same character
                // has several events this hour.
                if(plannedEvent.eventType != PlannedEventType.SalesmanVisit)
                {
                    Character client = GameWorld.GameState.GetCharacterByID(plannedEvent.clientCharacterID);
                    if (!clients.Contains(client))
                        clients.Add(client);
                }
                else if(plannedEvent.eventType == PlannedEventType.SalesmanVisit)
                {
                    // A planned salesman visit adds the salesman, starts the dialogue at
                    // "#salesman01" and moves slot 0. The break means later events in the list are
                    // not scanned.
                    salesEvent = plannedEvent;
                    salesmanCharacter = GameWorld.GameState.GetPlaceOfInterestCharacter("salesman");
                    clients.Add(salesmanCharacter);
                    dialogueLine = "#salesman01";

                    clientGameObjects[0].transform.localPosition = salesmanPosition;

                    break;
                }
            }
        }
        #endregion

        #region salesman visit
        // Player events use minutes, so a visit lasts for a window inside the hour rather than the
        // whole hour.
        if (!foundKitty)
        {
            for (int i = 0; i < GameWorld.GameState.gameSimulation.playerEventList.size; i++)
            {
                PlayerEvent plEvent = GameWorld.GameState.gameSimulation.playerEventList[i];

                DateTime currentTime = GameWorld.GameTime.CurrentDateTime;

                // The window includes its start and excludes its end. With minuteStart 10 and
                // minuteEnd 20, minutes 10 to 19 match.
                if (currentTime.Minute >= plEvent.minuteStart)
                {
                    if (GameWorld.GameTime.CurrentDateTime.Minute < plEvent.minuteEnd)
                    {
                        if (plEvent.location == LocationHelper.kittyTowers)
                        {
                            if (plEvent.eventType == PlayerEventType.SalesmanVisit)
                            {
                                salesmanVisit = plEvent;
                                // Unity's integer Random.Range excludes its maximum, so this
                                // yields 8 to 14. Keys get two digits: 8 becomes "#salesman08" and
                                // 12 becomes "#salesman12".
                                int randomNumber = UnityEngine.Random.Range(8, 15);

                                if (randomNumber < 10)
                                {
                                    dialogueLine = "#salesman0" + randomNumber.ToString();
                                }
                                else
                                {
                                    dialogueLine = "#salesman" + randomNumber.ToString();
                                }
                                salesmanCharacter = GameWorld.GameState.GetPlaceOfInterestCharacter("salesman");
                                clients.Add(salesmanCharacter);
                                clientGameObjects[0].transform.localPosition = salesmanPosition;
                                
                            }
                        }
                    }
                }
            }
        }
        #endregion

        // A returning client is already drawn from clients, so clearing this avoids drawing them a
        // second time in slot 2 as a departing character.
        if (lastChosenCharacter != null)
        {
            if (clients.Contains(lastChosenCharacter))
                lastChosenCharacter = null;
        }
    }

    /// <summary>
    /// The love juice price and its labels are refreshed on every call, so a rise in the player's
    /// loveJuiceLevel applies at the next populate. The rest is one-time setup.
    /// </summary>
    void Init()
    {
        // A loveJuiceLevel of 1 or more switches to the reduced price key.
        if (GameWorld.GameState.player.progression.loveJuiceLevel >= 1)
            loveJuiceCost = (int)PriceHelper.GetPrice("#cost_love_juice_reduced");
        else
            loveJuiceCost = (int)PriceHelper.GetPrice("#cost_love_juice");

        // The labels show whole multiples of the unit price. At 100, the four buttons read 100,
        // 200, 300 and 400.
        buyOneCostText.text = loveJuiceCost.ToString();
        buyTwoCostText.text = (loveJuiceCost * 2).ToString();
        buyThreeCostText.text = (loveJuiceCost * 3).ToString();
        buyFourCostText.text = (loveJuiceCost * 4).ToString();

        // Everything below runs only on the first call.
        if (inited)
            return;

        // This is captured before UpdateClientsInLobby can first move slot 0, because Populate
        // calls Init ahead of it.
        oldClientPos = clientGameObjects[0].transform.localPosition;
        // Slot i's character is registered at index i and named "client1" to "client3".
        // SalesmanDialogue builds the same name from _currentClientIndex + 1 when it speaks.
        conversationTools.characters = new ConversationCharacter[3];

        // clients
        for (int i = 0; i < clientGameObjects.Length; i++)
        {
            // Each character is parented under its slot and offset 0.2 units to the left of the
            // slot's origin.
            GameObject characterGO = GameObject.Instantiate<GameObject>(this.characterPrefab, clientGameObjects[i].transform);
            characterGO.transform.localPosition = new Vector3(-0.2f, 0f, 0f);
            characterGO.transform.localScale = Vector3.one;

            ConversationCharacter convChar = characterGO.AddComponent<ConversationCharacter>();
            
            convChar.nameIdentifier = "client" + (i+1);
            convChar.animationCollection = characterAnimationCollection;
            // The lobby collection adds clips such as "characterAnim_exit_lobby", which Populate
            // plays on the departing client, on top of the shared character animations.
            convChar.Anim.AddAnimations(lobbyCharacterAnimationCollection.animationList);

            conversationTools.characters[i] = convChar;
            clientConversationCharacters[i] = convChar;
            clientButtons[i] = clientGameObjects[i].GetComponent<Button>();
            // The speech bubble anchor is looked up by child name, and ChosenClientChanged moves
            // the bubble to its position.
            clientSpeechBubblePositions[i] = clientGameObjects[i].transform.Find("Speech Bubble Position");

            clientConversationCharacters[i].Animator.varyIdleAnimation = true;
        }

        inited = true;
    }
    
    /// <summary>
    /// Hides Kitty, the speech bubble and every lobby panel, but not this object or its navigation
    /// buttons. Callers turn on the one panel they want afterwards.
    /// </summary>
    public void HideAll()
    {
        Top.Instance.Kitty.Hide();

        speechBubble.Hide();
        SceneToolbox.SetActive(toHotseatButton, false);
        SceneToolbox.SetActive(playerInfoScreen.gameObject, false);
        SceneToolbox.SetActive(lobbyUI, false);
        SceneToolbox.SetActive(avatarInfo.gameObject, false);
        SceneToolbox.SetActive(friendLeaderboardScreen.gameObject, false);
        SceneToolbox.SetActive(newVillagePopupRT.gameObject, false);
    }

    public void Hide()
    {
        SceneToolbox.SetActive(this.gameObject, false);
        StopUFO();
    }

    /// <summary>
    /// Audio and voices are stopped before onBackToMap runs. The departing client is forgotten only
    /// after the callback returns.
    /// </summary>
    public void BackToMap()
    {
        StopMusicAndAmbient();
        StopUFO();
        conversationTools.vocalTools.StopAll();

        Top.Instance.Kitty.Hide();

        if (onBackToMap != null)
            onBackToMap();

        lastChosenCharacter = null;
    }

    /// <summary>
    /// Writing the backing field directly skips the setter. The following ClientChosen(-1) then
    /// always registers as a change, so every client is reset and Kitty's prompt shows again.
    /// </summary>
    public void ShowLobby()
    {
        HideAll();
        SceneToolbox.SetActive(lobbyUI, true);
        _currentClientIndex = -2;

        ClientChosen(-1);
    }
    /// <summary>
    /// ClientChosen(-1) runs before HideAll, so any Kitty prompt it raises is hidden again straight
    /// away.
    /// </summary>
    public void ShowStats()
    {
        ClientChosen(-1);
        HideAll();
        StopUFO();
        SceneToolbox.SetActive(playerInfoScreen.gameObject, true);
        playerInfoScreen.Populate();
    }

    /// <summary>
    /// ShowLobby calls HideAll itself before enabling the lobby UI.
    /// </summary>
    public void CloseStats()
    {
        HideAll();
        ShowLobby();

    }

    public void ShowFriendsLeaderboard()
    {
        ClientChosen(-1);
        HideAll();
        StopUFO();
        SceneToolbox.SetActive(friendLeaderboardScreen.gameObject, true);
        friendLeaderboardScreen.Populate();
    }

    public void CloseFriendsLeaderboard()
    {
        HideAll();
        ShowLobby();
    }

    /// <summary>
    /// A character without relationships, such as a salesman without that data, gets the happy
    /// face. Any love level outside the five cases keeps its current expression. Every path ends
    /// with the character idling while facing the player.
    /// </summary>
    void SetCharacterExpressionBasedOnMood(CharacterVisuals visuals)
    {
        CharacterAnimator animator = visuals.GetComponent<CharacterAnimator>();
        if (visuals.character.Relationships == null)
        {
            animator.ChangeExpression("happy player");
        }
        else
        {
            switch (visuals.character.Relationships.GetLoveScoreLevel())
            {
                case CharacterLoveLevel.VeryGood:
                    animator.ChangeExpression("ecstatic player");
                    break;
                case CharacterLoveLevel.Good:
                    animator.ChangeExpression("happy player");
                    break;
                case CharacterLoveLevel.Normal:
                    animator.ChangeExpression("default player");
                    break;
                case CharacterLoveLevel.Bad:
                    animator.ChangeExpression("sad player");
                    break;
                case CharacterLoveLevel.VeryBad:
                    animator.ChangeExpression("distraught player");
                    break;
                default:
                    break;
            }
        }

        animator.IdleAtPlayer(true);
        animator.SetPlayIdleAnimations(true);
    }

    /// <summary>
    /// Records the client as lastChosenCharacter, so the next Populate shows them walking out of
    /// the lobby.
    /// </summary>
    public void TakeClientToOffice()
    {
        StopMusicAndAmbient();
        conversationTools.vocalTools.StopAll();
        if (onCharacterSelected != null)
            onCharacterSelected(currentCharacter);

        lastChosenCharacter = currentCharacter;
    }

    /// <summary>
    /// Any negative index means no client. A non-negative index must be below clients.size. The
    /// character is stored before the index, because the index setter is what fires
    /// ChosenClientChanged.
    /// </summary>
    public void ClientChosen(int clientIndex)
    {
        if (clientIndex < 0)
            currentCharacter = null;
        else
            currentCharacter = clients[clientIndex];

        currentClientIndex = clientIndex;
    }

    /// <summary>
    /// Ambience and music are paused so Populate can resume them. Rain is stopped and dropped
    /// because PlayRainAmbientSFX rebuilds it from the current weather.
    /// </summary>
    public void StopMusicAndAmbient()
    {
        if (ambientLobbySound != null)
        {
            ambientLobbySound.ActingVariation.Pause();
        }
        if (ambientLobbyMusic != null)
        {
            ambientLobbyMusic.ActingVariation.Pause();
        }
        if(ambientLobbyRainSound != null)
            {
            ambientLobbyRainSound.ActingVariation.Stop();
            ambientLobbyRainSound = null;
        }
    }

    /// <summary>
    /// Skipped entirely while the love juice purchase animation runs, so a tap on a client can't
    /// interrupt it.
    /// </summary>
    void ChosenClientChanged()
    {
        if (!waitForSalesmanAnimation)
        {
            LeanTween.cancel(toHotseatButton);
            conversationTools.vocalTools.StopAll();
            bool hasSalesman = false;
            // True whenever the salesman is in the lobby alongside a non-empty list.
            if (clients.Count > 0 && salesmanCharacter != null)
                hasSalesman = true;

            // Every visible client except the chosen one goes back to varied idle animations.
            // SetCharacterExpressionAfterTime reapplies their mood face 0.2 s later rather than at
            // once.
            for (int i = 0; i < clientConversationCharacters.Length; i++)
            {
                if (i < clients.size)
                {
                    ConversationCharacter clientConversationCharacter = clientConversationCharacters[i];
                    if (i != currentClientIndex)
                    {
                        clientConversationCharacter.Animator.SetPlayIdleAnimations(true);
                        clientConversationCharacter.Animator.FadeToIdle();
                        StartCoroutine(SetCharacterExpressionAfterTime(0.2f, clientConversationCharacter));
                        clientConversationCharacter.Animator.varyIdleAnimation = true;
                    }
                }
            }
            // With no client chosen, Kitty prompts for a choice only if there are clients, the
            // potion menu is closed and no salesman is present.
            if (currentClientIndex == -1)
            {
                speechBubble.Hide();

                if (clients.size > 0 && !lovePotionOptions.isActiveAndEnabled && !hasSalesman)
                {
                    KittyMessageUI kittyMessageUI = KittyMessageUI.MakeHUD();
                    kittyMessageUI.position = KittyMessageScreenPosition.TopCenter;
                    Top.Instance.Kitty.ShowTitle
                    (
                        "#kittyUIChooseClient",
                        kittyMessageUI,
                        TopKittyMessage.MessageType.UI,
                        true
                    );
                    Top.Instance.Kitty.MakeCurrentMessageGlitzy();
                    Top.Instance.Kitty.SetScale(0.8f);
                }
                SceneToolbox.SetActive(toHotseatButton, false);
            }
            else
            {
                // The bubble moves to the chosen slot's anchor and takes that slot's character
                // name.
                Top.Instance.Kitty.Hide();

                speechBubble.transform.position = clientSpeechBubblePositions[currentClientIndex].position;
                speechBubble.nameIdentifier = clientConversationCharacters[currentClientIndex].nameIdentifier;

                // The salesman gets no hotseat button. Choosing him plays the row stored in
                // dialogueLine.
                if (clients[currentClientIndex] == salesmanCharacter)
                {
                    SceneToolbox.SetActive(toHotseatButton, false);
                    SalesmanDialogue();
                }
                else
                {
                    // The client's line has "@playerFirstName" replaced with the player's first
                    // name before it is spoken with the "selected" emote.
                    string line = GetSpeechLineForCharacter(currentClientIndex);

                    line = line.Replace("@playerFirstName", GameWorld.GameState.player.firstName);

                    conversationTools.DoLine(line, clientConversationCharacters[currentClientIndex].nameIdentifier, "selected", "speech", string.Empty, false);

                    // The hotseat button grows from 0 to full size over 0.2 s, then pulses between
                    // 1 and 1.1 without end. The LeanTween.cancel at the top of this method stops
                    // the pulse when the choice changes.
                    SceneToolbox.SetActive(toHotseatButton, true);
                    toHotseatButton.transform.localScale = Vector3.zero;
                    LeanTween.scale(toHotseatButton.gameObject, Vector3.one, 0.2f).setEase(LeanTweenType.easeInQuad);
                    LTDescr anim = LeanTween.scale(toHotseatButton.gameObject, new Vector3(1.1f, 1.1f, 1f), 0.3f);
                    anim.setDelay(0.2f);
                    anim.setEase(LeanTweenType.easeInQuad);
                    anim.setLoopPingPong();
                }
            }
        }
    }
    
    /// <summary>
    /// Picks the first matching line in priority order: Kitty's own line, a hypnotherapy booking
    /// (06), a relationship threshold message about the partner (04), one unadvised problem (02, or
    /// 07 after three or more mistakes), several problems (03, or 08), and otherwise 05. For
    /// example, two problems with four mistakes gives "#lobbyResponse08". The voice is taken from
    /// clients[currentClientIndex], which is the same client when called with currentClientIndex.
    /// </summary>
    private string GetSpeechLineForCharacter(int characterIndex)
    {
        Character client = clients[characterIndex];
        // they are here
        if(client.GetCharacterID() == GameWorld.GameState.kitty.GetCharacterID())
        {
            return GameText.GetString("#kittyLobbyLevel20");
        }

        bool hasHypno = false;
        // Only this character's planned events at the towers at the current time are checked for
        // hypnotherapy.
        BetterList<PlannedEvent> events = LocationHelper.PlannedEventsForCharacterAtLocationAndCurrentTime(client, GameWorld.GameState.GetBuilding(LocationHelper.kittyTowers));

        for (int i = 0; i < events.size; i++)
        {
            PlannedEvent evt = events[i];
            if(evt.eventType == PlannedEventType.Hypnotherapy)
            {
                hasHypno = true;
            }
        }
        if(hasHypno)
        {
            return DialogueHelper.GetStringForVoiceType("#lobbyResponse06", clients[currentClientIndex].speechVoice);
        }
        //They need help with a Relationship number one
        PrivateMessageThread thread = GameWorld.GameState.privateMessageInbox.GetThreadForCharacter(client.GetCharacterID());
        Character partnerCharacter = GameWorld.GameState.GetCharacterByID(client.Relationships.partnerID);
        if (thread.DoesContainRelationshipThresholdMessageForCharacter(partnerCharacter))
        {
            return DialogueHelper.GetStringForVoiceType("#lobbyResponse04", clients[currentClientIndex].speechVoice);
        }

        // "I have a new problem for you"
        int numProblems = client.Relationships.problems.GetNumberOfUnadvisedProblems();
        // The mistake count switches to the alternate line once it reaches 3.
        if (numProblems == 1)
        {
            if (client.State.mistakesMadeInProblemGame < 3)
                return DialogueHelper.GetStringForVoiceType("#lobbyResponse02", clients[currentClientIndex].speechVoice);
            else
                return DialogueHelper.GetStringForVoiceType("#lobbyResponse07", clients[currentClientIndex].speechVoice);
        }
        else if (numProblems > 1)
        {
            if (client.State.mistakesMadeInProblemGame < 3)
                return DialogueHelper.GetStringForVoiceType("#lobbyResponse03", clients[currentClientIndex].speechVoice);
            else
                return DialogueHelper.GetStringForVoiceType("#lobbyResponse08", clients[currentClientIndex].speechVoice);
        }
        //nothing really special
        return DialogueHelper.GetStringForVoiceType("#lobbyResponse05", clients[currentClientIndex].speechVoice);
    }

    /// <summary>
    /// Good and VeryGood share the happy speech clip, and any unlisted level falls back to it too.
    /// </summary>
    private string GetSpeechAnimationForLoveLevel(CharacterLoveLevel level)
    {
        switch (level)
        {
            case CharacterLoveLevel.VeryGood:
                return "happyPlayer01_speech";
            case CharacterLoveLevel.Good:
                return "happyPlayer01_speech";
            case CharacterLoveLevel.Normal:
                return "indifferent_player_speech";
            case CharacterLoveLevel.Bad:
                return "worried_player_speech";
            case CharacterLoveLevel.VeryBad:
                return "awkward_player_speech";
            default:
                return "happyPlayer01_speech";
        }
    }

    IEnumerator SetCharacterExpressionAfterTime(float delay, ConversationCharacter convChar)
    {
        yield return new WaitForSeconds(delay);
        SetCharacterExpressionBasedOnMood(convChar.Visuals);
    }

    /// <summary>
    /// Any existing rain layer is stopped first, so no two rain sounds overlap. A new one starts
    /// only when it is raining, at the headquarters' rain volume.
    /// </summary>
    void PlayRainAmbientSFX()
    {
        if (ambientLobbyRainSound != null)
        {
            ambientLobbyRainSound.ActingVariation.Stop();
            ambientLobbyRainSound = null;
        }
        if (GameWorld.GameState.isRaining)
        {
            float volume = LocationHelper.GetLocationRainVolume("#locationKittyHQ");
            ambientLobbyRainSound =
                MasterAudio.PlaySound("amb_rain_interior_layer", volumePercentage: volume);
        }
    }

    private void SalesmanDialogue()
    {
        SceneToolbox.SetActive(deselectClientButton.gameObject, false);

        SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("salesman");

        if (dialogueLine != string.Empty)
        {
            int rowIndex = table.GetRowIndexByKey(dialogueLine);

            // Both the text and the emote are read from the row found by key.
            string emote = table.arrayData[rowIndex][3] == "default" ? "selected" : table.arrayData[rowIndex][3];
            string talkNoun = table.arrayData[rowIndex][1];
            talkNoun = talkNoun.Replace("@characterName", salesmanCharacter.firstName);
            // The speaker name is built the same way as the nameIdentifier Init gave the chosen
            // slot.
            conversationTools.DoLine(talkNoun, "client" + (_currentClientIndex + 1), emote, "speech", string.Empty, false);
            if (table.arrayData[rowIndex][2] != string.Empty)
                dialogueLine = table.arrayData[rowIndex][2];
            else
                dialogueLine = string.Empty;

            string[] giveAction=null;
            
            // Rows with fewer than five columns carry no actions.
            if (table.arrayData[rowIndex].Length >= 5)
            {
                giveAction = table.arrayData[rowIndex][4].Split('/');
            }
            if (giveAction != null)
            {
                for (int i = 0; i < giveAction.Length; i++)
                {
                    // Each action only raises a flag or hides buttons; TapToContinueButtonPressed
                    // acts on the flags later. A cell like "uiShow/showChoice" raises two flags,
                    // which are handled on successive taps. Unknown actions are ignored.
                    switch (giveAction[i])
                    {
                        case "setup":
                            SceneToolbox.SetActive(backButton, false);
                            SceneToolbox.SetActive(playerInfoButton, false);
                            SceneToolbox.SetActive(friendsLeaderboardButton.gameObject, false);
                            SceneToolbox.SetActive(blackBookButton.gameObject, false);
                            break;
                        case "uiShow":
                            showLoveJuiceUI = true;
                            break;
                        case "showChoice":
                            showSalesmanMenu = true;
                            break;
                        case "backToMap":
                            endInitalSalesmanSetup = true;
                            break;
                        case "refreshLobby":
                            endSalesmanDialogue = true;
                            break;
                        case "addLoveJuice":
                            amountToBuy = 1;
                            break;
                        case "animateUI":
                            waitForSalesmanAnimation = true;
                            break;
                        default:
                            break;
                    }
                    
                }
            }
          
            // Every spoken line ends by re-enabling the tap button after a short delay.
            StartCoroutine(CanTapTimeout());
        }
    }

    public void UpdateLoveJuiceCount()
    {
        loveJuiceAmountUI.text = GameWorld.GameState.player.loveJuiceCount.ToString();
    }

    /// <summary>
    /// The 0.05 s wait means the button is not active on the same frame the line starts.
    /// </summary>
    IEnumerator CanTapTimeout()
    {
        yield return new WaitForSeconds(0.05f);
        SceneToolbox.SetActive(tapToContinueButton.gameObject, true);
    }

    /// <summary>
    /// Pops the counter in from zero scale over 0.5 s. The extra 0.4 s is a pause, after which it
    /// advances the dialogue itself instead of waiting for a tap.
    /// </summary>
    IEnumerator FadeInLoveJuiceUI()
    {
        yield return new WaitForSeconds(0.25f);
        loveJuiceAmountUI.text = GameWorld.GameState.player.loveJuiceCount.ToString();
        loveJuiceUI.transform.localScale = Vector3.zero;
        SceneToolbox.SetActive(loveJuiceUI, true);
        LTDescr anim = LeanTween.scale(loveJuiceUI, Vector3.one, 0.5f);
        anim.setEase(LeanTweenType.easeOutBack);
        MasterAudio.PlaySoundAndForget("ui_love_juice_appear");

        // anim.time is the 0.5 s tween duration, so this waits 0.9 s.
        yield return new WaitForSeconds(anim.time + 0.4f);

        TapToContinueButtonPressed();
    }

    /// <summary>
    /// Enables buttons in tiers based on coins and the cap of nine units. Coins must exceed, not
    /// just equal, the price of a tier. For example, at 100 per unit with 250 coins and 3 units
    /// held, the first two checks fail and the third disables only the three-unit button. Hitting
    /// the cap also makes the buttons non-interactable.
    /// </summary>
    IEnumerator FadeInPlayerChoice()
    {
        buyThree.SetButtonEnabled(true);
        buyTwo.SetButtonEnabled(true);
        buyOne.SetButtonEnabled(true);

        // With nine units held, or coins not above one unit's price, none of the first three
        // options can be bought.
        if (GameWorld.GameState.player.coins <= loveJuiceCost || GameWorld.GameState.player.loveJuiceCount >= 9)
        {
            buyThree.SetButtonEnabled(false);
            buyTwo.SetButtonEnabled(false);
            buyOne.SetButtonEnabled(false);
            if (GameWorld.GameState.player.loveJuiceCount >= 9)
            {
                buyThree.GetComponent<Button>().interactable = false;
                buyTwo.GetComponent<Button>().interactable = false;
                buyOne.GetComponent<Button>().interactable = false;
            }
        }
        else if (GameWorld.GameState.player.coins <= loveJuiceCost * 2 || GameWorld.GameState.player.loveJuiceCount >= 8)
        {
            buyThree.SetButtonEnabled(false);
            buyTwo.SetButtonEnabled(false);

            if(GameWorld.GameState.player.loveJuiceCount >= 8)
            {
                buyThree.GetComponent<Button>().interactable = false;
                buyTwo.GetComponent<Button>().interactable = false;
            }
        }
        else if(9- GameWorld.GameState.player.loveJuiceCount < 3 || GameWorld.GameState.player.coins <= loveJuiceCost * 3)
        {
            buyThree.SetButtonEnabled(false);

            if (GameWorld.GameState.player.loveJuiceCount >= 7)
            {
                buyThree.GetComponent<Button>().interactable = false;
            }
        }

        SceneToolbox.SetActive(buyFour.gameObject, false);
        // The four-unit option exists only at loveJuiceLevel 2 or above. It uses >= on coins and
        // needs fewer than six units held.
        if (GameWorld.GameState.player.progression.loveJuiceLevel >= 2)
        {
            SceneToolbox.SetActive(buyFour.gameObject, true);
            buyFour.SetButtonEnabled(GameWorld.GameState.player.coins >= loveJuiceCost * 4  && GameWorld.GameState.player.loveJuiceCount < 6);
            
            if(GameWorld.GameState.player.loveJuiceCount >= 6)
                {
                buyFour.GetComponent<Button>().interactable = false;
            }
        }

        // The menu pops in from zero scale. The coroutine then just ends, because the player's
        // choice arrives through PurchaseLovePotion.
        lovePotionOptions.transform.localScale = Vector3.zero;
        SceneToolbox.SetActive(lovePotionOptions.gameObject, true);
        LTDescr anim = LeanTween.scale(lovePotionOptions.gameObject, SceneToolbox.UIVec3One(), 0.5f);
        anim.setEase(LeanTweenType.easeOutBack);

        MasterAudio.PlaySound("generic_hud_item_appear");

        yield return new WaitForSeconds(anim.time);
    }

    /// <summary>
    /// Grows the counter slightly, then adds units one at a time. Each unit brings a pulse of two
    /// 0.2 s ping-pong swings, so three units take about 1.2 s. The counter then shrinks back,
    /// scales away and hides. Finally the flag is cleared and the next line is spoken directly.
    /// </summary>
    IEnumerator AnimateLoveJuiceUI()
    {
        yield return new WaitForSeconds(0.25f);
        LTDescr anim = LeanTween.scale(loveJuiceUI, new Vector3(1.1f, 1.1f, 1.1f), 0.35f);
        anim.setEase(LeanTweenType.easeInCubic);

        yield return new WaitForSeconds(anim.time);

        // The count rises here, after any coins were already taken in PurchaseLovePotion.
        while (amountToBuy > 0)
        {
            GameWorld.GameState.player.loveJuiceCount++;
            UpdateLoveJuiceCount();
            GameObject textParentGO = loveJuiceAmountUI.transform.parent.gameObject;
            textParentGO.transform.localScale = Vector3.one;
            // Cancels the previous pulse so tweens don't stack on the text's parent.
            LeanTween.cancel(textParentGO);
            LTDescr scaleTween = LeanTween.scale(textParentGO, new Vector3(1.15f, 1.15f, 1f), 0.2f);
            scaleTween.setLoopPingPong();
            scaleTween.setRepeat(2);
            scaleTween.setEase(LeanTweenType.easeOutCubic);
            MasterAudio.PlaySoundAndForget("rewards_reward_bulge");

            yield return new WaitForSeconds(scaleTween.time * 2f);

            amountToBuy--;
        }

        anim = LeanTween.scale(loveJuiceUI, Vector3.one, 0.3f);
        anim.setEase(LeanTweenType.easeInCubic);

        yield return new WaitForSeconds(anim.time + 0.5f);

        anim = LeanTween.scale(loveJuiceUI, Vector3.zero, 0.5f);
        anim.setEase(LeanTweenType.easeInBack);
        MasterAudio.PlaySoundAndForget("ui_love_juice_disappear");
        yield return new WaitForSeconds(anim.time + 0.5f);

        SceneToolbox.SetActive(loveJuiceUI, false);
        // Cleared only here, and SalesmanDialogue runs after it. That order also lets
        // ChosenClientChanged respond to choices again.
        waitForSalesmanAnimation = false;
        SalesmanDialogue();
    }

    /// <summary>
    /// A tap either speaks the next line or carries out the first raised flag, in this order: love
    /// juice UI, purchase menu, purchase animation, first-visit ending, refresh ending.
    /// FadeInLoveJuiceUI calls back in here once its flag is cleared.
    /// </summary>
    public void TapToContinueButtonPressed()
    {
        SceneToolbox.SetActive(tapToContinueButton.gameObject, false);
        // With no flag raised, the conversation simply continues.
        if (!endSalesmanDialogue && !showSalesmanMenu && !endInitalSalesmanSetup && !waitForSalesmanAnimation && !showLoveJuiceUI)
        {
            SalesmanDialogue();
        }
        else if (showLoveJuiceUI)
        {
            speechBubble.Hide();
            StartCoroutine(FadeInLoveJuiceUI());
            showLoveJuiceUI = false;
        }
        else if (showSalesmanMenu)
        {
            speechBubble.Hide();
            StartCoroutine(FadeInPlayerChoice());
            showSalesmanMenu = false;
        }
        else if (waitForSalesmanAnimation)
        {
            speechBubble.Hide();
            StartCoroutine(AnimateLoveJuiceUI());
        }
        else if (endInitalSalesmanSetup)
        {
            // The first-visit ending marks the salesman as met and removes his planned event. The
            // next visit day is chosen from 3 to 5, since the integer Random.Range maximum is
            // exclusive.
            GameWorld.GameState.metSalesman = true;
            GameWorld.GameState.plannedEvents.Remove(salesEvent);
            GameWorld.GameState.salesmanVisitDay = UnityEngine.Random.Range(3, 6);
            GameWorld.GameState.salesmanVisitedThisWeek = true;
            SceneToolbox.SetActive(loveJuiceUI, false);
            endInitalSalesmanSetup = false;
            speechBubble.Hide();
            // The slot index is copied into a local so the animation callback uses the slot that
            // was chosen at the time of the tap.
            int salesmanIndex = currentClientIndex;
            ConversationCharacter convCharacter = clientConversationCharacters[salesmanIndex];

            convCharacter.Anim.Player.Play
            (
                "characterAnim_exit_location_happy_back",
                AnimationDirection.Forward,
                (clipName) =>
                {
                    AfterSalesmanWalkedOut(convCharacter, salesmanIndex);
                    BackToMap();
                }
            );
            
        }
        else
        {
            endSalesmanDialogue = false;
            GameWorld.GameState.salesmanVisitDay = UnityEngine.Random.Range(3, 6);
            GameWorld.GameState.salesmanVisitedThisWeek = true;
            speechBubble.Hide();
            int salesmanIndex = currentClientIndex;
            ConversationCharacter convCharacter = clientConversationCharacters[salesmanIndex];

            convCharacter.Anim.Player.Play
            (
                "characterAnim_exit_location_happy_back",
                AnimationDirection.Forward,
                (clipName) =>
                {
                    // The refresh ending walks the salesman out, fades to black over 0.25 s,
                    // rebuilds the lobby while the screen is covered, then fades back and detaches
                    // the handler.
                    Top.Instance.fader.SetColor(new Color(0f, 0f, 0f, 0f));
                    Top.Instance.fader.Fade(1f, 0.25f);
                    Top.Instance.fader.onFadeComplete = () =>
                    {
                        // The player event is removed before UpdateClientsInLobby, so the salesman
                        // is not re-added by the minute window scan.
                        GameWorld.GameState.gameSimulation.playerEventList.Remove(salesmanVisit);

                        ClientChosen(-1);

                        // Hides any of the three slots whose client is the salesman.
                        for (int i = 0; i < 3; i++)
                        {
                            if (clients[i] == salesmanCharacter)
                                SceneToolbox.SetActive(clientGameObjects[i], false);
                        }
                        AfterSalesmanWalkedOut(convCharacter, salesmanIndex);
                        UpdateClientsInLobby();
                        Top.Instance.Kitty.Hide();
                        SceneToolbox.SetActive(loveJuiceUI, false);
                        Top.Instance.fader.Fade(0f, 0.25f);
                        Top.Instance.fader.onFadeComplete = null;

                    };
                }
            );
        }
    }

    /// <summary>
    /// Restores the buttons that the "setup" action and SalesmanDialogue hid, and hides the
    /// salesman's slot. It also resets the body root to the origin so the slot starts clean when
    /// reused.
    /// </summary>
    private void AfterSalesmanWalkedOut(ConversationCharacter convCharacter, int clientIndex)
    {
        SceneToolbox.SetActive(backButton, true);
        SceneToolbox.SetActive(playerInfoButton, true);
        SceneToolbox.SetActive(friendsLeaderboardButton.gameObject, true);
        SceneToolbox.SetActive(blackBookButton.gameObject, true);
        SceneToolbox.SetActive(deselectClientButton.gameObject, true);
        SceneToolbox.SetActive(clientGameObjects[clientIndex].gameObject, false);
        convCharacter.Animator.bodyRootTransform.transform.localPosition = Vector3.zero;
        convCharacter.Anim.Animation.enabled = true;
        salesmanCharacter = null;
    }

    /// <summary>
    /// Stops the flying Ufo found among this object's children, if there is one.
    /// </summary>
    void StopUFO()
    {
        Ufo ufo = this.GetComponentInChildren<Ufo>();
        if (ufo != null)
            ufo.StopFlying();
    }

    /// <summary>
    /// The lock icon and the button's interactable flag are always set opposite to each other.
    /// </summary>
    public void ToggleBlackbook(bool unlocked)
    {
        if (!unlocked)
        {
            SceneToolbox.SetActive(blackBookLock, true);
            blackBookButton.interactable = false;
        }
        else
        {
            SceneToolbox.SetActive(blackBookLock, false);
            blackBookButton.interactable = true;
        }
    }

    /// <summary>
    /// Option 0 declines and plays "#salesman16". Options 1 to 4 charge the unit price times the
    /// option in coins. For example, option 3 at 100 per unit costs 300 and plays "#salesman19". If
    /// the purchase fails, the menu stays open and nothing changes.
    /// </summary>
    public void PurchaseLovePotion(int option)
    {
        if (option == 0)
        {
            SceneToolbox.SetActive(lovePotionOptions.gameObject, false);
            dialogueLine = "#salesman16";
            SalesmanDialogue();
        }
        else if (Top.Instance.TryToMakePurchase((uint) (loveJuiceCost * option), spendPlayerCoins: true))
        {
            SceneToolbox.SetActive(lovePotionOptions.gameObject, false);
            SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("salesman");
            // AnimateLoveJuiceUI adds this many units later in the dialogue.
            amountToBuy = option;
            switch (option)
            {
                case 1:
                    dialogueLine = "#salesman17";
                    break;
                case 2:
                    dialogueLine = "#salesman18";
                    break;
                case 3:
                    dialogueLine = "#salesman19";
                    break;
                case 4:
                    dialogueLine = "#salesman20";
                    break;
            }
            SalesmanDialogue();
        }
    }

    /// <summary>
    /// Hides navigation, deselects any client, and chains three Kitty messages. The first two wait
    /// for a tap, and each one's callback marks its voice-over as replayable before showing the
    /// next. The last one does not wait for a tap; 0.5 game seconds after it appears, the new
    /// village popup is shown.
    /// </summary>
    public void NewVillageKittyMessage()
    {

        SceneToolbox.SetActive(playerInfoButton, false);
        SceneToolbox.SetActive(blackBookButton.gameObject, false);
        SceneToolbox.SetActive(friendsLeaderboardButton.gameObject, false);
        SceneToolbox.SetActive(newVillageButton.transform.parent.gameObject, false);
        SceneToolbox.SetActive(backButton, false);
        ClientChosen(-1);
        // The message UI is created once and reused for all three messages.
        if(newVillageMessageUI == null)
        {
            newVillageMessageUI = KittyMessageUI.MakeDefault();
            newVillageMessageUI.position = KittyMessageScreenPosition.MiddleCenter;
        }
        
        newVillageMessageUI.tapToContinue = true;

        Top.Instance.Kitty.ShowMessage
            (
                "#kittyNewGameButton1",
                GameText.GetString("#kittyNewGameButton1"),
                KittyUIHelper.GetKittyFaceForMessageKey("#kittyNewGameButton1"),
                newVillageMessageUI,
                () =>
                {
                    Top.Instance.sceneRoot.VocalTools.AllowKittyVOToBeReplayed("#kittyNewGameButton1");
                    Top.Instance.Kitty.ShowMessage
                        (
                            "#kittyNewGameButton1a",
                            GameText.GetString("#kittyNewGameButton1a"),
                            KittyUIHelper.GetKittyFaceForMessageKey("#kittyNewGameButton1a"),
                            newVillageMessageUI,
                            () =>
                            {
                                Top.Instance.sceneRoot.VocalTools.AllowKittyVOToBeReplayed("#kittyNewGameButton1a");
                                newVillageMessageUI.tapToContinue = false;
                                Top.Instance.Kitty.ShowMessage
                                (
                                    "#kittyNewGameButtonFinal",
                                    GameText.GetString("#kittyNewGameButtonFinal"),
                                    KittyUIHelper.GetKittyFaceForMessageKey("#kittyNewGameButtonFinal"),
                                    newVillageMessageUI
                                );
                                Top.Instance.sceneRoot.VocalTools.AllowKittyVOToBeReplayed("#kittyNewGameButtonFinal");
                                CoroutineUtils.AfterGameSecondsCoroutine(0.5f, () =>
                                {
                                    SceneToolbox.SetActive(newVillagePopupRT.gameObject, true);
                                });
                        });
                });
    }

    /// <summary>
    /// Flags the new game plus notification, resets innerFlow to 0 and switches to the "Weekly
    /// Update" scene.
    /// </summary>
    public void StartNewVillage()
    {
        SceneToolbox.SetActive(newVillagePopupRT.gameObject, false);
        Top.Instance.Kitty.Hide();
        GameWorld.GameState.player.progression.notificationsRequired.newGamePlus = true;
        Top.Instance.innerFlow = 0;
        Top.Instance.ChangeScene("Weekly Update", true);
    }

    /// <summary>
    /// ShowLobby reopens the lobby, then the navigation buttons hidden by NewVillageKittyMessage
    /// are restored.
    /// </summary>
    public void CancelNewVillage()
    {
        SceneToolbox.SetActive(newVillagePopupRT.gameObject, false);
        ShowLobby();
        SceneToolbox.SetActive(playerInfoButton, true);
        SceneToolbox.SetActive(friendsLeaderboardButton.gameObject, true);
        SceneToolbox.SetActive(blackBookButton.gameObject, true);
        SceneToolbox.SetActive(newVillageButton.transform.parent.gameObject, true);
        SceneToolbox.SetActive(backButton, true);
    }

    /// <summary>
    /// Builds a sample world. Three random couples are made from one pair of parameter sets, and
    /// the first couple's character1 becomes the client. That client gets a hypnotherapy booking
    /// and the partner an office appointment at the towers this hour. The method then adds a shared
    /// bad-habit problem, neighbours and friends, three evening activities, and rebuilt schedules
    /// for all six characters.
    /// </summary>
    public void CreateTestData()
    {
        CharacterCreateParameters param1 = new CharacterCreateParameters();
        CharacterCreateParameters param2 = new CharacterCreateParameters();
        // The parameter sets are randomized once, and couple2 and couple3 are built from the same
        // two sets.
        param1.FullRandom();
        param2.FullRandom();
        CharacterCoupleMaker coupleMaker = new CharacterCoupleMaker();
        CharacterCouple couple1 = coupleMaker.GetCouple(param1, param2);

        GameWorld.GameState.client = couple1.character1;

        couple1.character1.Personality.RevealInnerType();

        CharacterRelationshipUpdater updater = new CharacterRelationshipUpdater();

        updater.MakePartners(couple1.character1, couple1.character2, GameWorld.GameTime.CurrentDateTime,
            ActivityHelper.characterScoring);

        CharacterRelationship clientToPartner = couple1.character1.Relationships.GetRelationshipWithCharacter(couple1.character2.GetCharacterID());
        CharacterRelationship partnerToClient = couple1.character2.Relationships.GetRelationshipWithCharacter(couple1.character1.GetCharacterID());

        GameWorld.GameState.couples.Add(couple1);

        GameWorld.GameState.gameSimulation.NewCoupleAddedToWorld(couple1);

        // The client's love score is set just above the Normal threshold and the partner's just
        // above VeryBad.
        couple1.character1.Relationships.SetLoveScore(Thresholds.NormalLoveScore() + 1);
        couple1.character2.Relationships.SetLoveScore(Thresholds.VeryBadLoveScore() + 1);

        PlannedEvent plannedEvent = new PlannedEvent();

        plannedEvent.clientCharacterID = couple1.character1.GetCharacterID();
        plannedEvent.locationKey = LocationHelper.kittyTowers;
        // Dated to the current time at the towers, so UpdateClientsInLobby lists this client this
        // hour. If LocationHelper's lookup returns this event, GetSpeechLineForCharacter answers
        // with "#lobbyResponse06".
        plannedEvent.eventType = PlannedEventType.Hypnotherapy;
        plannedEvent.specificDate = GameWorld.GameTime.CurrentDateTime;
        plannedEvent.otherCharacterID = couple1.character2.GetCharacterID();

        GameWorld.GameState.plannedEvents.Add(plannedEvent);

        // someone has an appt

        plannedEvent = new PlannedEvent();

        plannedEvent.clientCharacterID = couple1.character2.GetCharacterID();
        plannedEvent.locationKey = LocationHelper.kittyTowers;
        plannedEvent.eventType = PlannedEventType.OfficeAppointment;
        plannedEvent.specificDate = GameWorld.GameTime.CurrentDateTime;

        GameWorld.GameState.plannedEvents.Add(plannedEvent);

        // a potential problem

        couple1.character1.Personality.habitControl = -100f;
        couple1.character1.Personality.badHabitRevealed = true;
        couple1.character1.Personality.goodHabitRevealed = true;

        CharacterOpinion opinion = OpinionHelper.UpdateJudgementOpinion(couple1.character1, couple1.character2,
            clientToPartner, CharacterInfoCategory.BadHabit, -100f, GameWorld.GameTime.CurrentDateTime);

        // The problem is marked as shared with the player right after it is created.
        CharacterProblem badHabitProblem = couple1.character1.Relationships.problems.AddNewProblem(opinion,
            couple1.character1.Relationships.loveScore, 0, GameWorld.GameTime.CurrentDateTime);
        badHabitProblem.problemStatus = ProblemStatus.SharedWithPlayer;

        couple1.character2.Personality.guiltyPleasureRevealed[0] = true;

        opinion = OpinionHelper.UpdateJudgementOpinion(couple1.character1, couple1.character2,
            clientToPartner, CharacterInfoCategory.GuiltyPleasure1, -10f, GameWorld.GameTime.CurrentDateTime);

        couple1.character2.Personality.badHabitRevealed = true;
        couple1.character2.Personality.goodHabitRevealed = true;

        CharacterCouple couple2 = coupleMaker.GetCouple(param1, param2);
        updater.MakePartners(couple2.character1, couple2.character2, GameWorld.GameTime.CurrentDateTime,
           ActivityHelper.characterScoring);
        GameWorld.GameState.couples.Add(couple2);

        GameWorld.GameState.gameSimulation.NewCoupleAddedToWorld(couple2);

        updater.MakeAcquaintances(GameWorld.GameState, couple1.character1, couple2.character1,
            GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);

        updater.MakeAcquaintances(GameWorld.GameState, couple1.character1, couple2.character2,
            GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);

        CharacterRelationship clientToNeighbour = couple1.character1.Relationships.GetRelationshipWithCharacter(couple2.character1.GetCharacterID());

        opinion = OpinionHelper.UpdateJudgementOpinion(couple1.character1, couple2.character1,
            clientToNeighbour, CharacterInfoCategory.Hairstyle, -1f, GameWorld.GameTime.CurrentDateTime);

        CharacterCouple couple3 = coupleMaker.GetCouple(param1, param2);
        updater.MakePartners(couple3.character1, couple3.character2, GameWorld.GameTime.CurrentDateTime,
            ActivityHelper.characterScoring); ;
        GameWorld.GameState.couples.Add(couple3);
        GameWorld.GameState.gameSimulation.NewCoupleAddedToWorld(couple3);

        updater.MakeFriends(GameWorld.GameState, couple1.character1, couple3.character1,
            GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring); ;
        updater.MakeFriends(GameWorld.GameState, couple1.character1, couple3.character2,
            GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring); ;

        clientToNeighbour = couple1.character1.Relationships.GetRelationshipWithCharacter(couple3.character2.GetCharacterID());
        // Indexing hobbies[2] requires the client to have at least three hobbies.
        clientToNeighbour.successfulScheduledActivities.Add(couple1.character1.Personality.hobbies[2]);

        // lunches 

        PlannedActivity activity = new PlannedActivity();
        activity.clientCharacterID = couple1.character1.GetCharacterID();
        activity.otherCharacterID = couple2.character1.GetCharacterID();
        activity.dayOfWeek = DayOfWeek.Friday;
        activity.hour = 20;
        activity.activityType = ScheduleActivityType.Interest;
        activity.activityKey = "#activityName02";
        activity.associatedKey = couple1.character1.Personality.hobbies[0];
        couple1.character1.State.plannedActivities.Add(activity);

        activity = new PlannedActivity();
        activity.clientCharacterID = couple3.character1.GetCharacterID();
        activity.otherCharacterID = couple1.character1.GetCharacterID();
        activity.dayOfWeek = DayOfWeek.Sunday;
        activity.hour = 20;
        activity.activityType = ScheduleActivityType.Interest;
        activity.activityKey = "#activityName02";
        activity.associatedKey = couple3.character1.Personality.hobbies[0];
        couple3.character1.State.plannedActivities.Add(activity);

        activity = new PlannedActivity();
        activity.clientCharacterID = couple1.character1.GetCharacterID();
        activity.otherCharacterID = couple3.character1.GetCharacterID();
        activity.dayOfWeek = DayOfWeek.Saturday;
        activity.hour = 20;
        activity.activityType = ScheduleActivityType.Interest;
        activity.activityKey = "#activityName02";
        activity.associatedKey = couple1.character1.Personality.hobbies[1];
        couple1.character1.State.plannedActivities.Add(activity);

        ScheduleUpdater scheduleUpdater = GameWorld.GameState.gameSimulation.ScheduleUpdater;

        // The predicate accepts every activity, so all scheduled activities are removed before the
        // schedules are rebuilt.
        scheduleUpdater.RemoveActivitiesForAllCharacters((removed, character, activity1) =>
       {
           return true;
       }, -1);

        scheduleUpdater.SetupScheduleForCharacter(couple1.character1);
        scheduleUpdater.SetupScheduleForCharacter(couple1.character2);

        scheduleUpdater.SetupScheduleForCharacter(couple2.character1);
        scheduleUpdater.SetupScheduleForCharacter(couple2.character2);

        scheduleUpdater.SetupScheduleForCharacter(couple3.character1);
        scheduleUpdater.SetupScheduleForCharacter(couple3.character2);

        scheduleUpdater.FullUpdateForAllCharacters();

        // Each call adds another HourChanged handler, so calling this twice resolves each hour
        // twice.
        GameWorld.GameTime.HourChanged += (hour) =>
        {
            GameWorld.GameState.gameSimulation.ResolvePreviousHourAndPrepareNext();
        };
    }
}
