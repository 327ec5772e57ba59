/*
 * Shows a popup for a selected town building that lists the characters there, page by page, and
 * shows or hides its action buttons (upgrade, move, relocate, kick, demolish, info, appointment)
 * from building type, occupancy and progression unlocks. Populate stores the building, sets the
 * buttons and then calls Refresh, which rebuilds the pooled character rows. Refresh also runs on
 * every in-game hour through the HourChanged subscription. Button handlers read the stored
 * building, write their selections into GameWorld.GameState and hand control to the scene root's
 * flow. The alert checks read charactersAtLocationList, so they reflect the latest Refresh, and
 * Hide empties that list.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using System.Linq;

public class UILocationPopup : MonoBehaviour
{
	public TextMeshProUGUI locationNameText;

    [SerializeField]
    private GameObject characterEntryPrefab;

    [SerializeField]
    private GameObject sharedActivityPrefab;

    [SerializeField]
    private int numEntriesPerPage = 4;

    /// <summary>
    /// Pooled row objects now on screen; HidePopulatedLocationUI returns each one to ObjectPool and
    /// empties this list before any rebuild.
    /// </summary>
    private BetterList<GameObject> characterEntries = new BetterList<GameObject>();

    public TextMeshProUGUI emptyLocationText;

    public Button emptyLocationApplicantsButton;

    /// <summary>
    /// On-screen size of the bubble, taken as its sizeDelta multiplied per axis by its world scale,
    /// e.g. 200x100 at lossy scale 0.5 gives 100x50.
    /// </summary>
    public Vector2 size { get { return new Vector2(bubble.sizeDelta.x * bubble.transform.lossyScale.x, bubble.sizeDelta.y * bubble.transform.lossyScale.y); } }

    private KittyvilleSceneRoot sceneRoot;

    public RectTransform footerRegion;
    public Button pageUpButton;
    public Button pageDownButton;

    public Button demolishButton;
    /// <summary>
    /// Populate assigns the same building here and to currentKittyvilleBuilding; Refresh and the
    /// alert checks read this one.
    /// </summary>
    private KittyvilleBuilding currentBuilding;

    /// <summary>
    /// Zero-based page; PageUp and PageDown change it without bounds and Refresh clamps it to the
    /// valid range.
    /// </summary>
    private int pageIndex;
    /// <summary>
    /// Characters listed by the latest Refresh, sorted by first name; the alert checks also use it
    /// to look up who is present.
    /// </summary>
    private BetterList<Character> charactersAtLocationList = new BetterList<Character>();
    public TextMeshProUGUI pageNumberText;

    [SerializeField]
    private GameObject content;
    [SerializeField]
    private RectTransform bubble;
    [SerializeField]
    private Button moveButton;

    [SerializeField]
    private Button movePOIButton;

    [SerializeField]
    private Button upgradeButton;

    [SerializeField]
    private Button infoButton;

    [SerializeField]
    private Button kickButton;
    private KittyvilleBuilding currentKittyvilleBuilding;

    public Button appointmentButton;

    void Start()
    {
        // Rebuild the rows every game hour so the schedules shown stay current; Refresh does
        // nothing while the popup is inactive.
        GameWorld.GameState.gameSimulation.HourChanged += OnGameTimeHourChanged;
    }

    void OnDestroy()
    {
        // Unsubscribe so the simulation stops calling back into a destroyed popup.
        GameWorld.GameState.gameSimulation.HourChanged -= OnGameTimeHourChanged;
    }


    public void Populate(Vector3 spawnPosition, KittyvilleBuilding kittyvilleBuilding)
    {
        // Must run before any button handler or Refresh, since they all dereference the building
        // stored here.
        this.currentKittyvilleBuilding = kittyvilleBuilding;
        SceneToolbox.SetActive(gameObject, true);
        transform.position = spawnPosition;
        // Drop rows left from a previously shown building before filling in the new one.
        HidePopulatedLocationUI();
        if (kittyvilleBuilding.building.buildingType == BuildingType.House)
        {
            this.locationNameText.text = LocationHelper.GetLocationNameFromKey(kittyvilleBuilding.building.spreadsheetKey);

            string upgradedKey = LocationHelper.GetUpgradeKeyForHouse(kittyvilleBuilding.building.spreadsheetKey);
            bool hasUnlockedNextHouseLevel = false;
            if (!string.IsNullOrEmpty(upgradedKey))
            {
                // The upgrade is gated on the tier after the town's current affluence level, e.g.
                // affluence level 2 checks the unlock "house tier 3".
                int affluenceLevel = LocationHelper.GetLocationAffluenceLevel(kittyvilleBuilding.building.townKey);
                string nextHouseEra = string.Format("house tier {0}", affluenceLevel + 1);
                hasUnlockedNextHouseLevel = GameWorld.GameState.player.progression.IsUnlocked(nextHouseEra);
            }

            if (GameWorld.GameState.player.progression.IsUnlocked("houseUpgrade"))
            {
                // Shown only when houseUpgrade is unlocked, an upgrade key exists and the next
                // tier is unlocked.
                SceneToolbox.SetActive(upgradeButton.gameObject, string.IsNullOrEmpty(upgradedKey) ? false : hasUnlockedNextHouseLevel);
            }
            else
            {
                SceneToolbox.SetActive(upgradeButton.gameObject, false);
            }
        }
        else
        {
            this.locationNameText.text = LocationHelper.GetLocationNameFromKey(kittyvilleBuilding.building.spreadsheetKey);
            SceneToolbox.SetActive(upgradeButton.gameObject, false);
        }


        // Out-of-town locations are never demolishable; in-town ones only when no couple lives
        // there and demolition is unlocked.
        if (LocationHelper.IsOutOfTownLocation(kittyvilleBuilding.building.spreadsheetKey))
        {
            SceneToolbox.SetActive(demolishButton.gameObject, false);
        }
        else
        {
            bool hasOccupant = currentKittyvilleBuilding.building.couple != null;


            if (!hasOccupant && GameWorld.GameState.player.progression.IsUnlocked("demolition"))
            {
                SceneToolbox.SetActive(demolishButton.gameObject, true);
            }
            else
            {
                SceneToolbox.SetActive(demolishButton.gameObject, false);
            }
        }

        // Looked up here and reused by every handler, which therefore rely on Populate having run.
        sceneRoot = GetComponentInParent<KittyvilleSceneRoot>();

        if (kittyvilleBuilding.building.buildingType == BuildingType.House && kittyvilleBuilding.building.couple != null)
        {
            SceneToolbox.SetActive(movePOIButton.gameObject, false);
            bool hasEmptyHouse = false;

            // Moving a couple needs somewhere to go, so look for any house without a couple.
            for (int i = 0; i < (GameWorld.GameState.kittyvilleBuildings.size); i++)
            {
                Building building = GameWorld.GameState.kittyvilleBuildings[i];
                if (building.buildingType == BuildingType.House && building.couple == null)
                {
                    hasEmptyHouse = true;
                    break;
                }
            }
            if (GameWorld.GameState.player.progression.IsUnlocked("houseMove"))
            {
                bool showMoveButton = hasEmptyHouse && kittyvilleBuilding.building.couple != null;
                SceneToolbox.SetActive(this.moveButton.gameObject, showMoveButton);
            }
            else
            {
                SceneToolbox.SetActive(this.moveButton.gameObject, false);
            }
            SceneToolbox.SetActive(kickButton.gameObject, GameWorld.GameState.player.progression.IsUnlocked("kickCouple"));
        }
        else if (kittyvilleBuilding.building.buildingType == BuildingType.PlaceOfInterest &&
                 GameWorld.GameState.player.progression.IsUnlocked("POIMove") &&
                 !LocationHelper.IsOutOfTownLocation(kittyvilleBuilding.building.spreadsheetKey))
        {
            // In-town points of interest with POIMove unlocked offer only the relocate button.
            SceneToolbox.SetActive(kickButton.gameObject, false);
            SceneToolbox.SetActive(moveButton.gameObject, false);
            SceneToolbox.SetActive(movePOIButton.gameObject, true);
        }
        else
        {
            // All other cases, such as empty houses, out-of-town places or a locked POI move, show
            // none of the three.
            SceneToolbox.SetActive(kickButton.gameObject, false);
            SceneToolbox.SetActive(moveButton.gameObject, false);
            SceneToolbox.SetActive(movePOIButton.gameObject, false);

        }

        SceneToolbox.SetActive(infoButton.gameObject, kittyvilleBuilding.building.buildingType == BuildingType.PlaceOfInterest &&
                 (!LocationHelper.IsOutOfTownLocation(kittyvilleBuilding.building.spreadsheetKey)));

        // A newly opened building always starts on the first page.
        pageIndex = 0;

        // Set before Refresh, which reads it.
        currentBuilding = kittyvilleBuilding;

        Refresh();

        // Removing before adding leaves exactly one subscription however often Populate is called.
        sceneRoot.kittyvilleInput.onEmptySpaceClicked -= OnEmptySpaceClicked;
        sceneRoot.kittyvilleInput.onEmptySpaceClicked += OnEmptySpaceClicked;
        // Restore every house indicator, then hide this building's one while the popup is open;
        // Hide shows them all again.
        sceneRoot.kittyvilleController.ShowHouseIndicators();
        sceneRoot.mapOverlay.HideIndicator(currentKittyvilleBuilding.building);
        // The appointment button appears only for the salon.
        SceneToolbox.SetActive(appointmentButton.gameObject, ToolBox.StringCompare(currentBuilding.building.spreadsheetKey, LocationHelper.salon));
    }

    public void MakeAppointmentButtonPressed()
    {
        // Clear any previously selected client before opening the salon scheduling flow.
        GameWorld.GameState.client = null;
        ScheduleEventScreen.ScheduleSalonAppointment(null);
        (Top.Instance.sceneRoot as KittyvilleSceneRoot).Flow(KittyvilleSceneFlow.ScheduleEvent);
    }

    private void OnEmptySpaceClicked()
    {
        // Ignore clicks while hidden, and clicks that land on UI, so presses on the popup's own
        // buttons don't close it.
        if (this.gameObject.activeSelf && !IsPointerOverUI())
        {
            Hide();
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("gui_back_generic");
        }
    }

    public void UpgradeHouseButtonPressed()
    {
        // The popup is hidden before the question box opens; cancelling reopens the building
        // indicator rather than this popup directly.
        Hide();
        sceneRoot.questionBoxScreen.Populate("Would you like to upgrade this house?", LocationHelper.GetUpgradeCostForHouse(currentBuilding.building.spreadsheetKey), OnConfirmUpgrade, OnCancelUpgrade, "Upgrade", "Cancel");
        sceneRoot.Flow(KittyvilleSceneFlow.QuestionBox);
    }

    private void OnCancelUpgrade()
    {
        sceneRoot.MoveFlowBack();
        sceneRoot.kittyvilleController.OpenBuildingIndicator(currentKittyvilleBuilding);
    }

    private void OnConfirmUpgrade()
    {
        // Leave the question box flow first, whether or not the purchase succeeds.
        sceneRoot.MoveFlowBack();
        // When the cost cannot be paid nothing else changes and the popup stays hidden.
        bool couldPurchase = Top.Instance.TryToMakePurchase(LocationHelper.GetUpgradeCostForHouse(currentBuilding.building.spreadsheetKey));

        if (couldPurchase)
        {
            // Upgrade by replacement: find the building by town key, remove its scene object, swap
            // in the upgraded spreadsheet key, place a new object at the same grid cell and commit
            // it through the build area.
            Building building = GameWorld.GameState.GetBuilding(currentKittyvilleBuilding.building.townKey);
            sceneRoot.kittyvilleBuilder.RemoveBuilding(sceneRoot.kittyvilleBuilder.FindKittyvilleBuildingForBuilding(building), false, true);
            building.spreadsheetKey = LocationHelper.GetUpgradeKeyForHouse(building.spreadsheetKey);
            KittyvilleBuilding kittyvilleBuilding = sceneRoot.kittyvilleBuilder.PlaceBuildingAtFloorGridIndex(building.gridPositionX, building.gridPositionY, building, true);

            sceneRoot.kittyvilleBuilder.buildArea.currentBuilding = kittyvilleBuilding;
            sceneRoot.kittyvilleBuilder.buildArea.PlaceCurrentBuilding(false);
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("map_erect_house");
            Hide();
        }
    }

    public void MoveCoupleButtonPressed()
    {
        KittyvilleBuilding building = currentKittyvilleBuilding;
        // Both partners' activities for the current game hour are checked; any participant ID that
        // belongs to neither partner sets the stranger flag.
        ScheduleActivity activity = building.building.couple.character1.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour);
        bool char1IsSleeping = activity.scheduleType == ScheduleActivityType.Sleep;

        bool char1IsWithStranger = false;
        if (activity.otherCharacterIDs.size > 0)
        {
            for (int i = 0; i < activity.otherCharacterIDs.size; i++)
            {
                if (activity.otherCharacterIDs[i] != building.building.couple.character2.GetCharacterID() && activity.otherCharacterIDs[i] != building.building.couple.character1.GetCharacterID())
                {
                    char1IsWithStranger = true;
                }
            }
        }


        activity = building.building.couple.character2.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour);

        bool char2IsSleeping = activity.scheduleType == ScheduleActivityType.Sleep;
        // From here the flag is true when either partner is asleep.
        char1IsSleeping |= char2IsSleeping;

        if (activity.otherCharacterIDs.size > 0)
        {
            for (int i = 0; i < activity.otherCharacterIDs.size; i++)
            {
                if (activity.otherCharacterIDs[i] != building.building.couple.character1.GetCharacterID() && activity.otherCharacterIDs[i] != building.building.couple.character2.GetCharacterID())
                {
                    char1IsWithStranger = true;
                }
            }
        }

        // Sleep is checked first, so a sleeping couple gets that message even when a stranger is
        // also present.
        if (char1IsSleeping)
        {
            sceneRoot.ShowMessage("#kittyMoveHouse002", KittyMessageUI.MakeDefault());
            return;
        }

        if (char1IsWithStranger)
        {
            sceneRoot.ShowMessage("#kittyMoveHouse001", KittyMessageUI.MakeDefault());
            return;
        }

        // The MoveIn flow reads these: the couple to move, with no target building chosen yet.
        GameWorld.GameState.movingCouple = currentBuilding.building.couple;
        GameWorld.GameState.currentCouple = currentBuilding.building.couple;
        GameWorld.GameState.currentBuilding = null;
        sceneRoot.Flow(KittyvilleSceneFlow.MoveIn);
    }

    public void MovePOIButtonPressed()
    {
        string locationKey = currentKittyvilleBuilding.building.spreadsheetKey;

        // A point of interest can move only when nobody is there and the build area reports that
        // it can be placed.
        if (LocationHelper.GetCharactersAtLocation(locationKey, true).Count > 0)
        {
            sceneRoot.ShowMessage("#kittyMovePOI001", KittyMessageUI.MakeDefault());
        }
        else if (!sceneRoot.kittyvilleBuilder.buildArea.CanBuildingBePlaced(locationKey))
        {
            sceneRoot.ShowMessage("#kittyMovePOI002", KittyMessageUI.MakeDefault());
        }
        else
        {
            sceneRoot.Flow(KittyvilleSceneFlow.MoveLocation, locationKey);
        }
    }

    public void DemolishButtonPressed()
    {
        KittyvilleBuilding building = currentKittyvilleBuilding;

        bool canDestroyBuilding = true;
        bool showPeopleInHouseMessage = false;
        // Any character whose current-hour activity is at this building's town key blocks
        // demolition and selects the occupants message; null activities are skipped.
        BetterList<Character> characters = GameWorld.GameState.GetFullListOfCharacters();
        for (int i = 0; i < characters.size; i++)
        {
            ScheduleActivity activity = characters[i].schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour);
            if (activity != null && ToolBox.StringCompare(activity.location, building.building.townKey))
            {
                canDestroyBuilding = false;
                showPeopleInHouseMessage = true;
            }
        }

        if (canDestroyBuilding)
        {
            // With nobody present, a TownInspection planned at this building still blocks
            // demolition, with its own message.
            for (int i = 0; i < GameWorld.GameState.plannedEvents.Count; i++)
            {
                if (GameWorld.GameState.plannedEvents[i].eventType == PlannedEventType.TownInspection && ToolBox.StringCompare(GameWorld.GameState.plannedEvents[i].locationKey, building.building.townKey))
                {
                    canDestroyBuilding = false;
                }
            }
        }

        if (!canDestroyBuilding)
        {
            // Pause the game clock before showing the refusal message.
            sceneRoot.uiKittyvilleOverlay.gameClock.SetTimePaused(true);
            if (showPeopleInHouseMessage)
            {
                sceneRoot.ShowMessage("#kittyDestroyBuilding001", KittyMessageUI.MakeDefault());
            }
            else
            {
                sceneRoot.ShowMessage("#kittyDestroyBuilding003", KittyMessageUI.MakeDefault());
            }
        }
        else
        {
            // The demolition flow reads its target from GameState.currentBuilding.
            GameWorld.GameState.currentBuilding = currentKittyvilleBuilding.building;
            Hide();
            sceneRoot.Flow(KittyvilleSceneFlow.DemolishBuilding);
        }
    }

    public void KickButtonPressed()
    {
        // Eviction is refused while traffic cars are moving.
        if (!sceneRoot.kittyvilleController.traffic.areCarsMoving)
        {
            GameWorld.GameState.currentCouple = currentKittyvilleBuilding.building.couple;
            sceneRoot.Flow(KittyvilleSceneFlow.EvictCouple);
        }
        else
        {
            sceneRoot.ShowMessage("#kittyBlockMapAction001", KittyMessageUI.MakeDefault());
        }
    }

    public void Hide()
    {
        // With the list cleared, the alert checks find no characters until the next Refresh.
        charactersAtLocationList.Clear();
        SceneToolbox.SetActive(gameObject, false);
        // Hide can run before Populate has assigned sceneRoot, hence the null checks.
        if (sceneRoot != null && sceneRoot.kittyvilleController != null)
        {
            sceneRoot.kittyvilleController.ShowHouseIndicators();
        }
    }

    public void CharacterButtonPressed(Character character)
    {
        //Record which person entry we pressed on!
        if (character != null)
        {
            // Recorded as the client; when the character has a major or minor alert the client is
            // cleared again and the HelpCharacter flow opens instead of CharacterOverview.
            GameWorld.GameState.client = character;
        }
        
        if (CharacterHasMajorAlertToDisplay(character, currentBuilding.building) || CharacterHasMinorAlertToDisplay(character, currentBuilding.building))
        {
            GameWorld.GameState.client = null;
            sceneRoot.Flow(KittyvilleSceneFlow.HelpCharacter);
        }
        else
        {
            sceneRoot.Flow(KittyvilleSceneFlow.CharacterOverview);
        }
        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("gui_generic_select");
    }

    public void HideButtonPressed()
    {
        Hide();
    }

    //Invoked by the UI
    public void PageUp()
    {
        // No bound is applied here; Refresh clamps an index past the last page back to the last
        // page.
        pageIndex += 1;
        Refresh();
    }

    //Invoked by the UI
    public void PageDown()
    {
        pageIndex -= 1;
        Refresh();
    }

    public void ViewApplicantsButtonPressed()
    {
        // The applicants flow reads the building from GameState.currentBuilding.
        GameWorld.GameState.currentBuilding = currentBuilding.building;
        sceneRoot.Flow(KittyvilleSceneFlow.KittyTowersWithBlackBook);
    }

    public void InfoButtonPressed()
    {
        sceneRoot.Flow(KittyvilleSceneFlow.BuildingInShop, currentBuilding.building.spreadsheetKey);
    }

    public void Refresh()
    {
        // Nothing is rebuilt while hidden; Populate activates the object before it calls this.
        if (this.gameObject.activeSelf)
        {
            HidePopulatedLocationUI();

            // The ref overload refills the existing list.
            charactersAtLocationList = LocationHelper.GetCharactersAtLocation(currentBuilding.building, ref charactersAtLocationList);
            KittyvilleTraffic kittyvilleTraffic = (Top.Instance.sceneRoot as KittyvilleSceneRoot).kittyvilleController.traffic;
            int characterIndex = 0;
            if (kittyvilleTraffic.areCarsMoving)
            {
                // Iterate backwards so RemoveAt never skips the element shifted into the removed
                // slot.
                for (characterIndex = charactersAtLocationList.size - 1; characterIndex >= 0; characterIndex--)
                {
                    if (kittyvilleTraffic.IsCharacterTravelling(charactersAtLocationList[characterIndex]))
                    {
                        charactersAtLocationList.RemoveAt(characterIndex);
                    }
                }
            }

            CharacterCouple coupleInHouse = currentBuilding.building.couple;
            // Residents are always added, once each, even when elsewhere; they then get the
            // away-style row.
            if (coupleInHouse != null)
            {
                if (!charactersAtLocationList.Contains(coupleInHouse.character1))
                    charactersAtLocationList.Add(coupleInHouse.character1);

                if (!charactersAtLocationList.Contains(coupleInHouse.character2))
                    charactersAtLocationList.Add(coupleInHouse.character2);
            }

            // Sorted by first name so page contents follow alphabetical order.
            charactersAtLocationList.Sort(new BetterList<Character>.CompareFunc(delegate (Character a, Character b)
            {
                return a.firstName.CompareTo(b.firstName);
            }));

            if (charactersAtLocationList.size > 0)
            {
                // E.g. 9 characters at 4 per page gives ceil(2.25) = 3 pages; a pageIndex of 5 is
                // clamped to 2 and -1 to 0.
                int numPages = (int)Mathf.Ceil((float)charactersAtLocationList.size / numEntriesPerPage);

                if (pageIndex < 0)
                {
                    pageIndex = 0;
                }
                else if (pageIndex >= numPages)
                {
                    pageIndex = numPages - 1;

                }

                HideEmptyLocationUI();

                if (numPages > 1)
                {
                    SceneToolbox.SetActive(footerRegion.gameObject, true);
                    // Page down is enabled past the first page and page up before the last; the
                    // label is one-based, e.g. "Page 3/3".
                    pageDownButton.interactable = pageIndex > 0;
                    pageUpButton.interactable = pageIndex < numPages - 1;

                    pageNumberText.text = string.Format("Page {0}/{1}", pageIndex + 1, numPages);

                }
                else
                {
                    SceneToolbox.SetActive(footerRegion.gameObject, false);
                }

                // Characters actually at the building; listed characters missing from it, such as
                // absent residents, get an away row.
                BetterList<Character> atLocationChars = LocationHelper.GetCharactersAtLocation(currentBuilding.building, true);

                // Fills the slots from pageIndex * numEntriesPerPage onward, e.g. page index 2 of
                // 9 characters covers list index 8 only.
                for (int i = 0; i < numEntriesPerPage; i++)
                {
                    int charListIndex = pageIndex * numEntriesPerPage + i;
                    if (charListIndex < charactersAtLocationList.size)
                    {
                        if (!atLocationChars.Contains(charactersAtLocationList[charListIndex]))
                        {
                            GameObject characterEntry = ObjectPool.Instantiate<GameObject>(characterEntryPrefab);
                            SceneToolbox.SetParent(characterEntry, content, false);
                            UILocationPopupCharacter characterPopup = characterEntry.GetComponent<UILocationPopupCharacter>();
                            characterPopup.Populate(charactersAtLocationList[charListIndex], GameWorld.GameTime.CurrentHour, false);
                            CheckIfCharacterHasProblemsToDisplay(charactersAtLocationList[charListIndex], null, characterPopup);

                            characterPopup.onCharacterPopupClicked = CharacterButtonPressed;
                            characterEntries.Add(characterEntry);
                        }
                        else
                        {
                            // Present characters whose activity has no other participants get a
                            // normal at-location row.
                            bool isWithSomeone = charactersAtLocationList[charListIndex].schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour).otherCharacterIDs.size > 0;
                            if (!isWithSomeone)
                            {
                                GameObject characterEntry = ObjectPool.Instantiate<GameObject>(characterEntryPrefab);
                                SceneToolbox.SetParent(characterEntry, content, false);
                                UILocationPopupCharacter characterPopup = characterEntry.GetComponent<UILocationPopupCharacter>();
                                characterPopup.Populate(charactersAtLocationList[charListIndex], GameWorld.GameTime.CurrentHour, true);
                                CheckIfCharacterHasProblemsToDisplay(charactersAtLocationList[charListIndex], null, characterPopup);

                                characterPopup.onCharacterPopupClicked = CharacterButtonPressed;
                                characterEntries.Add(characterEntry);
                            }
                            else
                            {
                                // In a shared activity only its owner produces a row, a shared
                                // entry paired with the first other participant; other
                                // participants add nothing, so a page can show fewer rows than
                                // numEntriesPerPage.
                                ScheduleActivity actvity = charactersAtLocationList[charListIndex].schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour);
                                if (charactersAtLocationList[charListIndex].GetCharacterID() == actvity.eventOwnerID && actvity.otherCharacterIDs.size > 0)
                                {
                                    GameObject characterEntry = ObjectPool.Instantiate<GameObject>(sharedActivityPrefab);
                                    SceneToolbox.SetParent(characterEntry, content, false);
                                    UILocationPopupSharedActivity sharedPopup = characterEntry.GetComponent<UILocationPopupSharedActivity>();

                                    Character char1 = charactersAtLocationList[charListIndex];
                                    Character char2 = GameWorld.GameState.GetCharacterByID(actvity.otherCharacterIDs[0]);

                                    sharedPopup.Populate(char1, char2, GameWorld.GameTime.CurrentHour);
                                    CheckIfCharacterHasProblemsToDisplay(char1, char2, sharedPopup.characterPopup1);
                                    CheckIfCharacterHasProblemsToDisplay(char2, char1, sharedPopup.characterPopup2);

                                    sharedPopup.onCharacterPopupClicked = CharacterButtonPressed;
                                    characterEntries.Add(characterEntry);
                                }
                            }
                        }

                    }

                }
            }
            else // show empty location text
            {
                // No characters at all: show the empty-state panel instead.
                SetupEmptyLocationText();
            }
        }
    }

    void SetupEmptyLocationText()
    {
        // The applicants button starts hidden and is shown only for an empty house after more than
        // one couple has moved in, or with skipInitialStatup.
        HidePopulatedLocationUI();
        SceneToolbox.SetActive(emptyLocationText.transform.parent.gameObject, true);
        SceneToolbox.SetActive(emptyLocationApplicantsButton.gameObject, false);
        if (currentBuilding != null)
        {
            if (currentBuilding.building.buildingType == BuildingType.House)
            {
                if (currentBuilding.building.couple != null)
                {
                    // The placeholders are replaced with the two residents' first names.
                    string emptyText = GameText.Hardcoded("@characterFirstName1 and @characterFirstName2 are out at the moment. Look around town to find them!");
                    emptyText = emptyText.Replace("@characterFirstName1", currentBuilding.building.couple.character1.firstName);
                    emptyText = emptyText.Replace("@characterFirstName2", currentBuilding.building.couple.character2.firstName);
                    emptyLocationText.text = emptyText;
                }
                else
                {
                    int numCouplesMovedIn = GameWorld.GameState.stats.GetIntStatValue(StatStrings.totalCouplesMovedIn);
                    if (numCouplesMovedIn > 1 || GameDebug.skipInitialStatup)
                    {
                        emptyLocationText.text = GameText.Hardcoded("This house is currently unoccupied. You can choose a new couple to move in from your black book!");
                        SceneToolbox.SetActive(emptyLocationApplicantsButton.gameObject, true);
                    }
                    else
                    {
                        emptyLocationText.text = GameText.Hardcoded("This house is currently unoccupied. Upgrade your residents permit to move more couples in!");
                    }

                }
            }
            else // its a POI
            {
                int currentHour = GameWorld.GameTime.CurrentHour;
                if (LocationHelper.IsLocationOpen(currentBuilding.building.townKey, currentHour) == false)
                {
                    SpreadsheetTable placesTable = SpreadsheetDatabase.Instance.GetTable("places");
                    SpreadsheetTableRow placeRow = placesTable.GetRowByKey(currentBuilding.building.spreadsheetKey);
                    // Opening and closing hours are parsed from columns 16 and 17 of the
                    // building's row in the places table and printed with two digits, e.g. 9 and
                    // 17 give "09:00 - 17:00"; int.Parse throws on a non-numeric cell.
                    int openingHour = int.Parse(placeRow.GetValueFromColumnIndex(16));
                    int closingHour = int.Parse(placeRow.GetValueFromColumnIndex(17));
                    emptyLocationText.text = GameText.Hardcoded(string.Format("This location is currently closed to the public.\nOpening Hours ({0:00}:00 - {1:00}:00)", openingHour, closingHour));
                }
                else
                {
                    emptyLocationText.text = GameText.Hardcoded("There is no-one here at the moment.");
                }
            }
        }
    }

    private void OnGameTimeHourChanged(int hour)
    {
        Refresh();
    }

    private void HidePopulatedLocationUI()
    {
        // Each row goes back to the pool; the footer is hidden here and Refresh shows it again
        // only when there is more than one page.
        for (int i = 0; i < characterEntries.size; i++)
        {
            ObjectPool.Destroy(characterEntries[i]);
        }

        characterEntries.Clear();
        SceneToolbox.SetActive(footerRegion.gameObject, false);
    }

    private void HideEmptyLocationUI()
    {
        // Hiding the text's parent hides the whole empty-state panel.
        SceneToolbox.SetActive(emptyLocationText.transform.parent.gameObject, false);
    }

    public bool CharacterHasMajorAlertToDisplay(Character character, Building building)
    {
        bool result = false;
        // A major alert needs at least one planned event for this character here and now; a
        // two-character event cancels it when the character is waiting for player action with the
        // other participant or that participant is not in charactersAtLocationList.
        BetterList<PlannedEvent> eventsToIgnore = LocationHelper.PlannedEventsForCharacterAtLocationAndCurrentTime(character, building);
        if (eventsToIgnore.size > 0)
        {
            result = true;

            for (int i = 0; i < eventsToIgnore.size; i++)

            {
                if (!eventsToIgnore[i].isValidSingleCharacterEvent)
                {
                    Character otherCharInEvent = GameWorld.GameState.GetCharacterByID(eventsToIgnore[i].otherCharacterID);
                    if (character.IsWaitingForPlayerActionWithCharacter(otherCharInEvent))
                    {
                        result = false;
                        break;
                    }

                    Character charInEvent = ToolBox.Find<Character>(charactersAtLocationList, delegate (Character c) { return c.GetCharacterID() == eventsToIgnore[i].otherCharacterID; });
                    if (charInEvent == null)
                    {
                        result = false;
                        break;
                    }
                }
            }
        }

        return result;
    }

    public bool CharacterHasMinorAlertToDisplay(Character character, Building building)
    {
        // A minor alert needs a player event whose client is listed here and whose other party is
        // either listed here or is this building's point-of-interest character.
        BetterList<PlayerEvent> eventsToIgnore = LocationHelper.PlayerEventsForCharacterAtLocation(character, building.townKey);
        for (int i = 0; i < eventsToIgnore.size; i++)
        {
            PlayerEvent event_ = eventsToIgnore[i];
            Character ownerChar = ToolBox.Find<Character>(charactersAtLocationList, delegate (Character c) { return c.GetCharacterID() == event_.clientCharacterID; });
            if (ownerChar != null)
            {
                Character otherChar = ToolBox.Find<Character>(charactersAtLocationList, delegate (Character c) { return c.GetCharacterID() == event_.otherCharacterID; });
                if (otherChar == null)
                {
                   // The other party may be the point-of-interest character, who is not in the
                   // list, so check that as a fallback.
                   Character poiChar = GameWorld.GameState.GetPlaceOfInterestCharacter(building.townKey);
                    if (poiChar.GetCharacterID() == event_.otherCharacterID)
                    {
                        otherChar = poiChar;
                    }
                }

                if (otherChar != null)
                {
                    return true;
                }
            }
        }

        return false;
    }

    void CheckIfCharacterHasProblemsToDisplay(Character character, Character otherCharacter, UILocationPopupCharacter popup)
    {
        // Defaults to no alert; out-of-town buildings never show one, and neither does a character
        // waiting for player action with otherCharacter.
        UILocationPopupCharacter.ProblemAlert alert = UILocationPopupCharacter.ProblemAlert.Hide;

        if (!LocationHelper.IsOutOfTownLocation(currentBuilding.building.spreadsheetKey))
        {
            if (!character.IsWaitingForPlayerActionWithCharacter(otherCharacter))
            {
                if (CharacterHasMajorAlertToDisplay(character, currentBuilding.building))
                {
                    alert = UILocationPopupCharacter.ProblemAlert.MajorAlert;
                }
                else if (CharacterHasMinorAlertToDisplay(character, currentBuilding.building))
                {
                    alert = UILocationPopupCharacter.ProblemAlert.MinorAlert;
                }
            }
        }

        popup.ShowResolveProblemAlert(alert);
    }

    bool IsPointerOverUI()
    {
        // On non-mobile platforms check the mouse pointer, then check each touch that has not
        // ended or been cancelled, by finger id.
        if (!Application.isMobilePlatform && UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
            return true;

        for (int i = 0; i < Input.touchCount; ++i)
        {
            Touch touch = Input.touches[i];
            if (touch.phase != TouchPhase.Canceled && touch.phase != TouchPhase.Ended)
                if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(touch.fingerId))
                    return true;
        }

        return false;
    }
}
