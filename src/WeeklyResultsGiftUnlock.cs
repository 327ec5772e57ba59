/*
 * Runs the gift-unlock sequence on the weekly results screen as a small state machine advanced by
 * taps. StartUnlock picks a gift whose rarity equals the number of missions completed, drawn from
 * gifts at in-town, non-utility places of interest. It grants that gift to the player and shows
 * the first kitty message. Each Continue call then moves Start to Sponser (sponsor character and
 * location picture), Sponser to UnlockGift (the kitty shrinks, the sponsor fades, the GiftUnlock
 * panel opens), and UnlockGift to None. At None, achievements are checked and the results screen
 * is told the sequence finished. The GiftUnlock panel's completion callback calls Continue to make
 * that last step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WeeklyResultsGiftUnlock : MonoBehaviour 
{
    public enum Flow
    {
        None,
        Start,
        Sponser,
        UnlockGift
    }
    
    public GiftUnlock giftUnlock;
    public GameObject kittyGO;
    public KittyMessage kittyMessage;
    public CanvasGroup sponsorCanvasGroup;
    public UICharacterVisuals sponsorCharacter;
    public RectTransform sponsorLocationRT;
    public UIImage sponsorLocationImage;

    private WeeklyResultsScreen resultsScreen;
    /// <summary>
    /// None means no sequence is running, and Continue returns false in that state.
    /// </summary>
    private Flow flow = Flow.None;
    /// <summary>
    /// Starting values; ChooseGiftToUnlock overwrites both when it picks a gift.
    /// </summary>
    private string giftKey = "#giftName01";
    private string giftLocation = "#location001";

    private void Awake()
    {
        resultsScreen = GetComponent<WeeklyResultsScreen>();
        // The unlock panel stays hidden until ShowGiftUnlockCoroutine populates it.
        SceneToolbox.SetActive(giftUnlock.gameObject, false);
    }

    public void StartUnlock()
    {
        flow = Flow.Start;
        int missionsComplete = GameWorld.GameState.player.weeklyMissions.NumberOfMissionsComplete();

        string key = "#kittyWRGiftUnlock001";
        // Two and three missions get their own message; any other count, including zero or more
        // than three, uses the first.
        if (missionsComplete == 2)
        {
            key = "#kittyWRGiftUnlock002";
        }
        else if (missionsComplete == 3)
        {
            key = "#kittyWRGiftUnlock003";
        }

        string text = GameText.GetString(key);
        text = text.Replace("@playerFirstName", GameWorld.GameState.player.firstName);
        text = text.Replace("@numMissions", missionsComplete.ToString());

        ShowKittyMessage(key, text, "positive");
        resultsScreen.ShowTapToContinueButton();

        // The mission count doubles as the gift rarity tier, so 2 missions choose among rarity-2
        // gifts.
        ChooseGiftToUnlock(missionsComplete);

        // Runs after ChooseGiftToUnlock so the location badge matches the chosen gift.
        sponsorLocationImage.ChangeSprite(LocationHelper.GetSpriteNameForLocation(giftLocation));
        sponsorLocationImage.SetNativeSize();

        // add this gift to give it priority when picking out the character to populate the picture
        GameWorld.GameState.player.gifts.AddGift(giftKey);
    }

    /// <summary>
    /// Returns true while the sequence still has steps to show, and false once it is idle or has
    /// just finished, so the caller knows whether its tap was consumed.
    /// </summary>
    public bool Continue()
    {
        if (flow == Flow.None)
            return false;

        switch (flow)
        {
            case Flow.Start:
            {
                flow = Flow.Sponser;

                // The sponsor is the character tied to the gift's location. Their gender number
                // picks the pronoun, with 0 giving the him string.
                Character sponsorCharacter = GameWorld.GameState.GetPlaceOfInterestCharacter(giftLocation);

                this.sponsorCharacter.character = sponsorCharacter;
                this.sponsorCharacter.GenerateCharacter();
                CharacterAnimator animator = this.sponsorCharacter.GetComponent<CharacterAnimator>();
                animator.ChangeExpression("happy player");

                string text = GameText.GetString("#kittyWRGiftUnlockSponsor");
                text = text.Replace("@npcFirstName", sponsorCharacter.firstName);
                text = text.Replace("@npcHimHer", sponsorCharacter.genderNumber == 0 ? GameText.GetString("#himPronoun") : GameText.GetString("#herPronoun"));
                text = text.Replace("@location", GameText.GetString(giftLocation));

                ShowKittyMessage("#kittyWRGiftUnlockSponsor", text, "positive");

                // The coroutine shows the tap button again only after the picture has landed.
                StartCoroutine(ShowSponserPictureCoroutine());

                break;
            }
            case Flow.Sponser:
            {
                SceneToolbox.SetActive(kittyMessage.gameObject, false);
                flow = Flow.UnlockGift;
                StartCoroutine(ShowGiftUnlockCoroutine());
                break;	
            }
            case Flow.UnlockGift:
            {
                // Cleared before the callbacks so any further Continue returns false.
                flow = Flow.None;
                CheckGiftAchievements(giftKey);
                resultsScreen.FinishGiftSequence();
                return false;
            }
        }

        return true;
    }

    private IEnumerator ShowSponserPictureCoroutine()
    {
        // Captures the designed end pose, then starts the card 2.5 times larger, tilted 3 degrees
        // and offset, and tweens it home over 0.4 s. The extra 0.5 s wait lets it settle before
        // the location badge pops in from zero scale.
        yield return new WaitForSeconds(1f);

        SceneToolbox.SetActive(sponsorCanvasGroup.gameObject, true);
        SceneToolbox.SetActive(sponsorLocationRT.gameObject, false);

        Vector3 endPosition = sponsorCanvasGroup.transform.localPosition;
        Vector3 endRotationEuler = sponsorCanvasGroup.transform.rotation.eulerAngles;
        sponsorCanvasGroup.transform.localPosition = new Vector3(300, 650f, 0f);
        sponsorCanvasGroup.transform.rotation = Quaternion.Euler(0f, 0f, 3f);
        sponsorCanvasGroup.transform.localScale = new Vector3(2.5f, 2.5f, 1f);

        float tweenDuration = 0.4f;
        LeanTween.moveLocal(sponsorCanvasGroup.gameObject, endPosition, tweenDuration).setEaseInCubic();
        LeanTween.rotateLocal(sponsorCanvasGroup.gameObject, endRotationEuler, tweenDuration).setEaseInCubic();
        LeanTween.scale(sponsorCanvasGroup.gameObject, Vector3.one, tweenDuration).setEaseInCubic();
        
        yield return new WaitForSeconds(tweenDuration + 0.5f);

        SceneToolbox.SetActive(sponsorLocationRT.gameObject, true);
        sponsorLocationRT.transform.localScale = new Vector3(0f, 0f, 1f);

        LTDescr scaleLocationTween = LeanTween.scale(sponsorLocationRT.gameObject, Vector3.one, 0.35f);
        scaleLocationTween.setEaseOutBack();
        yield return new WaitForSeconds(scaleLocationTween.time);

        resultsScreen.ShowTapToContinueButton();
    }

    private IEnumerator ShowGiftUnlockCoroutine()
    {
        // The kitty shrinks over 0.35 s and the sponsor card starts fading 0.2 s in, so the two
        // overlap. The panel opens half a second after the fade ends.
        LTDescr kittyScaleTween = LeanTween.scale(kittyGO, Vector3.zero, 0.35f);
        kittyScaleTween.setEase(LeanTweenType.easeInBack);

        yield return new WaitForSeconds(0.2f);

        LTDescr alphaTween = TweenHelper.TweenAlpha(sponsorCanvasGroup, 1f, 0f, 0.75f);

        yield return new WaitForSeconds(alphaTween.time + 0.5f);

        // The callback is set before Populate; when the panel finishes, Continue advances from
        // UnlockGift to None.
        giftUnlock.onComplete = OnGiftUnlockComplete;
        giftUnlock.Populate(giftKey);
    }

    private void OnGiftUnlockComplete()
    {
        Continue();
    }

    private void ShowKittyMessage(string key, string text, string expression)
    {
        SceneToolbox.SetActive(kittyMessage.gameObject, true);
        // The expression argument only goes to the results screen's kitty; the voice line is
        // looked up by the message key.
        kittyMessage.ShowSpeechAndTitle(text, string.Empty, "positive");
        resultsScreen.SetKittyExpression(expression);
        Top.Instance.sceneRoot.VocalTools.PlayKittyVoice("positive", key);
    }

    private void ChooseGiftToUnlock(int giftRarity)
    {
        // Pick a gift based on the rarity, and that is in a location the player is unlocking this week
        Dictionary<string, string> gifts = new Dictionary<string, string>();

        SpreadsheetTable giftTable = SpreadsheetDatabase.Instance.GetTable("gifts");
        int giftLocationIndex = giftTable.GetColumnIndexByName("Location");
        int giftRarityIndex = giftTable.GetColumnIndexByName("Rarity");

        // get the building names and add up the number of items in that location of that rarity
        for (int i = 0; i < GameWorld.GameState.kittyvilleBuildings.Count; i++)
        {
            Building building = GameWorld.GameState.kittyvilleBuildings[i];
            if (building.buildingType == BuildingType.PlaceOfInterest 
                && LocationHelper.IsLocationAUtility(building.spreadsheetKey) == false 
                && LocationHelper.IsOutOfTownLocation(building.spreadsheetKey) == false)
            {
                // Row 0 is skipped and column 0 holds the gift key. Each gift must appear only
                // once, because Dictionary.Add throws on a duplicate key.
                for (int j = 1; j < giftTable.arrayData.Length; j++)
                {
                    if (ToolBox.StringCompare(giftTable.arrayData[j][giftLocationIndex], building.spreadsheetKey))
                    {
                        int giftRarityTier = int.Parse(giftTable.arrayData[j][giftRarityIndex]);
                        if (giftRarityTier == giftRarity)
                        {
                            string key = giftTable.arrayData[j][0];
                            gifts.Add(key, building.spreadsheetKey);
                        }
                    }
                }
            }
        }

        // 50% chance of unlocking a new gift
        bool unlockNew = ToolBox.RandomBool();
        if (unlockNew)
        {
            // choose from the gifts we haven't unlocked already, if any
            BetterList<string> possibleGiftKeys = new BetterList<string>();
            foreach(KeyValuePair<string, string> gift in gifts)
            {
                possibleGiftKeys.Add(gift.Key);
            }

            // Walks backwards so removals don't shift unvisited indices, and stops removing once
            // one key is left. Owned A, new B and owned C leave just B; if all are owned, one
            // owned gift remains.
            for (int i = possibleGiftKeys.Count - 1; i >= 0; i--)
            {
                if (possibleGiftKeys.Count > 1 && GameWorld.GameState.player.gifts.ownedGiftsDict.ContainsKey(possibleGiftKeys[i]))
                {
                    possibleGiftKeys.RemoveAt(i);
                }
            }

            // After shuffling, the first key is a random pick from what remains.
            ToolBox.Shuffle(possibleGiftKeys);

            giftKey = possibleGiftKeys[0];
            giftLocation = gifts[giftKey];
        }
        else
        {
            // just choose a gift at random from the ones available
            int randomIndex = Random.Range(0, gifts.Count);
            // Random.Range with ints excludes the upper bound, so the index is a valid position in
            // the dictionary's enumeration order, and this loop walks to it.
            int i = 0;
            foreach(KeyValuePair<string, string> gift in gifts)
            {
                if (i == randomIndex)
                {
                    giftKey = gift.Key;
                    giftLocation = gift.Value;
                    break;
                }
                i++;
            }
        }
    }

    private void CheckGiftAchievements(string giftKey)
    {
        SpreadsheetTable giftTable = SpreadsheetDatabase.Instance.GetTable("gifts");
        int giftRarityIndex = giftTable.GetColumnIndexByName("Rarity");

        SpreadsheetTableRow giftRow = giftTable.GetRowByKey(giftKey);
        // The count includes the gift added in StartUnlock, since it was granted before this
        // check.
        int giftRarity = int.Parse(giftRow.GetValueFromColumnIndex(giftRarityIndex));

        int numUnlockedGifts = 0;

        // count the owned gifts of the same rarity
        for (int i = 1; i < giftTable.arrayData.Length; i++)
        {
            // Owned gifts are counted across the whole table for this rarity, not only at this
            // week's locations.
            int rarity = int.Parse(giftTable.arrayData[i][giftRarityIndex]);
            if (rarity == giftRarity)
            {
                if (GameWorld.GameState.player.gifts.ownedGiftsDict.ContainsKey(giftTable.arrayData[i][0]))
                {
                    numUnlockedGifts++;
                }
            }
        }

        string achievementKey = "#achievement01";
        // Rarity 2 and 3 map to their own achievements; any other rarity uses the first.
        if (giftRarity == 2)
            achievementKey = "#achievement02";
        else if (giftRarity == 3)
            achievementKey = "#achievement03";

        int achievementTarget = GameWorld.GameState.player.achievements.GetAchievementTarget(achievementKey);
        // Reaching the target unlocks the achievement; otherwise the count is reported as progress
        // against the target.
        if (numUnlockedGifts >= achievementTarget)
        {
            GameWorld.GameState.player.achievements.UnlockAchievement(achievementKey);
        }
        else
        {
            GameWorld.GameState.player.achievements.UpdateAchievementProgress(achievementKey, numUnlockedGifts, achievementTarget);
        }
    }
}
