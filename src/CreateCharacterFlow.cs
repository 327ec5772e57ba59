/*
 * Runs character creation as a numbered state machine. screenNumber picks the sub-screen that
 * ScreenFlow shows, and NextScreen, LastScreen and the Jump methods change that number and call
 * ScreenFlow again; some numbers only redirect to another state. Populate or PopulateFirstRun must
 * run first, because they create the message HUD and the random question table that the quiz
 * states index. After every step, FillPlayerDetails copies the sub-screens' current values into
 * the player fields, so those fields mirror the screens. The flow ends in BackToMainMenu, which
 * hides it and hands control to onComplete or to the scene root.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text;

public class CreateCharacterFlow : KittyvilleScreenBase
{
    public GameObject background;
    public Button nextButton;
    public Button backButton;
    public Button tapButton;

    public CreateScreenName screenName;
    public CreateScreenGenderSex screenGenderSex;
    public CreateScreenBeliefs screenBeliefs;
    public CreateScreenStereotype screenStereotype;
    public CreateScreenInnerType screenInnerType;
    public CreateScreenPersonalityStart screenPersonalityStart;
    public CreateScreenPersonality createPersonality;
    public CreateScreenChoice screenChoice;

    public CreateScreenFace screenFace;
    public CreateScreenHair screenHair;
    public CreateScreenEyes screenEyes;
    public CreateScreenHeadDecor screenHeadDecor;
    public CreateScreenClothes screenClothes;
    public AppearanceProgressBar appearanceProgressBar;

    public CreateScreenAreYouSure screenAreYouSure;

    public CreateScreenIDCard createIDCard;
    public CreateScreenKittyPhone createKittyPhone;
    public CreateScreenOnline createOnline;

    private bool generateAudioSFX = false;
    /// <summary>
    /// Pool cycled by ChooseSFX. selectionSFXPlayed is the cursor into it and goes back to 0
    /// whenever the pool is reshuffled.
    /// </summary>
    private int[] selectionAudioSFX = new int[] { 1, 2, 3 };
    private int selectionSFXPlayed = 0;

    /// <summary>
    /// Current ScreenFlow state. Populate sets it to 0 and PopulateFirstRun sets it to -1 before
    /// the first ScreenFlow, so this initial value is always overwritten.
    /// </summary>
    private int screenNumber = 1;

    /// <summary>
    /// FillPlayerDetails writes the fields below from the sub-screens. For a player without
    /// completed setup, FillPlayerDetailsFirstTime first pushes them into the screens, so their
    /// initializers act as defaults.
    /// </summary>
    public string playerFirstName = string.Empty;
    public string playerSurname = string.Empty;
    public int playerBirthdayMonth = 1;
    public int playerBirthdayDay = 1;
    public int playerGender = 1;
    public int playerLikesEyes = 1;
    public int playerLikesHair = 1;

    /// <summary>
    /// One flag per quiz category, in the order active, control, intro, old, rom (see
    /// FillPlayerDetailsFirstTime). TestPersonalityAnswers writes each entry from that category's
    /// three answers.
    /// </summary>
    public bool[] playerPersonality = new bool[5];
    public Character playerCharacter;
    public int horoscopeNumber;
    public bool horoscopeBelief;
    public bool vegetarian;
    public int playerSexuality;
    public int playerStereotype;
    public int playerInnerStereotype;

    /// <summary>
    /// Both arrays are indexed [category, question] and sized 5 by 3. pQuestions holds the table
    /// row chosen for each quiz question and pAnswers the answer to it. MakePersonalityQuestions
    /// reallocates both on each Populate, so earlier answers are dropped.
    /// </summary>
    public int[,] pQuestions;
    public bool[,] pAnswers;

    private KittyMessageUI kittyMessageUI = null;
    /// <summary>
    /// Cleared when the choice screen (state 5) is shown and set when the face screen (state 8) is
    /// shown. State 14 reads it to decide where a step back from the personality start lands.
    /// </summary>
    private bool didEditCharacterDetails;

    /// <summary>
    /// Called when the create flow is complete and onComplete is non-null.
    /// </summary>
    public Action onComplete;

    void Start()
    {
    }

    /// <summary>
    /// Starts the flow at the name screen (state 0). It reuses the message HUD if one exists and
    /// picks fresh quiz questions. It also seeds the sub-screens from saved or current data before
    /// the first ScreenFlow, which reads those screens.
    /// </summary>
    public void Populate()
    {
        SceneToolbox.SetActive(gameObject, true);
        SceneToolbox.SetActive(appearanceProgressBar.gameObject, false);

        screenNumber = 0;

        if (kittyMessageUI == null)
        {
            kittyMessageUI = KittyMessageUI.MakeHUD();
            kittyMessageUI.position = KittyMessageScreenPosition.TopCenter;
        }
        
        KittyVOLoader kittyVOLoader = GetComponent<KittyVOLoader>();
        if (kittyVOLoader != null)
        {
            kittyVOLoader.LoadVO();
        }
        
        MakePersonalityQuestions();
        FillPlayerDetailsFirstTime();
        ScreenFlow();
    }

    /// <summary>
    /// Starts at state -1, which has no case in ScreenFlow. Every sub-screen is hidden, and the
    /// next NextScreen reaches the name screen at 0. Unlike Populate, it always builds a new HUD,
    /// loads no voice-over and does not seed the sub-screens.
    /// </summary>
    public void PopulateFirstRun()
    {
        SceneToolbox.SetActive(gameObject, true);
        SceneToolbox.SetActive(appearanceProgressBar.gameObject, false);

        screenNumber = -1; // Special case for first-run

        kittyMessageUI = KittyMessageUI.MakeHUD();
        kittyMessageUI.position = KittyMessageScreenPosition.TopCenter;
        
        MakePersonalityQuestions();
        ScreenFlow();
    }

    /// <summary>
    /// Hides every sub-screen, then populates and shows the one for screenNumber. States 6, 7, 13,
    /// 14 and 35 show nothing themselves; they set a new number and rerun this method, so stepping
    /// forward or back through them lands on a real screen. A number with no case leaves everything
    /// hidden.
    /// </summary>
    void ScreenFlow()
    {
        TurnOffAllScreens();

        switch (screenNumber)
        {
            // States 0 to 4 step through the name, gender/sex, beliefs, stereotype and inner type
            // screens in order.
            case 0:
                screenName.Populate();
                SceneToolbox.SetActive(screenName.gameObject, true);
                {
                    ShowKitty("#kittyNewPlayer05", false);
                }
                break;
            case 1:
                // Copies the name screen's gender first, which the likes screen reads.
                FillPlayerDetails();
                screenGenderSex.Populate();
                SceneToolbox.SetActive(screenGenderSex.gameObject, true);
                {
                    ShowKitty("#kittyNewPlayer06", false);
                }
                break;
            case 2:
                screenBeliefs.Populate();
                SceneToolbox.SetActive(screenBeliefs.gameObject, true);
                {
                    ShowKitty("#kittyNewPlayer06b", false);
                }
                break;
            case 3:
                screenStereotype.Populate();
                SceneToolbox.SetActive(screenStereotype.gameObject, true);
                {
                    ShowKitty("#kittyNewPlayer07", false);
                }
                break;
            case 4:
                // The inner type screen receives the stereotype screen's current selection, so
                // that screen must already hold a value from state 3 or from seeding.
                screenInnerType.Populate(screenStereotype.stereotypeNumber);
                SceneToolbox.SetActive(screenInnerType.gameObject, true);
                {
                    ShowKitty("#kittyNewPlayer09", false);
                }
                break;
            // TurnOffAllScreens leaves the progress bar alone, so it is hidden here. Otherwise,
            // stepping back from the face screen through state 7 would leave it visible.
            case 5:
                FillPlayerDetails();
                screenChoice.Populate();
                SceneToolbox.SetActive(screenChoice.gameObject, true);
                SceneToolbox.SetActive(appearanceProgressBar.gameObject, false);
                {
                    ShowKitty("#kittyNewPlayer14", false);
                }
                didEditCharacterDetails = false;
                break;
            // Moving forward from the choice screen (5 to 6) skips the appearance editors and goes
            // straight to the personality start at 15.
            case 6:
                JumpToPersonalityStart();
                break;
            // Reached by stepping back from the face screen (8 to 7); it returns to the choice
            // screen.
            case 7:
                JumpToChoiceScreen();
                break;
            // States 8 to 12 are the appearance editors, which light progress bar segments 0 to 4
            // in turn.
            case 8:
                screenFace.Populate();
                Top.Instance.Kitty.Hide();
                SceneToolbox.SetActive(screenFace.gameObject, true);
                SceneToolbox.SetActive(appearanceProgressBar.gameObject, true);
                appearanceProgressBar.SetSegment(0);
                didEditCharacterDetails = true;
                break;
            case 9:
                screenHair.Populate();
                SceneToolbox.SetActive(screenHair.gameObject, true);
                SceneToolbox.SetActive(appearanceProgressBar.gameObject, true);
                appearanceProgressBar.SetSegment(1);
                break;
            case 10:
                screenEyes.Populate();
                SceneToolbox.SetActive(screenEyes.gameObject, true);
                SceneToolbox.SetActive(appearanceProgressBar.gameObject, true);
                appearanceProgressBar.SetSegment(2);
                break;
            case 11:
                screenHeadDecor.Populate();
                SceneToolbox.SetActive(screenHeadDecor.gameObject, true);
                SceneToolbox.SetActive(appearanceProgressBar.gameObject, true);
                appearanceProgressBar.SetSegment(3);
                break;
            case 12:
                screenClothes.Populate();
                Top.Instance.Kitty.Hide();
                SceneToolbox.SetActive(screenClothes.gameObject, true);
                SceneToolbox.SetActive(appearanceProgressBar.gameObject, true);
                appearanceProgressBar.SetSegment(4);
                break;
            // Moving forward from clothes (12 to 13) continues to the personality start.
            case 13:
                JumpToPersonalityStart();
                break;
            // Reached by stepping back from the personality start (15 to 14). It returns to
            // clothes if the face screen was shown since the choice screen, and otherwise to the
            // choice screen.
            case 14:
                if (didEditCharacterDetails)
                {
                    JumpToFinalEditCharacterScreen();
                }
                else
                {
                    JumpToChoiceScreen();
                }
                break;
            case 15:
                screenPersonalityStart.Populate();
                SceneToolbox.SetActive(appearanceProgressBar.gameObject, false);
                SceneToolbox.SetActive(screenPersonalityStart.gameObject, true);
                ShowKitty("#kittyNewPlayer08", false);
                break;
            // States 16 to 30 are the fifteen quiz questions, with category (n - 16) / 3 and
            // question (n - 16) % 3. For example, state 23 gives 7 / 3 = category 2 and 7 % 3 =
            // question 1. ResetAll clears the bar once, at the first question.
            case 16:
                SceneToolbox.SetActive(createPersonality.gameObject, true);
                Top.Instance.Kitty.Hide();
                createPersonality.personalityBar.ResetAll();
                createPersonality.Populate(0, pQuestions[0, 0], 0);
                break;
            case 17:
                SceneToolbox.SetActive(createPersonality.gameObject, true);
                createPersonality.Populate(0, pQuestions[0, 1], 1);
                createPersonality.personalityBar.FillLights(0, 2);
                break;
            case 18:
                SceneToolbox.SetActive(createPersonality.gameObject, true);
                createPersonality.Populate(0, pQuestions[0, 2], 2);
                createPersonality.personalityBar.FillLights(0, 3);
                createPersonality.personalityBar.Reset(1);
                break;
            // The first question of each later category also scores the previous category, whose
            // three answers exist by now, and fills its icon. TestPersonalityAnswers also stores
            // that score in playerPersonality.
            case 19:
                SceneToolbox.SetActive(createPersonality.gameObject, true);
                createPersonality.Populate(1, pQuestions[1, 0], 0);
                createPersonality.personalityBar.FillIcon(0, TestPersonalityAnswers(0));
                break;
            case 20:
                SceneToolbox.SetActive(createPersonality.gameObject, true);
                createPersonality.Populate(1, pQuestions[1, 1], 1);
                createPersonality.personalityBar.FillLights(1, 2);
                break;
            case 21:
                SceneToolbox.SetActive(createPersonality.gameObject, true);
                createPersonality.Populate(1, pQuestions[1, 2], 2);
                createPersonality.personalityBar.FillLights(1, 3);
                createPersonality.personalityBar.Reset(2);
                break;
            case 22:
                SceneToolbox.SetActive(createPersonality.gameObject, true);
                createPersonality.Populate(2, pQuestions[2, 0], 0);
                createPersonality.personalityBar.FillIcon(1, TestPersonalityAnswers(1));
                break;
            case 23:
                SceneToolbox.SetActive(createPersonality.gameObject, true);
                createPersonality.Populate(2, pQuestions[2, 1], 1);
                createPersonality.personalityBar.FillLights(2, 2);
                break;
            case 24:
                SceneToolbox.SetActive(createPersonality.gameObject, true);
                createPersonality.Populate(2, pQuestions[2, 2], 2);
                createPersonality.personalityBar.FillLights(2, 3);
                createPersonality.personalityBar.Reset(3);
                break;
            case 25:
                SceneToolbox.SetActive(createPersonality.gameObject, true);
                createPersonality.Populate(3, pQuestions[3, 0], 0);
                createPersonality.personalityBar.FillIcon(2, TestPersonalityAnswers(2));
                break;
            case 26:
                SceneToolbox.SetActive(createPersonality.gameObject, true);
                createPersonality.Populate(3, pQuestions[3, 1], 1);
                createPersonality.personalityBar.FillLights(3, 2);
                break;
            case 27:
                SceneToolbox.SetActive(createPersonality.gameObject, true);
                createPersonality.Populate(3, pQuestions[3, 2], 2);
                createPersonality.personalityBar.FillLights(3, 3);
                createPersonality.personalityBar.Reset(4);
                break;
            case 28:
                SceneToolbox.SetActive(createPersonality.gameObject, true);
                createPersonality.Populate(4, pQuestions[4, 0], 0);
                createPersonality.personalityBar.FillIcon(3, TestPersonalityAnswers(3));
                break;
            case 29:
                SceneToolbox.SetActive(createPersonality.gameObject, true);
                createPersonality.Populate(4, pQuestions[4, 1], 1);
                createPersonality.personalityBar.FillLights(4, 2);
                break;
            case 30:
                SceneToolbox.SetActive(createPersonality.gameObject, true);
                createPersonality.Populate(4, pQuestions[4, 2], 2);
                createPersonality.personalityBar.FillLights(4, 3);
                Top.Instance.Kitty.Hide();
                break;
            // Category 4 has no following question, so it is scored here, on entering the summary.
            case 31:
                createPersonality.personalityBar.FillIcon(4, TestPersonalityAnswers(4));
                screenAreYouSure.Populate();
                SceneToolbox.SetActive(screenAreYouSure.gameObject, true);
                // This runs after screenAreYouSure.Populate, which turns the back button on, so
                // the button ends up hidden on this screen.
                SceneToolbox.SetActive(backButton.gameObject, false);
                {
                    ShowKitty("#kittyNewPlayer20", false);
                }
                break;
            case 32:
                SceneToolbox.SetActive(backButton.gameObject, false);
                SceneToolbox.SetActive(createIDCard.gameObject, true);
                createIDCard.Populate();

                DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("sfx_gui_profile_card_appear", 1f, null, 0.75f);

                ShowKitty("#kittyNewPlayer21", false);
                break;
            // A player who already finished initial setup leaves the flow here and skips the
            // phone, coin and online steps.
            case 33:
                if (GameWorld.GameState.player.progression.hasCompletedInitialSetup)
                {
                    BackToMainMenu();
                }
                else
                {
                    createKittyPhone.Populate();
                    SceneToolbox.SetActive(backButton.gameObject, false);
                    SceneToolbox.SetActive(createKittyPhone.gameObject, true);
                    ShowKitty("#kittyNewPlayer22", false);
                }
                break;
            case 34:
                SceneToolbox.SetActive(createKittyPhone.gameObject, true);
                SceneToolbox.SetActive(backButton.gameObject, false);
                createKittyPhone.PopulateCoins();
                ShowKitty("#kittyNewPlayer23", false);
                break;
            // Forwarding state. Stepping back from 36 reaches 35, which sends the flow to 36
            // again.
            case 35:
                screenNumber = 36;
                ScreenFlow();
                break;
            case 36:
                Top.Instance.Kitty.Hide();
                createOnline.Populate();
                break;
            // Final state: NextScreen from the online screen (36) arrives here and leaves the
            // flow.
            case 37:
                BackToMainMenu();
                break;
            default:
                break;
        }

        // Runs for every state, including forwarding states that already ran it through the
        // recursive call. As a result, the player fields reflect the screens after every step.
        FillPlayerDetails();
    }

    /// <summary>
    /// Shows the localized text for the given key using the shared HUD options. When canClick is
    /// true, a new default options object is used instead. The key serves both as the message id
    /// and as the text lookup key.
    /// </summary>
    public void ShowKitty(string hash, bool canClick)
    {
        KittyMessageUI options = kittyMessageUI;
        if(canClick){
            options = KittyMessageUI.MakeDefault();
        }
        Top.Instance.Kitty.ShowMessage(hash, GameText.GetString(hash), "positive", options);
        Top.Instance.Kitty.SetScale(0.9f);
    }

    private void OnMessageFinished(string hash)
    {
        Debug.Log("needs to be fixed");
    }

    /// <summary>
    /// Copies the sub-screens' values into the player fields and never the reverse. Beliefs are
    /// stored on the screen as integers and become true only when they equal exactly 1.
    /// </summary>
    private void FillPlayerDetails()
    {
        playerFirstName = screenName.firstName;
        playerSurname = screenName.lastName;
        playerBirthdayMonth = screenName.dateMonth;
        playerBirthdayDay = screenName.dateDay;
        horoscopeNumber = screenName.horoscopeNumber;
        playerGender = screenName.gender;
        playerSexuality = screenGenderSex.sexuality;

        playerStereotype = screenStereotype.stereotypeNumber;
        playerInnerStereotype = screenInnerType.innerTypeNumber;
        playerLikesEyes = screenGenderSex.likeEyeColour;
        playerLikesHair = screenGenderSex.likeHairColour;

        horoscopeBelief = screenBeliefs.horoscopeBelief == 1;
        vegetarian = screenBeliefs.vegetarian == 1;
    }

    /// <summary>
    /// If the player has completed initial setup, loads the saved names and avatar into the
    /// sub-screens and into playerPersonality. Otherwise it pushes the flow's own player fields
    /// into the screens. In both cases it ends with FillPlayerDetails, so the fields then match the
    /// seeded screens.
    /// </summary>
    private void FillPlayerDetailsFirstTime()
    {
        if (GameWorld.GameState.player.progression.hasCompletedInitialSetup)
        {
            Character character = GameWorld.GameState.player.avatar;

            screenName.firstName = GameWorld.GameState.player.firstName;
            screenName.lastName = GameWorld.GameState.player.lastName;
            screenName.dateMonth = character.birthdayMonth;
            screenName.dateDay = character.birthdayDay;
            screenName.horoscopeNumber = character.horoscopeNumber;
            
            screenName.gender = character.genderNumber;
            screenGenderSex.sexuality = character.sexualityNumber;

            screenStereotype.stereotypeNumber = character.outerTypeNumber;
            screenInnerType.innerTypeNumber = character.innerTypeNumber;

            // The beliefs screen stores these flags as 1 or 0, which is what the == 1 test in
            // FillPlayerDetails expects.
            screenBeliefs.vegetarian = character.Personality.isVegetarian ? 1 : 0;
            screenBeliefs.horoscopeBelief = character.Personality.horoscopeBelief ? 1 : 0;

            playerPersonality[0] = character.Personality.pActive;
            playerPersonality[1] = character.Personality.pControl;
            playerPersonality[2] = character.Personality.pIntro;
            playerPersonality[3] = character.Personality.pOld;
            playerPersonality[4] = character.Personality.pRom;

            playerLikesEyes = character.Personality.eyeColourPreference;
            playerLikesHair = character.Personality.hairColourPreference;
            screenGenderSex.likeEyeColour = playerLikesEyes;
            screenGenderSex.likeHairColour = playerLikesHair;
        }
        else
        {
            // The current field values, which are the initializers on first use, become the screen
            // values. The beliefs screen is only read back, never written.
            screenName.firstName = playerFirstName;
            screenName.lastName = playerSurname;
            screenName.dateMonth = playerBirthdayMonth;
            screenName.dateDay = playerBirthdayDay;
            screenName.horoscopeNumber = horoscopeNumber;

            screenName.gender = playerGender;
            screenGenderSex.sexuality = playerSexuality;

            screenStereotype.stereotypeNumber = playerStereotype;
            screenInnerType.innerTypeNumber = playerInnerStereotype;

            screenGenderSex.likeEyeColour = playerLikesEyes;
            screenGenderSex.likeHairColour = playerLikesHair;

            horoscopeBelief = screenBeliefs.horoscopeBelief == 1;
            vegetarian = screenBeliefs.vegetarian == 1;
        }

        FillPlayerDetails();
    }

    public void JumpToChoiceScreen()
    {
        screenNumber = 5;
        ScreenFlow();
    }

    /// <summary>
    /// Enters the appearance editors at the face screen, which sets didEditCharacterDetails.
    /// </summary>
    public void JumpToEditCharacterScreen()
    {
        screenNumber = 8;
        ScreenFlow();
        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("gui_continue_default", volumePercentage: 1f);
    }

    /// <summary>
    /// Goes to the clothes screen (12), the last appearance editor. State 14 uses this when the
    /// editors were visited.
    /// </summary>
    public void JumpToFinalEditCharacterScreen()
    {
        screenNumber = 12;
        ScreenFlow();
    }

    /// <summary>
    /// Goes straight to the summary at 31. Only category 4's answers are overwritten, so categories
    /// 0 to 3 keep whatever TestPersonalityAnswers last stored in playerPersonality.
    /// </summary>
    public void JumpToAreYouSureScreen()
    {
        screenNumber = 31;
        // The summary scores the quiz's last category from its answers: the skipped ones are the kept trait.
        pAnswers[4, 0] = pAnswers[4, 1] = pAnswers[4, 2] = playerPersonality[4];
        ScreenFlow();
        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("gui_continue_default", volumePercentage: 1f);
    }

    public void JumpToEnd()
    {
        screenNumber = 37;
        ScreenFlow();
    }

    public void JumpToPersonalityStart()
    {
        screenNumber = 15;
        ScreenFlow();
    }

    /// <summary>
    /// Sets any state number directly and plays the default continue sound. The argument is not
    /// range-checked, so a number with no case leaves all screens hidden.
    /// </summary>
    public void JumpToAppearanceScreen(int screen)
    {
        screenNumber = screen;
        ScreenFlow();
        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("gui_continue_default", volumePercentage: 1f);
    }

    public void GenerateCharacterSFX()
    {
        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("sfx_gui_generate_character", volumePercentage: 1f);
    }

    public void MakeSelectionSFX()
    {
        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("gui_make_selection", volumePercentage: 1f);
    }

    /// <summary>
    /// Returns the next pool entry and reshuffles once the cursor passes the end. With distinct
    /// entries, two calls in a row never return the same value. Example with {1, 2, 3} and cursor
    /// 0: sfx = 1, the cursor moves to 1, entry 2 differs from 1, so 2 is returned.
    /// </summary>
    private int ChooseSFX()
    {
        int sfx = selectionAudioSFX[selectionSFXPlayed];

        selectionSFXPlayed++;
        if (selectionSFXPlayed > (selectionAudioSFX.Length - 1))
        {
            ToolBox.Shuffle(selectionAudioSFX);
            selectionSFXPlayed = 0;
        }

        // After a reshuffle, the new first entry can equal the value just returned; the recursion
        // then steps one entry further.
        if (selectionAudioSFX[selectionSFXPlayed] == sfx)
        {
            return ChooseSFX();
        }
        else
        {
            return selectionAudioSFX[selectionSFXPlayed];
        }
    }

    /// <summary>
    /// Plays a sound chosen by the state being left, then advances one state. Leaving any state
    /// from 15 to 30 (personality start and questions) plays the question sound. Leaving 33, the
    /// phone screen, plays the money sound because 34 shows the coins.
    /// </summary>
    public void NextScreen()
    {
        //based on screennum 
        if (screenNumber > 14 && screenNumber < 31)
        {
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("sfx_gui_continue_profile_question", volumePercentage: 1f);
        }
        else if(screenNumber == 33)
        {
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("sfx_add_money", volumePercentage: 1f);
        }
        else
        {
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("gui_continue_default", volumePercentage: 1f);
        }

        screenNumber++;
        ScreenFlow();
    }

    /// <summary>
    /// Advances one state without a sound, for callers that play their own, such as
    /// CreateScreenAreYouSure.Continue.
    /// </summary>
    public void NextScreenNoSFX()
    {
        screenNumber++;
        ScreenFlow();
    }

    /// <summary>
    /// Steps back one state. Forwarding states such as 7, 14 and 35 redirect the step to a real
    /// screen.
    /// </summary>
    public void LastScreen()
    {
        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("gui_back_generic", volumePercentage: 1f);

        screenNumber--;
        ScreenFlow();
    }

    /// <summary>
    /// Leaves the flow from state 33 or 37. The avatar upload starts before the flow object is
    /// deactivated. When onComplete is assigned, it replaces SceneRoot.MoveFlowBack rather than
    /// running alongside it.
    /// </summary>
    private void BackToMainMenu()
    {
        if(GameWorld.GameState.player.onlineOptIn == true){
            Top.Instance.Online.UploadPlayerAvatar(GameWorld.GameState.player);
        }
        
        SceneToolbox.SetActive(gameObject, false);

        Top.Instance.Kitty.Hide();
        
        if(onComplete != null){
            onComplete();
        }else{
            SceneRoot.MoveFlowBack();
        }
    }

    /// <summary>
    /// Hides the tap button and every sub-screen, and shows the background. The next and back
    /// buttons and the progress bar are left untouched, so states that need them hidden or shown
    /// set them explicitly.
    /// </summary>
    public void TurnOffAllScreens()
    {
        SceneToolbox.SetActive(tapButton.gameObject, false);
        SceneToolbox.SetActive(background, true);
        SceneToolbox.SetActive(screenName.gameObject, false);
        SceneToolbox.SetActive(screenGenderSex.gameObject, false);
        SceneToolbox.SetActive(screenBeliefs.gameObject, false);
        SceneToolbox.SetActive(screenStereotype.gameObject, false);
        SceneToolbox.SetActive(screenInnerType.gameObject, false);
        SceneToolbox.SetActive(screenChoice.gameObject, false);
        SceneToolbox.SetActive(screenFace.gameObject, false);
        SceneToolbox.SetActive(screenHair.gameObject, false);
        SceneToolbox.SetActive(screenEyes.gameObject, false);
        SceneToolbox.SetActive(screenHeadDecor.gameObject, false);
        SceneToolbox.SetActive(screenClothes.gameObject, false);
        SceneToolbox.SetActive(screenAreYouSure.gameObject, false);
        SceneToolbox.SetActive(screenPersonalityStart.gameObject, false);
        SceneToolbox.SetActive(createPersonality.gameObject, false);
        SceneToolbox.SetActive(createIDCard.gameObject, false);
        SceneToolbox.SetActive(createKittyPhone.gameObject, false);
        SceneToolbox.SetActive(createOnline.gameObject, false);
    }

    /// <summary>
    /// Picks three distinct question rows per category from that category's table. Each pick is
    /// checked only against the rows already chosen for its category. Slots not yet filled are
    /// still 0 and picks start at row 1, so empty slots never cause a clash.
    /// </summary>
    private void MakePersonalityQuestions()
    {
        pQuestions = new int[5, 3];
        pAnswers = new bool[5, 3];

        //categories
        for (var i = 0; i < 5; i++)
        {
            //questions
            for (var a = 0; a < 3; a++)
            {
                pQuestions[i, a] = PersonalityQuestion(i, pQuestions);
            }
        }
    }

    /// <summary>
    /// Majority vote over the three answers: TTT, FTT, TFT and TTF give true, and one or zero trues
    /// give false. The result is also stored as the category's trait.
    /// </summary>
    private bool TestPersonalityAnswers(int category)
    {
        var result = false;

        if (pAnswers[category,0] == true && pAnswers[category, 1] == true && pAnswers[category, 2] == true)
        {
            result = true;
        }
        else if (pAnswers[category, 0] == false && pAnswers[category, 1] == true && pAnswers[category, 2] == true)
        {
            result = true;
        }
        else if (pAnswers[category, 0] == true && pAnswers[category, 1] == false && pAnswers[category, 2] == true)
        {
            result = true;
        }
        else if (pAnswers[category, 0] == true && pAnswers[category, 1] == true && pAnswers[category, 2] == false)
        {
            result = true;
        }
        else
        {
            result = false;
        }
        playerPersonality[category] = result;

        return result;
    }

    /// <summary>
    /// Draws a random row from the category's table and redraws until it differs from every row
    /// already chosen for that category. With int bounds, Random.Range excludes the upper bound, so
    /// rows 1 to Length - 1 can be drawn and row 0 never can. A table needs at least four rows for
    /// three distinct picks to exist.
    /// </summary>
    private int PersonalityQuestion(int personalityCategory, int[,] previousQuestions)
    {
        int UUID = 0;
        bool isPrevious = false;

        SpreadsheetTable ssTable;

        switch (personalityCategory)
        {
            case 0:
                ssTable = SpreadsheetDatabase.Instance.GetTable("active_relaxed_questions");
                UUID = UnityEngine.Random.Range(1, ssTable.arrayData.Length);
                break;
            case 1:
                ssTable = SpreadsheetDatabase.Instance.GetTable("controlled_carefree_questions");
                UUID = UnityEngine.Random.Range(1, ssTable.arrayData.Length);
                break;
            case 2:
                ssTable = SpreadsheetDatabase.Instance.GetTable("introvert_extrovert_questions");
                UUID = UnityEngine.Random.Range(1, ssTable.arrayData.Length);
                break;
            case 3:
                ssTable = SpreadsheetDatabase.Instance.GetTable("oldschool_newschool_questions");
                UUID = UnityEngine.Random.Range(1, ssTable.arrayData.Length);
                break;
            case 4:
                ssTable = SpreadsheetDatabase.Instance.GetTable("romantic_spicy_questions");
                UUID = UnityEngine.Random.Range(1, ssTable.arrayData.Length);
                break;
            default:
                Debug.LogWarning("Error with Personality Category: " + personalityCategory);
                break;
        }

        //make sure the question hasn't already been set for this category
        for (var i = 0; i < 3; i++)
        {
            if (UUID == previousQuestions[personalityCategory, i])
            {
                isPrevious = true;
            }
        }

        // Each redraw is an independent draw, so the recursion depth is random; it stops once an
        // unused row comes up.
        if (isPrevious == true)
        {
            return (PersonalityQuestion(personalityCategory, previousQuestions));
        }
        else
        {
            return (UUID);
        }
    }
}
