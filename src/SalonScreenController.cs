/*
 * Runs the salon screens: a home screen with hair colour, hairstyle, facial and outfit entries,
 * sub-screens for styles, colours and confirmation, a pop-out partner bio, paid stylist unlocks
 * and Kitty fashion tips. Populate must run first because it sets the character being edited, and
 * most navigation methods call HideAll before showing one screen. In normal mode the real client
 * is edited and choices go through the confirm screen. In planning-event mode a deep-copied
 * mannequin is edited instead. Each applied style records a cost and a changed flag in slots 0 to
 * 3, and GoToHomeScreen shows the summed price, a buy button and per-style remove buttons. Results
 * reach the owner through the Action and Func fields.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SalonScreenController : MonoBehaviour
{
    /// <summary>
    /// Callbacks set by the owning code: outfit confirmed after a successful purchase, back
    /// pressed, a style applied or removed in planning mode, and exit, where onExit returning true
    /// stops the return to Kittyville.
    /// </summary>
    public Action<Character> onOutfitConfirmed;
    public Action onCancelled;
    public Action<Character, AppearanceStyle> onConfirmStyleChange;
    public Action<Character, AppearanceStyle> onRemoveStyleChange;
    public Func<bool> onExit;

    public CharacterVisuals clientVisuals;
    public CharacterVisuals mannequinVisuals;

    public RectTransform homeScreenRT;
    public SalonStylesScreen stylesScreen;
    public SalonColouristScreen colouristScreen;
    public SalonConfirmScreen confirmScreen;

    KittyMessageUI kittyMessageUI;
    PlannedEvent salonEvent;
    public bool isPlanningEvent;
    /// <summary>
    /// The character being edited: the global client in normal mode, or a deep copy in planning
    /// mode, so planning edits land on the copy.
    /// </summary>
    Character client;
    CharacterAppearance otherAppearance;
    /// <summary>
    /// Per-style slots, 0 hair colour, 1 hairstyle, 2 facial, 3 outfit, as used by the Remove
    /// methods and GoToHomeScreen; ConfirmStyleChange indexes them by (int)style, so the
    /// AppearanceStyle values must line up with these slots.
    /// </summary>
    int[] outfitCosts = new int[4];
    bool[] appearanceChanged = new bool[4];

    public GameObject exitButton;
    public GameObject backButton;
    public GameObject buyButton;
    public TMPro.TextMeshProUGUI outfitCostText;
    public TMPro.TextMeshProUGUI plannedEventText;

    public GameObject bioOnScreen;
    public GameObject bioOffScreen;
    public GameObject bioLayout;
    /// <summary>
    /// True while the bio panel sits under its on-screen anchor; ToggleBio inverts it through
    /// ShowBio.
    /// </summary>
    bool poppedOut;
    public GameObject popOutTab;
    public GameObject popOutLabel;
    public GameObject popOutCloseImage;

    // Bio
    public UICharacterVisuals bioPartnerVisuals;
    public UIBio bioPartnerBio;
    public UIBioTypeReveal bioTypeReveal;
    public UIMoodRelationshipBar bioRelationshipBar;

    // Tips
    public GameObject hairColourSpacingImage;
    public GameObject hairstyleTipButton;
    public GameObject facialTipButton;
    public GameObject outfitTipButton;

    /// <summary>
    /// Must hold at least four entries, one per cost slot, since GoToHomeScreen indexes 0 to 3.
    /// </summary>
    public GameObject[] removeStyleButtons;

    /// <summary>
    /// Hair colour of the mannequin clone when Populate ran, restored by RemoveHairColour.
    /// </summary>
    int initialHairColour;

    public SalonItemButton hairStyleButton;
    public SalonItemButton facialButton;
    public SalonItemButton outfitButton;
    public QuestionBox questionBox;
    public TMPro.TextMeshProUGUI[] facialButtonTextArray;
    public UIImage[] facialButtonImageArray;
    public UIImage facialImage;
    public UIImage facialUnlockImage;

    /// <summary>
    /// Stereotype ids for the current Kitty tip, filled by PrepareFashionTip and read straight
    /// after by ShowKittyFashionTip.
    /// </summary>
    BetterList<int> fashionTipTypeList = new BetterList<int>();

    //*********************************************************************************
    // Populate
    //*********************************************************************************
    public void Populate(Character character = null, CharacterAppearance otherAppearance = null, bool isPlanningEvent = false, string planningEventText = "")
    {
        // With no global client at all, a random test couple is made so the salon still has a
        // client and partner to show.
        if (GameWorld.GameState.client == null)
        {
            CreateTestData();
        }

        // A fresh centered message layout is made on each call and reused by the three advice
        // methods.
        kittyMessageUI = KittyMessageUI.MakeDefault();
        kittyMessageUI.position = KittyMessageScreenPosition.MiddleCenter;

        // Partner and planned-event lookups below still use GameState.client, whatever character
        // is passed here.
        client = character;

        if (client == null)
        {
            client = GameWorld.GameState.client;
        }

        this.otherAppearance = otherAppearance;
        // Returns before any UI setup when neither a character nor a global client exists;
        // otherAppearance is already stored by then.
        if (client == null)
        {
            return;
        }

        for (int index = 0; index < facialButtonTextArray.Length; index++)
        {
            // genderNumber 0 labels every facial button Facial Hair; any other value shows Make
            // Up.
            if (client.genderNumber == 0)
            {
                facialButtonTextArray[index].text = GameText.Hardcoded("Facial Hair");

                facialButtonImageArray[index].ChangeSprite("facialhair_icon");
            }
            else
            {
                facialButtonTextArray[index].text = GameText.Hardcoded("Make Up");
                facialButtonImageArray[index].ChangeSprite("makeup_icon");
            }
            facialButtonImageArray[index].SetNativeSize();
        }

        this.isPlanningEvent = isPlanningEvent;
        if (isPlanningEvent == true)
        {
            plannedEventText.text = planningEventText;

            // Clone it so the mannequin is not the client.
            client = Cloner.DeepCopy(client);

            // The real client's model is hidden and only the mannequin is shown; tip buttons and
            // the hair colour spacer stay hidden until a style is applied.
            SceneToolbox.SetActive(clientVisuals.gameObject, false);
            SceneToolbox.SetActive(hairstyleTipButton, false);
            SceneToolbox.SetActive(facialTipButton, false);
            SceneToolbox.SetActive(outfitTipButton, false);
            SceneToolbox.SetActive(hairColourSpacingImage, false);

            // Captured from the clone so RemoveHairColour can put the mannequin's hair colour back
            // to its value on entry.
            initialHairColour = client.Appearance.colour_hair;
        }
        else
        {
            // Normal mode shows the client's own model, so the mannequin is hidden.
            SceneToolbox.SetActive(mannequinVisuals.gameObject, false);
        }

        // Runs after the clone is made in planning mode, so the mannequin is built from the copy.
        UpdateCharacterVisuals(false);

        // Costs and appearanceChanged reset on every Populate, so remove buttons start hidden.
        for (int index = 0; index < outfitCosts.Length; index++)
        {
            outfitCosts[index] = 0;
            appearanceChanged[index] = false;
        }

        // Display the other character
        Character otherCharacter = GameWorld.GameState.GetCharacterByID(GameWorld.GameState.client.Relationships.partnerID);
        // The bio, type reveal and relationship bar all show the global client's partner.
        bioPartnerVisuals.character = otherCharacter;
        bioPartnerVisuals.GenerateCharacter();
        bioPartnerBio.Populate(otherCharacter);
        bioTypeReveal.Populate(otherCharacter);
        bioRelationshipBar.Init(otherCharacter);
        UIBioTabs bioTabs = bioPartnerBio.GetComponent<UIBioTabs>();
        // The handler keeps the comparison view in sync on each tab change; ChangeTab(0, true)
        // then opens the first tab.
        bioTabs.TabChangedEvent += BioTabsOnTabChangedEvent;
        bioTabs.ChangeTab(0, true);

        // Clear the event
        this.salonEvent = null;

        // A planned Salon event for the global client at the salon building at the current time is
        // consumed here.
        Building salonBuilding = GameWorld.GameState.GetBuilding(LocationHelper.salon);
        if (salonBuilding != null)
        {
            BetterList<PlannedEvent> events = LocationHelper.PlannedEventsForCharacterAtLocationAndCurrentTime(GameWorld.GameState.client, salonBuilding);
            // The loop does not break, so with several Salon events the last one in the list wins.
            for (int index = 0; index < events.size; index++)
            {
                PlannedEvent curEvent = events[index];
                if (curEvent.eventType == PlannedEventType.Salon)
                {
                    this.salonEvent = curEvent;
                }
            }

            // Remove any problems
            if (salonEvent != null)
            {
                Character salonEventCharacter = GameWorld.GameState.GetCharacterByID(salonEvent.otherCharacterID);
                if (salonEventCharacter != null)
                {
                    // Tells the event's problem that the salon was used, passing the other
                    // character's love score, its relationship level with the edited character and
                    // the current time.
                    CharacterProblem problem = salonEventCharacter.Relationships.problems.GetProblemByID(this.salonEvent.problemID);
                    if (problem != null)
                    {
                        CharacterRelationship relationship = salonEventCharacter.Relationships.GetRelationshipWithCharacter(client.GetCharacterID());
                        problem.ActionTaken(CharacterProblem.ProblemActionType.SalonUsed, salonEventCharacter.Relationships.loveScore, relationship.level, GameWorld.GameTime.CurrentDateTime);
                    }
                }
                // Removed once handled, whether or not its character or problem still exists, so a
                // Salon event is consumed only once.
                GameWorld.GameState.plannedEvents.Remove(salonEvent);
            }
        }

        GoToHomeScreen();
    }

    //*********************************************************************************
    // BioTabsOnTabChangedEvent
    //*********************************************************************************
    void BioTabsOnTabChangedEvent(UIBioTabs bioTabs, int tabIndex)
    {
        // Shows the chosen page and refreshes the comparison between the partner and the global
        // client.
        bioPartnerBio.ShowPage(tabIndex);
        bioPartnerBio.UpdateComparisonUI(GameWorld.GameState.GetCharacterByID(GameWorld.GameState.client.Relationships.partnerID), GameWorld.GameState.client);
    }

    //*********************************************************************************
    // GoToHomeScreen
    //*********************************************************************************
    public void GoToHomeScreen()
    {
        // Everything is hidden first; the rest of this method turns back on exactly what the home
        // screen needs in the current mode.
        HideAll();

        if (isPlanningEvent == false)
        {
            SceneToolbox.SetActive(buyButton, false);
            SceneToolbox.SetActive(backButton, false);
            SceneToolbox.SetActive(exitButton, true);
            SceneToolbox.SetActive(plannedEventText.gameObject, false);
            SceneToolbox.SetActive(bioLayout, true);
        }
        else
        {
            SceneToolbox.SetActive(bioLayout, true);
            SceneToolbox.SetActive(plannedEventText.gameObject, true);
            SceneToolbox.SetActive(exitButton, false);
            SceneToolbox.SetActive(backButton, true);
            // Buy appears only when the summed planning cost is positive: slots 50, 0, 0, 120 show
            // 170 on the button, while all zero slots keep it hidden.
            int cost = GetOutfitCost();
            if (cost > 0)
            {
                SceneToolbox.SetActive(buyButton, true);
                outfitCostText.text = string.Empty + cost;
            }
            else
            {
                SceneToolbox.SetActive(buyButton, false);
            }

            // Remove style buttons
            for (int index = 0; index < 4; index++)
            {
                // Each remove button mirrors its slot's changed flag, so only styles applied in
                // this planning session can be undone.
                SceneToolbox.SetActive(removeStyleButtons[index], appearanceChanged[index]);
            }

            // Tip buttons and the hair colour spacer follow the same flags, so their home screen
            // visibility depends on the flags alone.
            SceneToolbox.SetActive(hairColourSpacingImage, appearanceChanged[0]);
            SceneToolbox.SetActive(hairstyleTipButton, appearanceChanged[1]);
            SceneToolbox.SetActive(facialTipButton, appearanceChanged[2]);
            SceneToolbox.SetActive(outfitTipButton, appearanceChanged[3]);
        }

        // A button is locked unless its salonUnlocks slot is set or the debug unlock-everything
        // flag is on; the shown price comes from the matching cost key. Slots: 0 hairstyle, 1
        // facial hair, 2 make-up, 3 outfit.
        hairStyleButton.SetLocked(!GameWorld.GameState.player.progression.salonUnlocks[0] && !GameDebug.unlockEverything, (int)PriceHelper.GetPrice("#cost_salon_unlock_hairstyle"));
        // genderNumber 0 uses the facial-hair slot and price; any other value uses make-up.
        if (this.client.genderNumber == 0)
        {
            this.facialButton.SetLocked(!GameWorld.GameState.player.progression.salonUnlocks[1] && !GameDebug.unlockEverything, (int)PriceHelper.GetPrice("#cost_salon_unlock_facial"));
        }
        else
        {
            this.facialButton.SetLocked(!GameWorld.GameState.player.progression.salonUnlocks[2] && !GameDebug.unlockEverything, (int)PriceHelper.GetPrice("#cost_salon_unlock_makeup"));
        }
        this.outfitButton.SetLocked(!GameWorld.GameState.player.progression.salonUnlocks[3] && !GameDebug.unlockEverything, (int)PriceHelper.GetPrice("#cost_salon_unlock_outfit"));

        // The bio is collapsed each time the home screen opens, after its layout was reactivated
        // above.
        ShowBio(false);

        SceneToolbox.SetActive(homeScreenRT.gameObject, true);

    }

    //*********************************************************************************
    // OnBackButtonPressed
    //*********************************************************************************
    public void OnBackButtonPressed()
    {
        // Back does nothing itself; the owner handles cancelling through onCancelled.
        if (onCancelled != null)
        {
            onCancelled.Invoke();
        }
    }

    //*********************************************************************************
    // OnBuyButtonPressed
    //*********************************************************************************
    public void OnBuyButtonPressed()
    {
        // The total is cast to uint for the purchase; onOutfitConfirmed receives the edited
        // character, the clone in planning mode, only when the purchase succeeds.
        if (Top.Instance.TryToMakePurchase((uint)GetOutfitCost()))
        {
            if (onOutfitConfirmed != null)
            {
                onOutfitConfirmed.Invoke(client);
            }
        }
    }

    //*********************************************************************************
    // ToggleBio
    //*********************************************************************************
    public void ToggleBio()
    {
        ShowBio(!poppedOut);
    }

    //*********************************************************************************
    // ShowBio
    //*********************************************************************************
    public void ShowBio(bool show)
    {
        // Stored first so the next ToggleBio call inverts the current state.
        this.poppedOut = show;

        if (poppedOut)
        {
            // Moves the bio under the on-screen anchor, shows the close image at normal scale and
            // hides the pop-out tab and label.
            SceneToolbox.SetParent(this.bioLayout, this.bioOnScreen, false);
            SceneToolbox.SetActive(popOutCloseImage, true);
            this.popOutCloseImage.transform.localScale = new Vector3(1, 1, 1);

            SceneToolbox.SetActive(popOutTab, false);
            SceneToolbox.SetActive(popOutLabel, false);
        }
        else
        {
            SceneToolbox.SetParent(this.bioLayout, this.bioOffScreen, false);
            SceneToolbox.SetActive(popOutCloseImage, true);
            // A negative x scale mirrors the same close image so it faces the other way while the
            // panel is tucked away.
            this.popOutCloseImage.transform.localScale = new Vector3(-1, 1, 1);
            SceneToolbox.SetActive(popOutTab, true);
            SceneToolbox.SetActive(popOutLabel, true);
        }
    }

    //*********************************************************************************
    // GetOutfitCost
    //*********************************************************************************
    int GetOutfitCost()
    {
        // Sums all four slots; removed or never-applied styles contribute zero.
        int cost = 0;
        for (int index = 0; index < outfitCosts.Length; index++)
        {
            cost += outfitCosts[index];
        }
        return cost;
    }

    //*********************************************************************************
    // Style confirm
    //*********************************************************************************
    public void ConfirmStyleChange(RectTransform previousScreenRT, Character cloneCharacter, int cost, AppearanceStyle style)
    {
        // Normal mode hands the change and its cost to the confirm screen; nothing is recorded in
        // the cost slots here.
        if (isPlanningEvent == false)
        {
            confirmScreen.Populate(previousScreenRT, cloneCharacter, cost, style);
        }
        else
        {
            switch (style)
            {
                case AppearanceStyle.Haircolour:
                    SceneToolbox.SetActive(hairColourSpacingImage, true);
                    break;
                case AppearanceStyle.Facial:
                    SceneToolbox.SetActive(facialTipButton, true);
                    break;
                case AppearanceStyle.Hairstyle:
                    SceneToolbox.SetActive(hairstyleTipButton, true);
                    break;
                case AppearanceStyle.Outfit:
                    SceneToolbox.SetActive(outfitTipButton, true);
                    break;
            }

            // None records nothing. An outfit at cost 120 puts 120 in the outfit slot; a second
            // outfit at 80 overwrites it to 80, so each style counts once in the total.
            if (style != AppearanceStyle.None)
            {
                this.outfitCosts[(int)style] = cost;
                appearanceChanged[(int)style] = true;
            }

            // The clone's appearance is deep-copied into the edited character, which in planning
            // mode is the mannequin copy, not the real client.
            CharacterAppearance characterAppearance = client.Appearance;
            Cloner.DeepCopy(cloneCharacter.Appearance, ref characterAppearance);

            // Visuals are rebuilt before GoToHomeScreen recomputes the buy price and buttons, and
            // only then is the owner notified with the clone.
            UpdateCharacterVisuals(true);

            GoToHomeScreen();

            if (onConfirmStyleChange != null)
            {
                onConfirmStyleChange.Invoke(cloneCharacter, style);
            }
        }
    }

    //*********************************************************************************
    // UpdateCharacterVisuals
    //*********************************************************************************
    public void UpdateCharacterVisuals(bool playHappyAnimation)
    {
        // Uses the client model in normal mode and the mannequin in planning mode, matching which
        // one Populate left active.
        CharacterVisuals visuals = (isPlanningEvent == false) ? clientVisuals : mannequinVisuals;
        visuals.character = client;
        visuals.GenerateCharacter();

        ConversationCharacter conversationCharacter = visuals.GetComponent<ConversationCharacter>();

        if (isPlanningEvent == false)
        {
            // The client faces the player and may play a happy reaction; the mannequin instead
            // gets the mannequin look and stops animating.
            conversationCharacter.Animator.IdleAtPlayer(true);

            if (playHappyAnimation)
            {
                conversationCharacter.Anim.Animation.Play("characterAnim_happyPlayer02");
            }
        }
        else
        {
            visuals.MakeMannequin();
            conversationCharacter.Animator.SetAnimate(false);
        }
    }

    //*********************************************************************************
    // ShowHairColourOptions
    //*********************************************************************************
    public void ShowHairColourOptions()
    {
        // The parameterless overloads pass the edited character, so in planning mode the
        // sub-screens work on the mannequin copy.
        ShowHairColourOptions(client);
    }

    //*********************************************************************************
    // ShowHairColourOptions
    //*********************************************************************************
    public void ShowHairColourOptions(Character character)
    {
        // Each options method clears all screens with HideAll before handing the character and
        // mode to the sub-screen's Populate.
        HideAll();
        colouristScreen.Populate(character, isPlanningEvent);
    }

    //*********************************************************************************
    // ShowHairstyleOptions
    //*********************************************************************************
    public void ShowHairstyleOptions()
    {
        ShowHairstyleOptions(client);
    }

    //*********************************************************************************
    // ShowHairstyleOptions
    //*********************************************************************************
    public void ShowHairstyleOptions(Character character)
    {
        HideAll();
        // Style screens also receive the otherAppearance stored by Populate; the colourist screen
        // does not.
        stylesScreen.Populate(AppearanceStyle.Hairstyle, character, isPlanningEvent, otherAppearance);
    }

    //*********************************************************************************
    // ShowFacialStyleOptions
    //*********************************************************************************
    public void ShowFacialStyleOptions()
    {
        ShowFacialStyleOptions(client);
    }

    //*********************************************************************************
    // ShowFacialStyleOptions
    //*********************************************************************************
    public void ShowFacialStyleOptions(Character character)
    {
        HideAll();
        stylesScreen.Populate(AppearanceStyle.Facial, character, isPlanningEvent, otherAppearance);
    }

    //*********************************************************************************
    // ShowClothesStyleOptions
    //*********************************************************************************
    public void ShowClothesStyleOptions()
    {
        ShowClothesStyleOptions(client);
    }

    //*********************************************************************************
    // ShowClothesStyleOptions
    //*********************************************************************************
    public void ShowClothesStyleOptions(Character character)
    {
        HideAll();
        stylesScreen.Populate(AppearanceStyle.Outfit, character, isPlanningEvent, otherAppearance);
    }

    //*********************************************************************************
    // RemoveHairColour
    //*********************************************************************************
    public void RemoveHairColour()
    {
        // Undoes a planning hair-colour change by restoring the colour captured in Populate and
        // zeroing slot 0, then notifies the owner and rebuilds the home screen.
        client.Appearance.colour_hair = initialHairColour;
        appearanceChanged[0] = false;
        outfitCosts[0] = 0;

        if (onRemoveStyleChange != null)
        {
            onRemoveStyleChange(client, AppearanceStyle.Haircolour);
        }
        GoToHomeScreen();
    }

    //*********************************************************************************
    // RemoveHairstyle
    //*********************************************************************************
    public void RemoveHairstyle()
    {
        // The mannequin hairstyle reset runs first and the real client's hairstyle is then copied
        // over it, so the hairstyle field ends up matching the client.
        client.Appearance.MakeMannequinHairstyle();
        client.Appearance.hairstyle = GameWorld.GameState.client.Appearance.hairstyle;
        appearanceChanged[1] = false;
        outfitCosts[1] = 0;

        if (onRemoveStyleChange != null)
        {
            onRemoveStyleChange(client, AppearanceStyle.Hairstyle);
        }
        GoToHomeScreen();
    }

    //*********************************************************************************
    // RemoveFacialStyle
    //*********************************************************************************
    public void RemoveFacialStyle()
    {
        // Facial and outfit removals reset those parts to mannequin defaults rather than to the
        // client's own look.
        client.Appearance.MakeMannequinFacial();
        appearanceChanged[2] = false;
        outfitCosts[2] = 0;

        if (onRemoveStyleChange != null)
        {
            onRemoveStyleChange(client, AppearanceStyle.Facial);
        }
        GoToHomeScreen();
    }

    //*********************************************************************************
    // RemoveClothesStyle
    //*********************************************************************************
    public void RemoveClothesStyle()
    {
        client.Appearance.MakeMannequinClothing();
        appearanceChanged[3] = false;
        outfitCosts[3] = 0;

        if (onRemoveStyleChange != null)
        {
            onRemoveStyleChange(client, AppearanceStyle.Outfit);
        }
        GoToHomeScreen();
    }

    //*********************************************************************************
    // HairstyleAdvice
    //*********************************************************************************
    public void HairstyleAdvice()
    {
        // The three advice methods judge the edited character with advice lines in the shared
        // centered layout.
        ShowKittyFashionTip(client, AppearanceStyle.Hairstyle, kittyMessageUI, false);
    }

    //*********************************************************************************
    // FacialStyleAdvice
    //*********************************************************************************
    public void FacialStyleAdvice()
    {
        ShowKittyFashionTip(client, AppearanceStyle.Facial, kittyMessageUI, false);
    }

    //*********************************************************************************
    // ClothesStyleAdvice
    //*********************************************************************************
    public void ClothesStyleAdvice()
    {
        ShowKittyFashionTip(client, AppearanceStyle.Outfit, kittyMessageUI, false);
    }

    //*********************************************************************************
    // ShowKittyFashionTip
    //*********************************************************************************
    public void ShowKittyFashionTip(Character characterBeingJudged, AppearanceStyle style, KittyMessageUI ui, bool useMirrorLines)
    {
        // The scoring object is shared, so its stereotype list is cleared before scoring the
        // character against itself; PrepareFashionTip then reads the list left after the score
        // call.
        CharacterScoring scoring = ActivityHelper.characterScoring;
        scoring.ClearStereotypeList();

        // Choose the line
        string convKey = string.Empty;
        // Styles other than hairstyle, facial and outfit leave convKey empty.
        switch (style)
        {
            case AppearanceStyle.Hairstyle:
                int hairScore = scoring.ScoreHairstyle(characterBeingJudged, characterBeingJudged);
                PrepareFashionTip(characterBeingJudged, scoring, hairScore);

                // Line choice follows the tip count: 1 and 2 pick their own lines, and any other
                // count, including 0 or more than 3, picks the third; useMirrorLines swaps advice
                // lines for mirror lines.
                if (fashionTipTypeList.Count == 1)
                {
                    convKey = (useMirrorLines == false) ? "#kitty_advice_salon_hairStyle1" : "#kitty_mirror_salon_hairStyle1";
                }
                else if (fashionTipTypeList.Count == 2)
                {
                    convKey = (useMirrorLines == false) ? "#kitty_advice_salon_hairStyle2" : "#kitty_mirror_salon_hairStyle2";
                }
                else
                {
                    convKey = (useMirrorLines == false) ? "#kitty_advice_salon_hairStyle3" : "#kitty_mirror_salon_hairStyle3";
                }
                break;

            case AppearanceStyle.Facial:
                int faceScore = scoring.ScoreFace(characterBeingJudged, characterBeingJudged);
                PrepareFashionTip(characterBeingJudged, scoring, faceScore);

                if (fashionTipTypeList.Count == 1)
                {
                    convKey = (useMirrorLines == false) ? "#kitty_advice_salon_facial1" : "#kitty_mirror_salon_facial1";
                }
                else if (fashionTipTypeList.Count == 2)
                {
                    convKey = (useMirrorLines == false) ? "#kitty_advice_salon_facial2" : "#kitty_mirror_salon_facial2";
                }
                else
                {
                    convKey = (useMirrorLines == false) ? "#kitty_advice_salon_facial3" : "#kitty_mirror_salon_facial3";
                }
                break;

            case AppearanceStyle.Outfit:
                int clothesScore = scoring.ScoreClothes(characterBeingJudged, characterBeingJudged);
                PrepareFashionTip(characterBeingJudged, scoring, clothesScore);
                if (fashionTipTypeList.Count == 1)
                {
                    convKey = (useMirrorLines == false) ? "#kitty_advice_salon_outfits1" : "#kitty_mirror_salon_outfits1";
                }
                else if (fashionTipTypeList.Count == 2)
                {
                    convKey = (useMirrorLines == false) ? "#kitty_advice_salon_outfits2" : "#kitty_mirror_salon_outfits2";
                }
                else
                {
                    convKey = (useMirrorLines == false) ? "#kitty_advice_salon_outfits3" : "#kitty_mirror_salon_outfits3";
                }
                break;
        }

        string matchingStereotypeString1 = string.Empty;
        string matchingStereotypeString2 = string.Empty;
        string matchingStereotypeString3 = string.Empty;

        BetterList<int> stereotypeList = fashionTipTypeList;
        // Up to three ids become names through keys made of #stereo0 plus the id, so id 4 gives
        // #stereo04; missing positions stay empty.
        if (stereotypeList.Count >= 3)
            matchingStereotypeString3 = GameText.GetString("#stereo0" + stereotypeList[2]);
        if (stereotypeList.Count >= 2)
            matchingStereotypeString2 = GameText.GetString("#stereo0" + stereotypeList[1]);
        if (stereotypeList.Count >= 1)
            matchingStereotypeString1 = GameText.GetString("#stereo0" + stereotypeList[0]);

        // The processor fills @stereotype1 to @stereotype3 in Kitty's line and is cleared right
        // after ShowComment, so later Kitty text is not rewritten with these names.
        Top.Instance.Kitty.ProcessString = delegate (string text)
        {
            text = text.Replace("@stereotype1", matchingStereotypeString1);
            text = text.Replace("@stereotype2", matchingStereotypeString2);
            text = text.Replace("@stereotype3", matchingStereotypeString3);

            return text;
        };
        Top.Instance.Kitty.ShowComment(convKey, ui);
        Top.Instance.Kitty.ProcessString = null;
    }

    //*********************************************************************************
    // PrepareFashionTip
    //*********************************************************************************
    void PrepareFashionTip(Character character, CharacterScoring characterScoring, int score)
    {
        // Rebuilt from the scoring's list each time so ids from an earlier tip do not linger.
        fashionTipTypeList.Clear();

        // Prepare a list of top matching styles
        fashionTipTypeList.AddRange(characterScoring.StereotypeList);

        // Prioritize the person's outer personality.  This should really help the player see the whole personality.
        if (fashionTipTypeList.Count > 3)
        {
            // With more than three ids including the outer type, the id just before the outer type
            // is removed, or the last id when the outer type is first, until three remain.
            // Example: [4,7,2,9,5] with outer 9 loses 2 then 7, leaving [4,9,5]; [9,4,7,2] loses
            // 2. Without the outer type, a longer list is left as is.
            if (fashionTipTypeList.Contains(character.outerTypeNumber) == true)
            {
                while (fashionTipTypeList.Count > 3)
                {
                    int outerTypeIndex = fashionTipTypeList.IndexOf(character.outerTypeNumber);
                    int removeIndex = outerTypeIndex - 1;
                    if (removeIndex < 0)
                    {
                        removeIndex = fashionTipTypeList.Count - 1;
                    }
                    fashionTipTypeList.RemoveAt(removeIndex);
                }
            }
        }
        else if (score > 0 && fashionTipTypeList.Contains(character.outerTypeNumber) == false)
        {
            // With three or fewer ids and a positive score, a missing outer type is appended, so
            // [1,2,3] with outer 6 becomes four ids and ShowKittyFashionTip uses its third line
            // and shows only the first three names.
            fashionTipTypeList.Add(character.outerTypeNumber);
        }
    }

    //*********************************************************************************
    // UnlockHairstyleFunction
    //*********************************************************************************
    public void UnlockHairstyleFunction()
    {
        // The same key sets the price shown on the locked button in GoToHomeScreen.
        uint cost = PriceHelper.GetPrice("#cost_salon_unlock_hairstyle");
        questionBox.Populate("Would you like to hire a hair stylist for your salon?", cost, delegate ()
        {
            // GoToHomeScreen is also passed to the purchase call; the unlock flag is set only when
            // the purchase reports success.
            if (Top.Instance.TryToMakePurchase(cost, true, GoToHomeScreen))
            {
                GameWorld.GameState.player.progression.salonUnlocks[0] = true;
                GoToHomeScreen();
            }
        },
        delegate ()
        {
            GoToHomeScreen();
        }, "Unlock", "Cancel");
        // HideAll runs after Populate and before Show because it hides the question box too;
        // calling it after Show would hide the box again.
        HideAll();
        questionBox.Show();
    }

    //*********************************************************************************
    // UnlockFacialFunction
    //*********************************************************************************
    public void UnlockFacialFunction()
    {
        uint cost = PriceHelper.GetPrice("#cost_salon_unlock_facial");
        int salonArrayIndex = 1;
        string purchaseString = "Would you like to hire a barber for your salon?";
        // genderNumber 1 switches price, slot 2 and wording to make-up; every other value keeps
        // the facial-hair slot 1.
        if (this.client.genderNumber == 1)
        {
            cost = PriceHelper.GetPrice("#cost_salon_unlock_makeup");
            salonArrayIndex = 2;
            purchaseString = "Would you like to hire a make-up artist for your salon?";
        }
        questionBox.Populate(purchaseString, cost, delegate ()
        {
            if (Top.Instance.TryToMakePurchase(cost, true, GoToHomeScreen))
            {
                GameWorld.GameState.player.progression.salonUnlocks[salonArrayIndex] = true;
                GoToHomeScreen();
            }
        },
        delegate ()
        {
            GoToHomeScreen();
        }, "Unlock", "Cancel");
        HideAll();
        questionBox.Show();
    }

    //*********************************************************************************
    // UnlockOutfitFunction
    //*********************************************************************************
    public void UnlockOutfitFunction()
    {
        uint cost = PriceHelper.GetPrice("#cost_salon_unlock_outfit");
        questionBox.Populate("Would you like to hire a clothing stylist for your salon?", cost, delegate ()
        {
            if (Top.Instance.TryToMakePurchase(cost, true, GoToHomeScreen))
            {
                // Slot 3 is the outfit unlock read by GoToHomeScreen.
                GameWorld.GameState.player.progression.salonUnlocks[3] = true;
                GoToHomeScreen();
            }
        },
        delegate ()
        {
            GoToHomeScreen();
        }, "Unlock", "Cancel");
        HideAll();
        questionBox.Show();
    }

    //*********************************************************************************
    // ExitButtonPressed
    //*********************************************************************************
    public void ExitButtonPressed()
    {
        bool didUnlockHairColour = false;
        if (onExit != null)
        {
            // A true result from onExit keeps the player in the salon; false or no handler leaves
            // for Kittyville.
            didUnlockHairColour = onExit();
        }

        if (didUnlockHairColour == false)
        {
            ReturnToKittyville();
        }
    }

    //*********************************************************************************
    // ReturnToKittyville
    //*********************************************************************************
    public void ReturnToKittyville()
    {
        Top.Instance.innerFlow = -1;
        Top.Instance.ChangeScene("Kittyville", true);
    }

    //*********************************************************************************
    // HideAll
    //*********************************************************************************
    void HideAll()
    {
        // Hides Kitty, the question box, every salon screen and the bio; callers must switch back
        // on whatever should stay visible.
        Top.Instance.Kitty.Hide();
        questionBox.Hide();
        SceneToolbox.SetActive(homeScreenRT.gameObject, false);
        SceneToolbox.SetActive(stylesScreen.gameObject, false);
        SceneToolbox.SetActive(colouristScreen.gameObject, false);
        SceneToolbox.SetActive(confirmScreen.gameObject, false);
        SceneToolbox.SetActive(bioLayout, false);
    }

    //*********************************************************************************
    // CreateTestData
    //*********************************************************************************
    void CreateTestData()
    {
        // Two fully random characters become a couple; the first becomes the global client and is
        // partnered with the second, so partner lookups in Populate find a character.
        CharacterCreateParameters createParameters1 = new CharacterCreateParameters();
        CharacterCreateParameters createParameters2 = new CharacterCreateParameters();

        createParameters1.FullRandom();
        createParameters2.FullRandom();
        CharacterCoupleMaker coupleMaker = new CharacterCoupleMaker();
        CharacterCouple couple = coupleMaker.GetCouple(createParameters1, createParameters2);
        GameWorld.GameState.client = couple.character1;
        GameWorld.GameState.couples.Add(couple);

        CharacterRelationshipUpdater relationshipUpdater = new CharacterRelationshipUpdater();
        relationshipUpdater.MakePartners(couple.character1, couple.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
    }
}
