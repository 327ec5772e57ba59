/*
 * Builds the salon screen where the player first picks a target stereotype from a grid and then
 * chooses among three generated looks for one appearance area (hairstyle, facial style or outfit).
 * Populate must run first: it creates the reusable clone and cost arrays and the message HUDs,
 * resets the stereotype choice and opens the grid. ConfirmButtonPressed then calls RefreshStyles,
 * which deep-copies the client into each clone and rerolls only the chosen feature until a
 * candidate scores for the stereotype. FillPrices reads each candidate's cost from the asset
 * tables. Choice or Skip hands the result to the parent SalonScreenController.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using DarkTonic.MasterAudio;

public class SalonStylesScreen : MonoBehaviour
{
    public RectTransform mainRT;
    public RectTransform stereotypeGridRT;
    public UICharacterVisuals[] characterVisualsArray;
    public TextMeshProUGUI[] costTextArray;
    public TextMeshProUGUI[] infoTextArray;
    public SalonStereotypeButton[] salonStereotypeButtons;
    public Button confirmButton;
    public UIImage currentStereotypeImage;
    public Image currentStereotypeQuestionImage;

    public Button backButton;
    public Button skipButton;


    /// <summary>
    /// Working copies of the client, one per visuals slot, reused across Populate calls and
    /// overwritten by ResetClones before each refresh.
    /// </summary>
    private Character[] characterCloneArray;
    /// <summary>
    /// The client's own stereotype; ResetCurrentStereotypeNumber falls back to it.
    /// </summary>
    private int clientStereotypeNumber;
    /// <summary>
    /// Stereotype used when generating candidates; set by ChangeStereotype or reset to the
    /// client's.
    /// </summary>
    private int currentStereotypeNumber;
    /// <summary>
    /// Stereotype the player has explicitly picked in the grid, or -1 while nothing is picked; it
    /// decides whether the confirm button and the stereotype icon are visible.
    /// </summary>
    private int displayStereotypeNumber = -1;
    private AppearanceStyle currentStyle;
    /// <summary>
    /// Price per slot, filled by FillPrices and passed to the controller in Choice.
    /// </summary>
    private int[] coinCost;
    private Character client;
	private CharacterAppearance otherAppearance;
    /// <summary>
    /// Remembered so that Populate can reapply the last mode set through UpdateButtonMode.
    /// </summary>
    private SalonScreenButtonMode buttonMode = SalonScreenButtonMode.Back;

    private KittyMessageUI kittyMessageUI;
    private KittyMessageUI kittyMessageStereotypeUI;


    private bool useMannequin;
    /// <summary>
    /// Set only by ConfirmButtonPressed; while false, the back button leaves the screen instead of
    /// returning from the grid to the style choices.
    /// </summary>
    private bool hasShownStyles;

    /// <summary>
    /// Must run before any other public method, since it creates the arrays that Choice, the
    /// refresh methods and FillPrices index into.
    /// </summary>
    public void Populate(AppearanceStyle style, Character client, bool useMannequin, CharacterAppearance otherAppearance = null)
    {
        this.useMannequin = useMannequin;
        SceneToolbox.SetActive(gameObject, true);
        SceneToolbox.SetActive(mainRT.gameObject, true);
        SceneToolbox.SetActive(stereotypeGridRT.gameObject, false);
        SceneToolbox.SetActive(confirmButton.gameObject, false);
        this.client = client;
		this.otherAppearance = otherAppearance;
        //create array 
        if (characterCloneArray == null)
        {
            // Created once per component lifetime and sized to the visuals array, so each display
            // slot has its own clone and price.
            characterCloneArray = new Character[characterVisualsArray.Length];
            for (int i = 0; i < characterCloneArray.Length; i++)
            {
                characterCloneArray[i] = new Character();

            }
            coinCost = new int[characterVisualsArray.Length];

        }

        // The message HUDs are created lazily and kept, so repeated Populate calls reuse the same
        // two instances.
        if (kittyMessageUI == null)
        {
            kittyMessageUI = KittyMessageUI.MakeHUD();
            kittyMessageUI.position = KittyMessageScreenPosition.BottomLeft;
            kittyMessageUI.textWidth = 325f;
        }

        if (kittyMessageStereotypeUI == null)
        {
            kittyMessageStereotypeUI = KittyMessageUI.MakeHUD();
            kittyMessageStereotypeUI.position = KittyMessageScreenPosition.Explicit;
            kittyMessageStereotypeUI.explicitPosition = TopKittyMessage.TopCenterPosition+new Vector3(0,25,0);
        }



        //turn off info texts
        for (int j = 0; j < infoTextArray.Length; j++)
        {
            // The parent object is hidden, not only the text, so each info panel disappears as a
            // whole.
            SceneToolbox.SetActive(infoTextArray[j].transform.parent.gameObject, false);
        }

        //set stereotype number 
        clientStereotypeNumber = client.outerTypeNumber;
        // Clears any earlier grid pick, so the grid opens with no selection and the confirm button
        // hidden.
        ResetCurrentStereotypeNumber();
        currentStyle = style;
        UpdateCurrentStereotypeButton();
        UpdateButtonMode(buttonMode);
        hasShownStyles = false;
        // Always opens the stereotype grid first; with hasShownStyles just set to false, back from
        // here goes to the home screen.
        ShowChangeStereotypeUI();
    }


    /// <summary>
    /// Shows at most one of back and skip; a mode outside the three cases changes neither button.
    /// </summary>
    public void UpdateButtonMode(SalonScreenButtonMode buttonMode)
    {
        this.buttonMode = buttonMode;
        switch(buttonMode)
        {
            case SalonScreenButtonMode.None:
            SceneToolbox.SetActive(backButton.gameObject, false);
            SceneToolbox.SetActive(skipButton.gameObject, false);
            break;
            case SalonScreenButtonMode.Back:
            SceneToolbox.SetActive(backButton.gameObject, true);
            SceneToolbox.SetActive(skipButton.gameObject, false);
            break;
            case SalonScreenButtonMode.Skip:
            SceneToolbox.SetActive(backButton.gameObject, false);
            SceneToolbox.SetActive(skipButton.gameObject, true);
            break;
        }
    }

    public void Choice(int index)
    {
        // Out-of-range indexes are ignored, leaving the screen open.
        if (index >= 0 && index < characterCloneArray.Length)
        {
            SceneToolbox.SetActive(gameObject, false);
            SalonScreenController salonScreenController = GetComponentInParent<SalonScreenController>();
            // Passes the chosen clone, its price from FillPrices and the style area being edited.
            salonScreenController.ConfirmStyleChange(GetComponent<RectTransform>(), characterCloneArray[index], coinCost[index], currentStyle);

            // With the mannequin no fashion tip is shown for the pick.
            if (!useMannequin)
            {
                salonScreenController.ShowKittyFashionTip(characterCloneArray[index], currentStyle, kittyMessageUI, true);
            }
        }
    }

    public void Skip()
    {
        SceneToolbox.SetActive(gameObject, false);

        SalonScreenController salonScreenController = GetComponentInParent<SalonScreenController>();
        // Hands back the unchanged client at a cost of 0, and shows the tip even in mannequin
        // mode.
        salonScreenController.ConfirmStyleChange(GetComponent<RectTransform>(), client, 0, currentStyle);
        salonScreenController.ShowKittyFashionTip(client, currentStyle, kittyMessageUI, true);
    }

    public void ShowChangeStereotypeUI()
    {
        SceneToolbox.SetActive(mainRT.gameObject, false);
        SceneToolbox.SetActive(stereotypeGridRT.gameObject, true);
        // Confirm is offered only once a stereotype has been picked in the grid.
        SceneToolbox.SetActive(confirmButton.gameObject, displayStereotypeNumber > -1);
        UpdateStereotypeGridButtons();

        // The stereotype prompt from the kitty appears only after the tutorial message has been
        // handled, through the callback.
        Top.Instance.ShowTutorialMessage("#tutSalonType1", ShowChooseStereotypeKitty);
    }

    private void ShowChooseStereotypeKitty()
    {
        string movieKey = "#kittyUIStyleType";
        Top.Instance.Kitty.ShowTitle(movieKey, kittyMessageStereotypeUI, TopKittyMessage.MessageType.UI, true);
        Top.Instance.Kitty.SetScale(0.9f);
    }


    public void ChangeStereotype(int stereotypeNumber)
    {
        // Both numbers are set: the current one drives generation, the display one drives the grid
        // highlight and confirm button.
        currentStereotypeNumber = stereotypeNumber;
        displayStereotypeNumber = stereotypeNumber;
        SceneToolbox.SetActive(confirmButton.gameObject, displayStereotypeNumber > -1);
        UpdateStereotypeGridButtons();
    }

    public void RefreshStyles()
    {
        // Each case regenerates all three candidates for the area being edited; any other style
        // value leaves the clones as they were.
        switch (currentStyle)
        {
            case AppearanceStyle.Hairstyle:
				RefreshHairstyles(client, otherAppearance);
            break;
            case AppearanceStyle.Facial:
				RefreshFacialStyles(client, otherAppearance);
            break;
            case AppearanceStyle.Outfit:
				RefreshOutfitStyles(client, otherAppearance);
            break;
        }
    }

    public void BackButtonPressed()
    {
        //if the stereotype grid is active, then close it and show the style buttons
        if (stereotypeGridRT.gameObject.activeSelf && hasShownStyles)
        {
            Top.Instance.Kitty.Hide();
            SceneToolbox.SetActive(mainRT.gameObject, true);
            SceneToolbox.SetActive(stereotypeGridRT.gameObject, false);
            SceneToolbox.SetActive(confirmButton.gameObject, false);
        }
        else//back to main screen 
        {
            SalonScreenController salonScreenController = GetComponentInParent<SalonScreenController>();
            salonScreenController.GoToHomeScreen();
        }
    }

    public void ConfirmButtonPressed()
    {
        // From now on, back from the grid returns here rather than leaving the screen.
        hasShownStyles = true;

        SceneToolbox.SetActive(mainRT.gameObject, true);
        SceneToolbox.SetActive(stereotypeGridRT.gameObject, false);
        SceneToolbox.SetActive(confirmButton.gameObject, false);
        UpdateCurrentStereotypeButton();
        // Candidates are generated only now, after the stereotype is confirmed, so they use the
        // picked stereotype.
        RefreshStyles();

        Top.Instance.Kitty.Hide();

        switch (currentStyle)
        {
            case AppearanceStyle.Hairstyle:
                Top.Instance.ShowTutorialMessage("#tutSalonHairstyle1");
                break;
            case AppearanceStyle.Facial:
                Top.Instance.ShowTutorialMessage("#tutSalonFacialDecor1");
                break;
            case AppearanceStyle.Outfit:
                Top.Instance.ShowTutorialMessage("#tutSalonOutfit1");
                break;
        }
    }

    //reset back to the client's stereotype and clear the display number 
    private void ResetCurrentStereotypeNumber()
    {
        // After this the icon would show the client's stereotype, but it stays hidden because the
        // display number is -1.
        currentStereotypeNumber = clientStereotypeNumber;
        displayStereotypeNumber = -1;
    }


    //----------------------------------------------------------------------
    //  HAIRSTYLE
    //----------------------------------------------------------------------
    private void RefreshHairstyles(Character client, CharacterAppearance otherAppearance = null)
    {
        // Every clone restarts as a full copy of the client, so only the hairstyle differs from
        // the client in each candidate.
        ResetClones();

        //create list of used items in this stereotypnumber, so that we dont show the same one
        CharacterScoring characterScoring = ActivityHelper.characterScoring;
        // Five slots: 0 holds the client's hairstyle, 1 the other client's (or a repeat of slot
        // 0), and 2 to 4 the new pick for each of the three candidates, so no two candidates match
        // each other or either client.
        int[] alreadyUsedArray = new int[5];
        alreadyUsedArray[0] = client.Appearance.hairstyle; //to prevent repetition of new styles in the next loop
        //prevent main client and other client having same hairstyle.
        if (otherAppearance != null)
        {
            alreadyUsedArray[1] = otherAppearance.hairstyle;
        }
        else
        {
            // With no other client, slot 1 repeats the client's hairstyle so it adds no extra
            // exclusion.
            alreadyUsedArray[1] = alreadyUsedArray[0];
        }

        for (int i = 0; i < 3; i++)
        {
            // Candidate i stores its pick in slot i + 2; each retry overwrites that slot, so only
            // its final pick stays excluded for later candidates.
            int index = i + 2;
            int attempts = 0;
            int score = -2;
            // Cleared per candidate so that entries left from the previous candidate cannot
            // satisfy the loop condition at once.
            characterScoring.ClearStereotypeList();
            // Rerolls until the scoring's stereotype list holds the target stereotype or 20
            // attempts have been used; the last roll stays either way.
            while (!characterScoring.StereotypeList.Contains(currentStereotypeNumber) && attempts < 20)
            {
                alreadyUsedArray[index] = NewRandomFeature(characterCloneArray[i], (int)CharacterAppearance.CharacterAssets.Hairstyle, alreadyUsedArray);
                characterCloneArray[i].Appearance.hairstyle = alreadyUsedArray[index];

                score = characterScoring.ScoreHairstyle(characterCloneArray[i], characterCloneArray[i]);

                //First 10 attempts are for the correct stereotype score.
                if (attempts >= 10 && score >= 1)
                {
                    break;
                }
                attempts++;
            }


            //since we are not showing the accessories, add one that will not be shown
            characterCloneArray[i].Appearance.accessories_hair = 1;

        }

        // Assigns each clone to its view and rebuilds it; SnapPlayer is called right after each
        // rebuild.
        for (int i = 0; i < 3; i++)
        {
            characterVisualsArray[i].character = characterCloneArray[i];
            characterVisualsArray[i].GenerateCharacter();
            CharacterAnimator animator = characterVisualsArray[i].GetComponent<CharacterAnimator>();
            animator.SnapPlayer();
        }
        FillPrices(AppearanceStyle.Hairstyle);

    }

    //----------------------------------------------------------------------
    //  FACIAL
    //----------------------------------------------------------------------
    private void RefreshFacialStyles(Character client, CharacterAppearance otherAppearance = null)
    {
        // Every clone restarts as a full copy of the client, so only facial hair (male) or make-up
        // (otherwise) changes.
        ResetClones();

        //create list of used items in this stereotypnumber, so that we dont show the same one
        CharacterScoring characterScoring = ActivityHelper.characterScoring;
        // Same five-slot layout as for hairstyles, but holding facial hair values for male clients
        // and make-up values otherwise.
        int[] alreadyUsedArray = new int[5];

        //prevent main client and other client having same facial style.
        if (otherAppearance != null)
        {
            //keep male and female have the same random face array type
            if (client.genderNumber == (int)Gender.Male)
            {
                alreadyUsedArray[0] = client.Appearance.facial_hair; //to prevent repetition of new styles in the next loop
                alreadyUsedArray[1] = otherAppearance.facial_hair;
            }
            else
            {
                alreadyUsedArray[0] = client.Appearance.make_up; //to prevent repetition of new styles in the next loop
                alreadyUsedArray[1] = otherAppearance.make_up;
            }

        }
        else
        {
            if (client.genderNumber == (int)Gender.Male)
            {
                alreadyUsedArray[0] = client.Appearance.facial_hair; //to prevent repetition of new styles in the next loop
                alreadyUsedArray[1] = alreadyUsedArray[0];
            }
            else
            {
                alreadyUsedArray[0] = client.Appearance.make_up; //to prevent repetition of new styles in the next loop
                alreadyUsedArray[1] = alreadyUsedArray[0];
            }
        }


        for (int i = 0; i < 3; i++)
        {
            int index = i + 2;
            int attempts = 0;
            characterScoring.ClearStereotypeList();
            int score = -2;
            while (!characterScoring.StereotypeList.Contains(currentStereotypeNumber) && attempts < 20)
            {
                // The branch matches the one used to fill the exclusion slots, so picks are
                // compared with values from the same asset type.
                if (client.genderNumber == (int)Gender.Male)
                {
                    alreadyUsedArray[index] = NewRandomFeature(characterCloneArray[i], (int)CharacterAppearance.CharacterAssets.FacialHair, alreadyUsedArray);
                    characterCloneArray[i].Appearance.facial_hair = alreadyUsedArray[index];
                }
                else
                {
                    alreadyUsedArray[index] = NewRandomFeature(characterCloneArray[i], (int)CharacterAppearance.CharacterAssets.MakeUp, alreadyUsedArray);
                    characterCloneArray[i].Appearance.make_up = alreadyUsedArray[index];


                }

                // Same acceptance rule as for hairstyles: stereotype match first, then any score
                // of 1 or more from attempt 10.
                score = characterScoring.ScoreFace(characterCloneArray[i], characterCloneArray[i]);

                //First 10 attempts are for the correct stereotype score.
                if (attempts >= 10 && score >= 1)
                {
                    break;
                }
                attempts++;
            }
        }

        for (int i = 0; i < 3; i++)
        {
            characterVisualsArray[i].character = characterCloneArray[i];
            characterVisualsArray[i].GenerateCharacter();
            CharacterAnimator animator = characterVisualsArray[i].GetComponent<CharacterAnimator>();
            animator.SnapPlayer();
        }
        FillPrices(AppearanceStyle.Facial);

    }

    //----------------------------------------------------------------------
    //  OUTFIT
    //----------------------------------------------------------------------
    private void RefreshOutfitStyles(Character client, CharacterAppearance otherAppearance = null)
    {
        // Every clone restarts as a full copy of the client before its whole outfit is rerolled.
        ResetClones();

        //create list of used items in this stereotypnumber, so that we dont show the same one
        CharacterScoring characterScoring = ActivityHelper.characterScoring;

        for (int i = 0; i < 3; i++)
        {
            int attempts = 0;
            int score = -2;
            characterScoring.ClearStereotypeList();
            while (!characterScoring.StereotypeList.Contains(currentStereotypeNumber) && attempts < 20)
            {
                // Rerolls all six clothing pieces and their six colours at once; there is no
                // exclusion array here, only the whole-outfit comparisons below.
                NewRandomClothes(characterCloneArray[i]);

                //check if new outfit is the same as the original or the other client's outfit
                if (DoClothesMatch(characterCloneArray[i].Appearance, client.Appearance))
                {
                    // A roll matching the client's outfit is thrown away before scoring, and
                    // attempts is not increased for it.
                    continue;
                }

                //prevent main client and other client having same outfit.
                else if (otherAppearance != null && DoClothesMatch(characterCloneArray[i].Appearance, otherAppearance))
                {
                    continue;
                }

                // Reached only for outfits that differ from both clients; the same acceptance rule
                // then applies as for the other areas.
                score = characterScoring.ScoreClothes(characterCloneArray[i], characterCloneArray[i]);
                //First 10 attempts are for the correct stereotype score.
                if (attempts >= 10 && score >= 1)
                {
                    break;
                }
                attempts++;
            }

        }

        for (int i = 0; i < 3; i++)
        {
            characterVisualsArray[i].character = characterCloneArray[i];
            characterVisualsArray[i].GenerateCharacter();
            CharacterAnimator animator = characterVisualsArray[i].GetComponent<CharacterAnimator>();
            animator.SnapPlayer();
        }
        // Outfit prices cover the six pieces only; the colours rerolled above add nothing to the
        // price.
        FillPrices(AppearanceStyle.Outfit);
    }

    //NEW RANDOM FEATURES
    private int NewRandomFeature(Character cloneCharacter, int featureNumber, int[] alreadyUsedArray)
    {

        // Starts the retry count at 0, so the first 25 tries draw from the current stereotype.
        return NewRandomFeature(cloneCharacter, featureNumber, alreadyUsedArray, 0);

    }

    //NEW RANDOM FEATURES
    private int NewRandomFeature(Character cloneCharacter, int featureNumber, int[] alreadyUsedArray, int attemptsOfCurrentStereotype)
    {

        // For the first 25 tries the clone is tagged with the target stereotype before rolling;
        // from the 26th it gets a random stereotype from 0 to 9, widening the pool.
        if (attemptsOfCurrentStereotype < 25)
        {
            cloneCharacter.outerTypeNumber = currentStereotypeNumber;
        }
        else //after 25, give up and get whatever is available
        {
            cloneCharacter.outerTypeNumber = UnityEngine.Random.Range(0, 10);
        }

        // The clone's stereotype tag is passed in with the clone, which is why it is set just
        // before this roll.
        int newStyle = cloneCharacter.Appearance.RandomiseCharacterAssets(featureNumber, cloneCharacter);
        bool pickFound = false;
        // Compares the roll with all five exclusion slots, including the caller's own slot from
        // its previous try.
        for (int i = 0; i < alreadyUsedArray.Length; i++)
        {
            if (newStyle == alreadyUsedArray[i])
            {
                pickFound = true;
            }
        }

        //reset the stereotype afterwards
        cloneCharacter.outerTypeNumber = currentStereotypeNumber;

        //if this one was found in the list, then get another one
        //do this until we get an unused result
        if (pickFound)
        {
            // Retries with the count raised by one, e.g. a roll colliding on its 25th try makes
            // the next try use a random stereotype.
            return NewRandomFeature(cloneCharacter, featureNumber, alreadyUsedArray, attemptsOfCurrentStereotype = attemptsOfCurrentStereotype + 1);
        }
        else
        {
            return newStyle;
        }


    }

    //NEW RANDOM CLOTHES
    private void NewRandomClothes(Character character)
    {
        // Tags the clone with the target stereotype so every roll below draws for it.
        character.outerTypeNumber = currentStereotypeNumber;
        //style
        character.Appearance.clothing_inner = character.Appearance.RandomiseCharacterAssets((int)CharacterAppearance.CharacterAssets.ClothingInner, character);
        character.Appearance.clothing_outer = character.Appearance.RandomiseCharacterAssets((int)CharacterAppearance.CharacterAssets.ClothingOuter, character);
        character.Appearance.accessories_body = character.Appearance.RandomiseCharacterAssets((int)CharacterAppearance.CharacterAssets.AccessoriesBody, character);
        character.Appearance.glasses = character.Appearance.RandomiseCharacterAssets((int)CharacterAppearance.CharacterAssets.Glasses, character);
        character.Appearance.accessories_hair = character.Appearance.RandomiseCharacterAssets((int)CharacterAppearance.CharacterAssets.AccessoriesHair, character);
        character.Appearance.earring = character.Appearance.RandomiseCharacterAssets((int)CharacterAppearance.CharacterAssets.Earring, character);

        //color
        character.Appearance.colour_clothes_inner = character.Appearance.RandomiseCharacterAssets((int)CharacterAppearance.CharacterAssets.ColourClothesInner, character);
        character.Appearance.colour_clothes_outer = character.Appearance.RandomiseCharacterAssets((int)CharacterAppearance.CharacterAssets.ColourClothesOuter, character);
        character.Appearance.colour_clothes_accessory = character.Appearance.RandomiseCharacterAssets((int)CharacterAppearance.CharacterAssets.ColourClothesAccessory, character);
        character.Appearance.colour_hair_accessory = character.Appearance.RandomiseCharacterAssets((int)CharacterAppearance.CharacterAssets.ColourHairAccessory, character);
        character.Appearance.colour_glasses = character.Appearance.RandomiseCharacterAssets((int)CharacterAppearance.CharacterAssets.ColourGlasses, character);
        character.Appearance.colour_earring = character.Appearance.RandomiseCharacterAssets((int)CharacterAppearance.CharacterAssets.ColourEarring, character);

    }

    //OUTFIT MATCH
    private bool DoClothesMatch(CharacterAppearance oldAppearance, CharacterAppearance newAppearance)
    {
        // Argument order is the reverse of the parameter names: callers pass the new candidate
        // first and the client's appearance second.
        return oldAppearance.ClothesMatch(newAppearance);
    }
    //----------------------------------------------------------------------
    //  FILL PRICES
    //----------------------------------------------------------------------

    private void FillPrices(AppearanceStyle style)
    {
        switch (style)
        {
            case AppearanceStyle.Hairstyle:
                SpreadsheetTable hairstyleTable = CharacterAppearance.GetSpreadsheetTableForCharacterAssets((int)CharacterAppearance.CharacterAssets.Hairstyle, client);
                int hairstyleColumnIndex = hairstyleTable.GetColumnIndexByName("cost");
                for (int i = 0; i < coinCost.Length; i++)
                {
                    // Prices every cost slot, reading the clone at the same index.
                    coinCost[i] = int.Parse(hairstyleTable.arrayData[characterCloneArray[i].Appearance.hairstyle][hairstyleColumnIndex]);
                }
                break;
            case AppearanceStyle.Facial:
                // Uses the facial hair table for male clients and the make-up table otherwise,
                // matching the feature rerolled in RefreshFacialStyles.
                SpreadsheetTable facialTable = CharacterAppearance.GetSpreadsheetTableForCharacterAssets((client.genderNumber == (int)Gender.Male) ? (int)CharacterAppearance.CharacterAssets.FacialHair : (int)CharacterAppearance.CharacterAssets.MakeUp, client);
                int facialColumnIndex = facialTable.GetColumnIndexByName("cost");

                for (int i = 0; i < coinCost.Length; i++)
                {
                    if (client.genderNumber == (int)Gender.Male)
                    {
                        coinCost[i] = int.Parse(facialTable.arrayData[characterCloneArray[i].Appearance.facial_hair][facialColumnIndex]);
                    }
                    else
                    {
                        coinCost[i] = int.Parse(facialTable.arrayData[characterCloneArray[i].Appearance.make_up][facialColumnIndex]);
                    }
                }
                break;
            case AppearanceStyle.Outfit:

                SpreadsheetTable clothingInnerTable = CharacterAppearance.GetSpreadsheetTableForCharacterAssets((int)CharacterAppearance.CharacterAssets.ClothingInner, client);
                SpreadsheetTable clothingOuterTable = CharacterAppearance.GetSpreadsheetTableForCharacterAssets((int)CharacterAppearance.CharacterAssets.ClothingOuter, client);
                SpreadsheetTable accessoriesBodyTable = CharacterAppearance.GetSpreadsheetTableForCharacterAssets((int)CharacterAppearance.CharacterAssets.AccessoriesBody, client);
                SpreadsheetTable accessoriesHairTable = CharacterAppearance.GetSpreadsheetTableForCharacterAssets((int)CharacterAppearance.CharacterAssets.AccessoriesHair, client);
                SpreadsheetTable glassesTable = CharacterAppearance.GetSpreadsheetTableForCharacterAssets((int)CharacterAppearance.CharacterAssets.Glasses, client);
                SpreadsheetTable earringTable = CharacterAppearance.GetSpreadsheetTableForCharacterAssets((int)CharacterAppearance.CharacterAssets.Earring, client);

                int clothingInnerColumnIndex = clothingInnerTable.GetColumnIndexByName("cost");
                int clothingOuterColumnIndex = clothingOuterTable.GetColumnIndexByName("cost");
                int accessoriesBodyColumnIndex = accessoriesBodyTable.GetColumnIndexByName("cost");
                int accessoriesHairColumnIndex = accessoriesHairTable.GetColumnIndexByName("cost");
                int glassesColumnIndex = glassesTable.GetColumnIndexByName("cost");
                int earringColumnIndex = earringTable.GetColumnIndexByName("cost");
                for (int i = 0; i < coinCost.Length; i++)
                {
                    // Total outfit price is the sum of six table costs, e.g. pieces costing 10,
                    // 20, 0, 5, 0 and 5 make 40.
                    coinCost[i] = int.Parse(clothingInnerTable.arrayData[characterCloneArray[i].Appearance.clothing_inner][clothingInnerColumnIndex]);
                    coinCost[i] += int.Parse(clothingOuterTable.arrayData[characterCloneArray[i].Appearance.clothing_outer][clothingOuterColumnIndex]);
                    coinCost[i] += int.Parse(accessoriesBodyTable.arrayData[characterCloneArray[i].Appearance.accessories_body][accessoriesBodyColumnIndex]);
                    // For a hairstyle refresh this piece is not priced; it only counts here, when
                    // the whole outfit is rerolled.
                    coinCost[i] += int.Parse(accessoriesHairTable.arrayData[characterCloneArray[i].Appearance.accessories_hair][accessoriesHairColumnIndex]);
                    coinCost[i] += int.Parse(glassesTable.arrayData[characterCloneArray[i].Appearance.glasses][glassesColumnIndex]);
                    coinCost[i] += int.Parse(earringTable.arrayData[characterCloneArray[i].Appearance.earring][earringColumnIndex]);
                }

                break;
        }


        //fill the ui
        for (int i = 0; i < coinCost.Length; i++)
        {
            costTextArray[i].text = coinCost[i].ToString();
        }
    }

    /// <summary>
    /// Highlights the button whose stereotype equals the picked one, or none while the display
    /// number is -1.
    /// </summary>
    private void UpdateStereotypeGridButtons()
    {
        for (int i = 0; i < salonStereotypeButtons.Length; i++)
        {

            //sort so that the 4th button is 6 and the 6th button is 4
            int index = i;
            // Grid position 4 stands for stereotype 6 and position 6 for stereotype 4; all other
            // positions use their own number, e.g. picking 6 highlights the fifth button.
            if (i == 4)
            {
                index = 6;
            }
            else if (i == 6)
            {
                index = 4;
            }
            salonStereotypeButtons[i].Populate(index == displayStereotypeNumber);
        }
    }

    private void UpdateCurrentStereotypeButton()
    {
        // The question image shows while nothing is picked; the icon shows once a stereotype is
        // chosen.
        SceneToolbox.SetActive(currentStereotypeQuestionImage.gameObject, displayStereotypeNumber == -1);
        SceneToolbox.SetActive(currentStereotypeImage.gameObject, displayStereotypeNumber > -1);

        // Maps stereotype numbers 0 to 9 to icon sprites; any other number keeps the previous
        // sprite.
        switch (currentStereotypeNumber)
        {
            case 0:
                currentStereotypeImage.ChangeSprite("edgy_icon");
                break;
            case 1:
                currentStereotypeImage.ChangeSprite("vintage_icon");
                break;
            case 2:
                currentStereotypeImage.ChangeSprite("hippy_icon");
                break;
            case 3:
                currentStereotypeImage.ChangeSprite("chic_icon");
                break;
            case 4:
                currentStereotypeImage.ChangeSprite("arty_icon");
                break;
            case 5:
                currentStereotypeImage.ChangeSprite("practical_icon");
                break;
            case 6:
                currentStereotypeImage.ChangeSprite("sporty_icon");
                break;
            case 7:
                currentStereotypeImage.ChangeSprite("glam_icon");
                break;
            case 8:
                currentStereotypeImage.ChangeSprite("geeky_icon");
                break;
            case 9:
                currentStereotypeImage.ChangeSprite("hipster_icon");
                break;
        }

        // Resizes the image to the new sprite, since icons may differ in size.
        currentStereotypeImage.SetNativeSize();
    }

    private void ResetClones()
    {
        // Deep copies rather than references the client, so rerolling a clone never changes the
        // client.
        for (int i = 0; i < characterCloneArray.Length; i++)
        {
            Cloner.DeepCopy(client, ref characterCloneArray[i]);
        }
    }

}
