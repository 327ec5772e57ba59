/*
 * Sets up a character-creation test screen in Unity and builds the character it edits. On Awake it
 * initialises the shared database, world and price helper, then creates a character and overwrites
 * its personality, birthday, occupation and appearance with fixed starting values. It derives a
 * star sign from the birthday, renders the character and stores it as the player's avatar before
 * filling the bio panel. The same character object is held in the character field and handed to
 * characterVisuals, the player state and the bio. Start, which Unity runs after Awake, then
 * connects the inspector-assigned buttons to their handlers and runs the setup for whichever page
 * is open.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class CharacterBuildTesting : MonoBehaviour
{
    /// <summary>
    /// Buttons for the basic details. The group below repeats most of them with a 2 suffix; the
    /// outerType and innerType 2 buttons are declared apart, further down.
    /// </summary>
    public Button genderButton;
    public Button sexualityButton;
    public Button outerTypeButton;
    public Button innerTypeButton;
    public Button occupationButton;
    public Button starRatingButton;
    public Button birthdayButton;
    public Button birthmonthButton;

    public Button genderButton2;
    public Button sexualityButton2;
    public Button occupationButton2;
    public Button starRatingButton2;
    public Button birthdayButton2;
    public Button birthmonthButton2;

    /// <summary>
    /// Eleven appearance-feature buttons, mirrored one for one by the eleven 2-suffixed buttons
    /// that follow.
    /// </summary>
    public Button skinColourButton;
    public Button faceTypeButton;
    public Button mouthTypeButton;
    public Button noseTypeButton;
    public Button hairColourButton;
    public Button hairStyleButton;
    public Button eyebrowStyleButton;
    public Button eyeColourButton;
    public Button eyeStyleButton;
    public Button makeUpButton;
    public Button facialHairButton;

    public Button skinColourButton2;
    public Button faceTypeButton2;
    public Button mouthTypeButton2;
    public Button noseTypeButton2;
    public Button hairColourButton2;
    public Button hairStyleButton2;
    public Button eyebrowStyleButton2;
    public Button eyeColourButton2;
    public Button eyeStyleButton2;
    public Button makeUpButton2;
    public Button facialHairButton2;

    /// <summary>
    /// Clothing and accessory buttons: six items, each followed by its colour button, twelve in
    /// all.
    /// </summary>
    public Button outerClothesButton;
    public Button outerClothesColourButton;
    public Button innerClothesButton;
    public Button innerClothesColourButton;
    public Button headwearButton;
    public Button headwearColourButton;
    public Button earringButton;
    public Button earringColourButton;
    public Button glassesButton;
    public Button glassesColourButton;
    public Button bodyAccessoryButton;
    public Button bodyAccessoryColourButton;

    public Button outerClothesButton2;
    public Button outerClothesColourButton2;
    public Button innerClothesButton2;
    public Button innerClothesColourButton2;
    public Button headwearButton2;
    public Button headwearColourButton2;
    public Button earringButton2;
    public Button earringColourButton2;
    public Button glassesButton2;
    public Button glassesColourButton2;
    public Button bodyAccessoryButton2;
    public Button bodyAccessoryColourButton2;

    /// <summary>
    /// Personality buttons: three hobbies, three guilty pleasures, two habits and five two-sided
    /// traits.
    /// </summary>
    public Button hobby1Button;
    public Button hobby2Button;
    public Button hobby3Button;
    public Button guiltyButton;
    public Button guilty2Button;
    public Button guilty3Button;
    public Button badHabitButton;
    public Button goodHabitButton;
    public Button activeRelaxedButton;
    public Button controlFreeButton;
    public Button introvertExtrovertButton;
    public Button oldFashionedModernButton;
    public Button romanticSpicyButton;

    public Button hobby1Button2;
    public Button hobby2Button2;
    public Button hobby3Button2;
    public Button guiltyButton2;
    public Button guilty2Button2;
    public Button guilty3Button2;
    public Button badHabitButton2;
    public Button goodHabitButton2;
    public Button activeRelaxedButton2;
    public Button controlFreeButton2;
    public Button introvertExtrovertButton2;
    public Button oldFashionedModernButton2;
    public Button romanticSpicyButton2;

    /// <summary>
    /// The 2 counterparts of outerTypeButton and innerTypeButton, kept apart from the basic group
    /// at the top.
    /// </summary>
    public Button outerTypeButton2;
    public Button innerTypeButton2;

    /// <summary>
    /// Forty-four lock buttons, one per editable field, named to match the forty-four bool flags in
    /// the toggles block below.
    /// </summary>
    public Button sexualityLockButton;
    public Button genderLockButton;
    public Button outerTypeLockButton;
    public Button innerTypeLockButton;
    public Button occupationLockButton;
    public Button starRatingLockButton;
    public Button birthdayLockButton;
    public Button birthmonthLockButton;
    public Button skinLockButton;
    public Button faceLockButton;
    public Button noseLockButton;
    public Button mouthLockButton;
    public Button hairstyleLockButton;
    public Button hairColourLockButton;
    public Button eyeLockButton;
    public Button eyeColourLockButton;
    public Button facialHairLockButton;
    public Button makeUpLockButton;
    public Button eyebrowLockButton;
    public Button innerLockButton;
    public Button innerColourLockButton;
    public Button outerLockButton;
    public Button outerColourLockButton;
    public Button headwearLockButton;
    public Button headwearColourLockButton;
    public Button accessoryLockButton;
    public Button accessoryColourLockButton;
    public Button glassesLockButton;
    public Button glassesColourLockButton;
    public Button earringsLockButton;
    public Button earringColourLockButton;
    public Button goodHabitLockButton;
    public Button badHabitLockButton;
    public Button hobby1LockButton;
    public Button hobby2LockButton;
    public Button hobby3LockButton;
    public Button romanticLockButton;
    public Button activeLockButton;
    public Button controlLockButton;
    public Button introvertLockButton;
    public Button oldfashionedLockButton;
    public Button guilty1LockButton;
    public Button guilty2LockButton;
    public Button guilty3LockButton;

    /// <summary>
    /// Forty-four randomise buttons, one for each field that also has a lock button.
    /// </summary>
    public Button sexualityRandomiseButton;
    public Button genderRandomiseButton;
    public Button outerTypeRandomiseButton;
    public Button innerTypeRandomiseButton;
    public Button occupationRandomiseButton;
    public Button starRatingRandomiseButton;
    public Button birthdayRandomiseButton;
    public Button birthmonthRandomiseButton;
    public Button skinRandomiseButton;
    public Button faceRandomiseButton;
    public Button noseRandomiseButton;
    public Button mouthRandomiseButton;
    public Button hairstyleRandomiseButton;
    public Button hairColourRandomiseButton;
    public Button eyeRandomiseButton;
    public Button eyeColourRandomiseButton;
    public Button facialHairRandomiseButton;
    public Button makeUpRandomiseButton;
    public Button eyebrowRandomiseButton;
    public Button innerRandomiseButton;
    public Button innerColourRandomiseButton;
    public Button outerRandomiseButton;
    public Button outerColourRandomiseButton;
    public Button headwearRandomiseButton;
    public Button headwearColourRandomiseButton;
    public Button accessoryRandomiseButton;
    public Button accessoryColourRandomiseButton;
    public Button glassesRandomiseButton;
    public Button glassesColourRandomiseButton;
    public Button earringsRandomiseButton;
    public Button earringColourRandomiseButton;
    public Button goodHabitRandomiseButton;
    public Button badHabitRandomiseButton;
    public Button hobby1RandomiseButton;
    public Button hobby2RandomiseButton;
    public Button hobby3RandomiseButton;
    public Button romanticRandomiseButton;
    public Button activeRandomiseButton;
    public Button controlRandomiseButton;
    public Button introvertRandomiseButton;
    public Button oldfashionedRandomiseButton;
    public Button guilty1RandomiseButton;
    public Button guilty2RandomiseButton;
    public Button guilty3RandomiseButton;

    /// <summary>
    /// Forty-four row buttons, again one per editable field.
    /// </summary>
    public Button genderRowButton;
    public Button sexualityRowButton;
    public Button outerTypeRowButton;
    public Button innerTypeRowButton;
    public Button occupationRowButton;
    public Button starRatingRowButton;
    public Button birthdayRowButton;
    public Button birthMonthRowButton;
    public Button skinRowButton;
    public Button noseRowButton;
    public Button faceRowButton;
    public Button mouthRowButton;
    public Button hairRowButton;
    public Button hairColourRowButton;
    public Button eyeRowButton;
    public Button eyeColourRowButton;
    public Button facialHairRowButton;
    public Button makeUpRowButton;
    public Button eyebrowRowButton;
    public Button innerClothesRowButton;
    public Button outerClothesRowButton;
    public Button innerClothesColourRowButton;
    public Button outerClothesColourRowButton;
    public Button headwearRowButton;
    public Button headwearColourRowButton;
    public Button accessoryRowButton;
    public Button accessoryColourRowButton;
    public Button glassesRowButton;
    public Button glassesColourRowButton;
    public Button earringsRowButton;
    public Button earringColourRowButton;
    public Button goodHabitRowButton;
    public Button badHabitRowButton;
    public Button hobby1RowButton;
    public Button hobby2RowButton;
    public Button hobby3RowButton;
    public Button guilty1RowButton;
    public Button guilty2RowButton;
    public Button guilty3RowButton;
    public Button activeRowButton;
    public Button romanticRowButton;
    public Button controlRowButton;
    public Button introvertRowButton;
    public Button modernRowButton;

    /// <summary>
    /// Whole-character actions, wired in Start to RandomiseCharacter, SaveCharacter and
    /// LoadCharacter.
    /// </summary>
    public Button randomiseButton;
    public Button exportButton;
    public Button importButton;
    /// <summary>
    /// A GameObject rather than a Button, so Start adds no listener for it.
    /// </summary>
    public GameObject exportField;

    /// <summary>
    /// Pop-up whose confirm and cancel buttons Start wires to ConfirmPopUp and CancelPopUp;
    /// popUpIndex is an int field that starts at 0.
    /// </summary>
    public GameObject popUp;
    public Button confirmPopUpButton;
    public Button cancelPopUpButton;
    int popUpIndex;

    /// <summary>
    /// Tab1 to Tab4 are wired in Start, in order, to BasicTab, AppearanceTab, ClothingTab and
    /// PersonalityTab.
    /// </summary>
    public Button Tab1;
    public Button Tab2;
    public Button Tab3;
    public Button Tab4;

    //Pages=============

    public GameObject Page1;
    /// <summary>
    /// Start checks Page1, Page2 and Page3 with activeInHierarchy to pick the setup to run; Page4
    /// is never tested.
    /// </summary>
    public GameObject Page2;
    public GameObject Page3;
    public GameObject Page4;

    //Bio


    public Button bioTab1;
    /// <summary>
    /// Start wires the five bio tabs, in order, to BasicBioTab, LikesBioTab, PersonalityBioTab,
    /// HabitsBioTab and GuiltyBioTab.
    /// </summary>
    public Button bioTab2;
    public Button bioTab3;
    public Button bioTab4;
    public Button bioTab5;

    public GameObject bioPage1;
    public GameObject bioPage2;
    public GameObject bioPage3;
    public GameObject bioPage4;
    public GameObject bioPage5;

    /// <summary>
    /// Replaced in Awake by Character.Create(), so any object assigned in the inspector is
    /// overwritten before it is used here.
    /// </summary>
    public Character character;
    public CharacterVisuals characterVisuals;
    public UIBio bio;

    /// <summary>
    /// The selected values are list numbers that Awake turns into lookup keys, with a zero added
    /// below 10: the 2 here becomes "#jobName02".
    /// </summary>
    int selectedOccupation = 2;

    /// <summary>
    /// Hobbies and guilty pleasures both build "#interestName" keys, so these six starting values
    /// (1, 10, 20, 30, 40, 50) come from one shared range and are all different.
    /// </summary>
    int selectedHobby1 = 1;
    int selectedHobby2 = 10;
    int selectedHobby3 = 20;
    int selectedGuiltyPleasure = 30;
    int selectedGuiltyPleasure2 = 40;
    int selectedGuiltyPleasure3 = 50;
    /// <summary>
    /// Starts at 31, the length of January, the month Awake sets.
    /// </summary>
    private int maxDaysInCurrentMonth = 31;

    /// <summary>
    /// The two habit kinds use different key prefixes, so both can start at 1 without producing the
    /// same key.
    /// </summary>
    int selectedBadHabit = 1;
    int selectedGoodHabit = 1;
    //Toggles
    bool sexualityLocked;
    /// <summary>
    /// The lock flags default to false, so every field starts unlocked.
    /// </summary>
    bool genderLocked;
    bool outerTypelocked;
    bool innerTypeLocked;
    bool occupationLocked;
    bool starRatingLocked;
    bool birthdayLocked;
    bool birthmonthLocked;
    bool skinToneLocked;
    bool faceTypeLocked;
    bool noseTypeLocked;
    bool mouthTypeLocked;
    bool hairStyleLocked;
    bool hairColourLocked;
    bool eyeStyleLocked;
    bool eyeColourLocked;
    bool facialHairLocked;
    bool makeUpLocked;
    bool eyebrowsLocked;
    bool innerLocked;
    bool innerColourLocked;
    bool outerLocked;
    bool outerColourLocked;
    bool headwearLocked;
    bool headwearColourLocked;
    bool accessoryLocked;
    bool accessoryColourLocked;
    bool glassesLocked;
    bool glassesColourLocked;
    bool earringsLocked;
    bool earringColourLocked;
    bool goodHabitLocked;
    bool badHabitLocked;
    bool hobby1Locked;
    bool hobby2Locked;
    bool hobby3Locked;
    bool guilt1Locked;
    bool guilt2Locked;
    bool guilt3Locked;
    bool activeLocked;
    bool controlLocked;
    bool introvertLocked;
    bool oldFashionedLocked;
    bool romanticLocked;

    void Awake()
    {
        // The shared singletons and PriceHelper are set up before Character.Create and
        // NewSpecificCharacter run, so those calls come after them.
        SpreadsheetDatabase.Instance.Initialise(false);
        GameWorld.Instance.Initialise();

        PriceHelper.Init();
        character = Character.Create();
        // The literal arguments here give the base character; the lines below then overwrite its
        // personality, birthday, occupation and appearance with fixed values.
        character.NewSpecificCharacter(0, 0, 1, 0, 1, false);
        // These personality settings are made before bio.Populate at the end of Awake, so the bio
        // is filled with them already applied.
        character.Personality.RevealAll();
        character.Personality.pActive = true;
        character.Personality.pControl = true;
        character.Personality.pIntro = true;
        character.Personality.pOld = true;
        character.Personality.pRom = true;
        // The star-sign block below reads these two fields, so they must be set before it runs.
        character.birthdayDay = 1;
        character.birthdayMonth = 1;

        // Each key follows the same rule: values 0 to 9 get a "0" after the prefix, and 10 or more
        // are appended as they are. With selectedGoodHabit = 1 this gives "#goodHabitName01". A
        // value of 100 would give "#goodHabitName100", and -1 would take the first branch and give
        // "#goodHabitName0-1".
        if (selectedGoodHabit<10)
        {
            character.Personality.goodHabit = "#goodHabitName0" + selectedGoodHabit.ToString();
        } else
        {
            character.Personality.goodHabit = "#goodHabitName" + selectedGoodHabit.ToString();
        }

        // Fills guilty-pleasure slots 0, 1 and 2 by index, so the collection must already hold at
        // least three entries. The starting values 30, 40 and 50 take the else branch, giving
        // "#interestName30", "#interestName40" and "#interestName50".
        if (selectedGuiltyPleasure < 10)
        {
            character.Personality.guiltyPleasures[0] = "#interestName0" + selectedGuiltyPleasure.ToString();
        }
        else
        {
            character.Personality.guiltyPleasures[0] = "#interestName" + selectedGuiltyPleasure.ToString();
        }

        if (selectedGuiltyPleasure2 < 10)
        {
            character.Personality.guiltyPleasures[1] = "#interestName0" + selectedGuiltyPleasure2.ToString();
        }
        else
        {
            character.Personality.guiltyPleasures[1] = "#interestName" + selectedGuiltyPleasure2.ToString();
        }

        if (selectedGuiltyPleasure3 < 10)
        {
            character.Personality.guiltyPleasures[2] = "#interestName0" + selectedGuiltyPleasure3.ToString();
        }
        else
        {
            character.Personality.guiltyPleasures[2] = "#interestName" + selectedGuiltyPleasure3.ToString();
        }

        // selectedBadHabit = 1 takes the padded branch, giving "#badHabitName01".
        if (selectedBadHabit<10)
        {
            character.Personality.badHabit = "#badHabitName0" + selectedBadHabit.ToString();
        } else
        {
            character.Personality.badHabit = "#badHabitName" + selectedBadHabit.ToString();
        }

        // selectedOccupation = 2 gives "#jobName02"; a value of 12 would give "#jobName12".
        if (selectedOccupation<10)
        {
            character.Occupation.occupationKey = "#jobName0" + selectedOccupation.ToString();
        } else
        {

            character.Occupation.occupationKey = "#jobName" + selectedOccupation.ToString();
        }
        // The hobby slots also need at least three existing entries. Traced: 1 gives
        // "#interestName01", 10 gives "#interestName10" and 20 gives "#interestName20".
        if (selectedHobby1 < 10)
        {
            character.Personality.hobbies[0] = "#interestName0" + selectedHobby1.ToString();
        } else
        {
            character.Personality.hobbies[0] = "#interestName" + selectedHobby1.ToString();
        }
        if (selectedHobby2 < 10)
        {
            character.Personality.hobbies[1] = "#interestName0" + selectedHobby2.ToString();
        } else
        {
            character.Personality.hobbies[1] = "#interestName" + selectedHobby2.ToString();
        }
        if (selectedHobby3 < 10)
        {
            character.Personality.hobbies[2] = "#interestName0" + selectedHobby3.ToString();
        }else
        {
            character.Personality.hobbies[2] = "#interestName" + selectedHobby3.ToString();
        }

        // Every appearance index is set to 1, so the first render uses these values whatever
        // NewSpecificCharacter chose.
        character.Appearance.colour_skin = 1;
        character.Appearance.colour_hair = 1;
        character.Appearance.hairstyle = 1;
        character.Appearance.facial_hair = 1;
        character.Appearance.accessories_body = 1;
        character.Appearance.colour_clothes_accessory = 1;
        character.Appearance.glasses = 1;
        character.Appearance.colour_glasses = 1;
        character.Appearance.accessories_hair = 1;
        character.Appearance.colour_hair_accessory = 1;
        character.Appearance.earring = 1;
        character.Appearance.colour_earring = 1;
        character.Appearance.clothing_outer = 1;
        character.Appearance.colour_clothes_outer = 1;
        character.Appearance.clothing_inner = 1;
        character.Appearance.colour_clothes_inner = 1;
        character.Appearance.face = 1;
        character.Appearance.eyebrows = 1;
        character.Appearance.eyes = 1;
        character.Appearance.colour_eyes = 1;
        character.Appearance.make_up = 1;
        character.Appearance.mouth = 1;
        character.Appearance.nose = 1;

        // Maps month and day to a star-sign index from 0 to 11. Each month has a cutoff day:
        // earlier days take one index and later days the next. From 21 March the sequence restarts
        // at 0, and from 22 December it returns to 9. The variable starts at 0, so a month outside
        // 1 to 12 leaves 0.
        int starsign = 0;
        // The day is not checked against the month's length: day 31 in month 2 just takes the
        // later branch and gives 11.
        if (character.birthdayMonth == 1)
        {

            // Traced with the Awake defaults: month 1, day 1 is below 21, so starsign = 9.
            if (character.birthdayDay < 21)
            {
                starsign = 9;
            } else
            {
                starsign = 10;
            }
        } else if (character.birthdayMonth == 2)
        {
            if (character.birthdayDay < 19)
            {
                starsign = 10;
            }
            else
            {
                starsign = 11;
            }
        }else if (character.birthdayMonth == 3)
        {
            // 20 March gives 11 and 21 March gives 0, where the index sequence starts again.
            if (character.birthdayDay < 21)
            {
                starsign = 11;
            }
            else
            {
                starsign = 0;
            }
        }else if (character.birthdayMonth == 4)
        {
            if (character.birthdayDay < 21)
            {
                starsign = 0;
            }
            else
            {
                starsign = 1;
            }
        }else if (character.birthdayMonth == 5)
        {
            if (character.birthdayDay < 21)
            {
                starsign = 1;
            }
            else
            {
                starsign = 2;
            }
        }else if (character.birthdayMonth == 6)
        {
            if (character.birthdayDay < 22)
            {
                starsign = 2;
            }
            else
            {
                starsign = 3;
            }
        }else if (character.birthdayMonth == 7)
        {
            if (character.birthdayDay < 23)
            {
                starsign = 3;
            }
            else
            {
                starsign = 4;
            }
        }else if (character.birthdayMonth == 8)
        {
            if (character.birthdayDay < 24)
            {
                starsign = 4;
            }
            else
            {
                starsign = 5;
            }
        }else if (character.birthdayMonth == 9)
        {
            if (character.birthdayDay < 24)
            {
                starsign = 5;
            }
            else
            {
                starsign = 6;
            }
        }else if (character.birthdayMonth == 10)
        {
            if (character.birthdayDay < 24)
            {
                starsign = 6;
            }
            else
            {
                starsign = 7;
            }
        }else if (character.birthdayMonth == 11)
        {
            if (character.birthdayDay < 23)
            {
                starsign = 7;
            }
            else
            {
                starsign = 8;
            }
        }else if (character.birthdayMonth == 12)
        {
            // 21 December gives 8 and 22 December gives 9, the same index as early January, which
            // closes the cycle.
            if (character.birthdayDay < 22)
            {
                starsign = 8;
            }
            else
            {
                starsign = 9;
            }
        }

        // Stored before the character is passed to the visuals, the avatar and the bio, so each of
        // them receives it with the horoscope already set.
        character.horoscopeNumber = starsign;
        // The visuals get their character reference first, because GenerateCharacter takes no
        // arguments.
        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        // The speech voice is then set through the avatar field, on the character just assigned to
        // it.
        GameWorld.GameState.player.avatar = character;
        GameWorld.GameState.player.avatar.speechVoice = 0;

        // The bio is filled last, after the horoscope, visuals and avatar steps have run.
        bio.Populate(character);


    }

    // Start is called before the first frame update
    void Start()
    {

        // The five button groups are set up through these calls first; the single global buttons
        // are wired after them.
        InitialiseRightButtons();
        InitialiseLeftButtons();
        InitialiseLockButtons();
        InitialiseRandomiseButtons();
        InitialiseRowButtons();
        // AddListener adds to a button's existing listeners, so any handlers set in the inspector
        // still run alongside these.
        Button rand = randomiseButton.GetComponent<Button>();
        rand.onClick.AddListener(RandomiseCharacter);

        Button ex = exportButton.GetComponent<Button>();
        ex.onClick.AddListener(SaveCharacter);

        Button im = importButton.GetComponent<Button>();
        im.onClick.AddListener(LoadCharacter);

        Button confirm = confirmPopUpButton.GetComponent<Button>();
        confirm.onClick.AddListener(ConfirmPopUp);

        Button cancel = cancelPopUpButton.GetComponent<Button>();
        cancel.onClick.AddListener(CancelPopUp);

        Button tabButton1 = Tab1.GetComponent<Button>();
        tabButton1.onClick.AddListener(BasicTab);
        Button tabButton2 = Tab2.GetComponent<Button>();
        tabButton2.onClick.AddListener(AppearanceTab);
        Button tabButton3 = Tab3.GetComponent<Button>();
        tabButton3.onClick.AddListener(ClothingTab);
        Button tabButton4 = Tab4.GetComponent<Button>();
        tabButton4.onClick.AddListener(PersonalityTab);

        // Runs the setup for the open page, checking Page1, then Page2, then Page3. If more than
        // one is active, the first one found wins. If none of the three is active,
        // PersonalityTabAwake runs whether or not Page4 is active.
        if (Page1.activeInHierarchy)
        {
            BasicTabAwake();
        } else if (Page2.activeInHierarchy)
        {
            AppearanceTabAwake();
        } else if (Page3.activeInHierarchy)
        {
            ClothingTabAwake();
        } else
        {
            PersonalityTabAwake();
        }

        // The bio tabs are wired after the page setup above; each adds a listener in the same way
        // as the main tabs.
        Button biotab1 = bioTab1.GetComponent<Button>();
        biotab1.onClick.AddListener(BasicBioTab);
        Button biotab2 = bioTab2.GetComponent<Button>();
        biotab2.onClick.AddListener(LikesBioTab);
        Button biotab3 = bioTab3.GetComponent<Button>();
        biotab3.onClick.AddListener(PersonalityBioTab);
        Button biotab4 = bioTab4.GetComponent<Button>();
        biotab4.onClick.AddListener(HabitsBioTab);
        Button biotab5 = bioTab5.GetComponent<Button>();
        biotab5.onClick.AddListener(GuiltyBioTab);




    }

}
