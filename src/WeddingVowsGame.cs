/*
 * Runs a memory mini-game over 6 to 8 paper items. Populate stores the difficulty, lays out the
 * items through Reset and shows a tutorial followed by the intro prompt. DoIntro plays each active
 * item's animation forward and starts a 10 s countdown that Update runs; at zero the animations
 * play in reverse and onIntroComplete fires a second later. Each round ChooseNextTopic draws an
 * unused topic and DoNextRound makes the items clickable; a press flips the item, shows Success or
 * Fail, may flip a wrong item back, hides the items and passes the chosen topic to onItemChosen.
 */
using DarkTonic.MasterAudio;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WeddingVowsGame : MonoBehaviour
{
    public Action onIntroComplete;
    public Action<WeddingVowsGameTopic> onItemChosen;

    public WeddingVowsGameItem[] itemsArray = null;
    public CanvasGroup itemsCanvasGroup = null;
    public AnimationPlayer itemsAnimPlayer = null;
    public UIResultsText resultsText = null;
    public GameObject cheatButtonObject = null;
    public TextMeshProUGUI countdownText = null;
    public Button fullscreenButton = null;
    public RectTransform itemLayoutTopRowRT = null;
    public RectTransform itemLayoutBottomRowRT = null;

    /// <summary>
    /// Difficulties 1, 2 and 3 give 6, 7 and 8 items.
    /// </summary>
    private int difficulty = 1;
    private KittyMessageUI kittyMessageUI = null;
    private int roundNumber = 0;

    /// <summary>
    /// Real topics not yet asked; Reset leaves six, and ChooseNextTopic removes one per round.
    /// </summary>
    private BetterList<WeddingVowsGameTopic> validTopicsList = new BetterList<WeddingVowsGameTopic>();
    private BetterList<int> cheatItemIndexList = new BetterList<int>();
    private WeddingVowsGameTopic currentTopic;
    private WeddingVowsGameItem lastSelectedItem = null;
    /// <summary>
    /// Seconds left in the countdown, run only while the component is enabled between DoIntro and
    /// reaching zero.
    /// </summary>
    private float timer = 0;
    private float lastTimeDisplayed = 0;

    public WeddingVowsGameTopic CurrentTopic
    {
        get { return this.currentTopic; }
    }

    public void Populate(int difficulty)
    {
        SceneToolbox.SetActive(gameObject, true);
        this.difficulty = difficulty;
        // Completion of the results text drives the end of each round.
        this.resultsText.AnimationCompleteDelegate = this.OnResultsTextAnimationComplete;

        this.kittyMessageUI = KittyMessageUI.MakeHUD();
        this.kittyMessageUI.position = KittyMessageScreenPosition.TopCenter;

        this.Reset();

        Top.Instance.ShowTutorialMessage("#tutWeddingGame1", this.ShowFirstKitty);
    }

    public void Reset()
    {
        SceneToolbox.SetActive(this.resultsText.gameObject, false);
        SceneToolbox.SetActive(this.countdownText.gameObject, false);
        SceneToolbox.SetActive(this.fullscreenButton.gameObject, true);

        int validItemCount = 6;
        if (this.difficulty == 2)
        {
            validItemCount = 7;
        }
        else if (this.difficulty == 3)
        {
            validItemCount = 8;
        }

        this.roundNumber = 0;
        this.validTopicsList.Clear();
        // Adds enum values 0 to 7, then the loop below removes random ones until six remain.
        for (int i = 0; i < 8; i++)
        {
            this.validTopicsList.Add((WeddingVowsGameTopic)i);
        }

        while (this.validTopicsList.Count > 6)
        {
            int removeIndex = UnityEngine.Random.Range(0, this.validTopicsList.Count);
            this.validTopicsList.RemoveAt(removeIndex);
        }

        // Holds the six topics, then Wrong1 at index 6 from difficulty 2 and Wrong2 at index 7 at
        // difficulty 3.
        WeddingVowsGameTopic[] allItemsArray = new WeddingVowsGameTopic[validItemCount];
        for (int i = 0; i < this.validTopicsList.Count; i++)
        {
            allItemsArray[i] = this.validTopicsList[i];
        }

        if (this.difficulty >= 2)
        {
            allItemsArray[this.validTopicsList.Count] = WeddingVowsGameTopic.Wrong1;
        }

        if (this.difficulty == 3)
        {
            allItemsArray[this.validTopicsList.Count + 1] = WeddingVowsGameTopic.Wrong2;
        }

        ToolBox.Shuffle(allItemsArray);

        // Difficulty 1 puts 3 items on each row; difficulty 2 puts 4 on top and 3 below;
        // difficulty 3 puts 4 and 4.
        int rowSplitIndex = (this.difficulty == 1) ? 3 : 4;
        for (int i = 0; i < this.itemsArray.Length; i++)
        {
            if (i < validItemCount)
            {
                this.itemsArray[i].SetTopicAndUpdatePaper(allItemsArray[i]);
                this.itemsArray[i].ShowPaperBack();

                if (i < rowSplitIndex)
                {
                    SceneToolbox.SetParent(this.itemsArray[i].gameObject, this.itemLayoutTopRowRT.gameObject, false);
                }
                else
                {
                    SceneToolbox.SetParent(this.itemsArray[i].gameObject, this.itemLayoutBottomRowRT.gameObject, false);
                }
            }
            else
            {
                // Only the tail past the count is hidden, so the loops that stop at the first
                // inactive item still visit every item in play.
                SceneToolbox.SetActive(this.itemsArray[i].gameObject, false);
            }
        }

        this.SetCollidersEnabled(false);
        SceneToolbox.SetActive(this.cheatButtonObject, false);
        this.itemsCanvasGroup.alpha = 1;
        // Disabling the component stops Update until DoIntro.
        this.enabled = false;
    }

    public void DoIntro()
    {
        this.enabled = true;
        // Ten-second look; the text starts at 10.
        this.timer = 10.0f;
        this.lastTimeDisplayed = this.timer;
        this.countdownText.text = this.timer.ToString("F0");
        SceneToolbox.SetActive(this.countdownText.gameObject, true);
        SceneToolbox.SetActive(this.fullscreenButton.gameObject, false);

        for (int i = 0; i < this.itemsArray.Length; i++)
        {
            if (!this.itemsArray[i].gameObject.activeSelf)
            {
                break;
            }

            this.itemsArray[i].AnimPlayer.Play(AnimationDirection.Forward);
        }

        MasterAudio.PlaySoundAndForget("vows_all_flipped_over");
    }

    public void ChooseNextTopic()
    {
        // The pick is removed from the list so each topic is asked at most once; with six topics
        // and five rounds, one is never asked.
        this.currentTopic = this.validTopicsList[UnityEngine.Random.Range(0, this.validTopicsList.Count)];
        this.validTopicsList.Remove(this.currentTopic);
    }

    public void DoNextRound()
    {
        this.roundNumber++;

        // The canvas group is fully opaque after Reset, so the first round goes straight to
        // MakePlayable; otherwise the hide animation plays backward and MakePlayable runs when it
        // ends.
        if (this.itemsCanvasGroup.alpha == 1)
        {
            this.MakePlayable();
        }
        else
        {
            this.itemsAnimPlayer.Play("hideProposalGameItems", AnimationDirection.Reverse, this.OnItemsMovedOnscreen);
        }
    }

    public void ItemPressed(WeddingVowsGameItem item)
    {
        this.HideKitty();
        this.SetCollidersEnabled(false);
        SceneToolbox.SetActive(this.cheatButtonObject, false);

        for (int i = 0; i < this.itemsArray.Length; i++)
        {
            if (!this.itemsArray[i].gameObject.activeSelf)
            {
                break;
            }

            // Clears any yellow cheat highlight.
            this.itemsArray[i].paperImage.color = Color.white;
        }

        this.lastSelectedItem = item;
        item.AnimPlayer.Play(AnimationDirection.Forward, this.OnSelectedItemAnimationFinished);
    }

    public bool CheckGameFinished()
    {
        // roundNumber is raised by DoNextRound, so this is true once five rounds have started.
        if (this.roundNumber == 5)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// For 20 coins, highlights in yellow the item with the current topic and one random face-down
    /// other item, leaving a choice of two.
    /// </summary>
    public void Cheat()
    {
        uint cheatCost = 20;
        if (Top.Instance.TryToMakePurchase(cheatCost))
        {
            SceneToolbox.SetActive(this.cheatButtonObject.gameObject, false);

            this.cheatItemIndexList.Clear();
            for (int i = 0; i < this.itemsArray.Length; i++)
            {
                if (!this.itemsArray[i].gameObject.activeSelf)
                {
                    break;
                }

                if (this.itemsArray[i].topic == this.currentTopic)
                {
                    this.itemsArray[i].paperImage.color = Color.yellow;
                }
                else if(this.itemsArray[i].Flipped == false)
                {
                    this.cheatItemIndexList.Add(i);
                }
            }

            int removeIndex = this.cheatItemIndexList[UnityEngine.Random.Range(0, this.cheatItemIndexList.Count)];
            this.itemsArray[removeIndex].paperImage.color = Color.yellow;
        }
    }

    private void OnSelectedItemAnimationFinished(string animName)
    {
        Vector3 resultsPositon = this.itemsCanvasGroup.transform.localPosition;
        if (this.currentTopic == this.lastSelectedItem.topic)
        {
            this.resultsText.Play("Success!", 1, resultsPositon, 200, UIResultsText.TextColor.Green);
            MasterAudio.PlaySoundAndForget("events_result_positive_02");
        }
        else
        {
            this.resultsText.Play("Fail!", 1, resultsPositon, 200, UIResultsText.TextColor.Red);
            MasterAudio.PlaySoundAndForget("events_result_negative_01");
        }
    }

    private void OnFlippedLastWrongItemFinished(string animName)
    {
        this.AnimateHideItems();
    }

    private void OnResultsTextAnimationComplete()
    {
        // After a wrong pick whose topic is still to be asked, that item is flipped face down
        // again so it stays hidden; decoys and already-asked topics stay face up.
        if (this.currentTopic != this.lastSelectedItem.topic && this.validTopicsList.Contains(this.lastSelectedItem.topic))
        {
            this.lastSelectedItem.AnimPlayer.Play(AnimationDirection.Reverse, this.OnFlippedLastWrongItemFinished);
        }
        else
        {
            this.AnimateHideItems();
        }
    }

    private void AnimateHideItems()
    {
        itemsAnimPlayer.Play("hideProposalGameItems", AnimationDirection.Forward, this.OnItemsMovedOffscreen);
        MasterAudio.PlaySound("generic_hud_item_appear");
    }

    private void MakePlayable()
    {
        this.itemsCanvasGroup.interactable = true;
        this.itemsCanvasGroup.blocksRaycasts = true;
        this.SetCollidersEnabled(true);

        this.ShowRoundKitty();
        SceneToolbox.SetActive(this.cheatButtonObject, true);
    }

    private void OnItemsMovedOnscreen(string clipName)
    {
        this.MakePlayable();
    }

    private void OnItemsMovedOffscreen(string clipName)
    {
        this.itemsCanvasGroup.interactable = false;
        this.itemsCanvasGroup.blocksRaycasts = false;

        if (this.onItemChosen != null)
        {
            this.onItemChosen(this.lastSelectedItem.topic);
        }
    }

    private void SetCollidersEnabled(bool enabled)
    {
        for (int i = 0; i < this.itemsArray.Length; i++)
        {
            this.itemsArray[i].SetCanClick(enabled);
        }
    }

    private void ShowFirstKitty()
    {
        string titleKey = "#kittyWeddingGame01";
        string descKey = "#kittyWeddingGame02";
        string titleText = GameText.GetString(titleKey);
        string descText = GameText.GetString(descKey);
        string kittyFaceKey = KittyUIHelper.GetKittyFaceForUIKey(titleKey);
        Top.Instance.Kitty.ShowMessageAndTitle(titleKey, titleText, descText, kittyFaceKey, this.kittyMessageUI, true);
        Top.Instance.Kitty.MakeCurrentMessageGlitzy();
        Top.Instance.Kitty.SetScale(0.95f);
    }

    private void ShowRoundKitty()
    {
        string titleText = GameText.GetString("#kittyWeddingVowsGame01");
        // Swaps @vowTopic for a TextMeshPro sprite tag, e.g. Love becomes
        // <sprite="Wedding_Vows_Game" name="love">.
        titleText = titleText.Replace("@vowTopic", string.Format("<sprite=\"Wedding_Vows_Game\" name=\"{0}\">", WeddingVowsGameItem.GetIconSpriteName(this.currentTopic)));
        string kittyFaceKey = KittyUIHelper.GetKittyFaceForUIKey("#kittyWeddingVowsGame01");
        Top.Instance.Kitty.ShowTitle("#kittyWeddingVowsGame01", titleText, kittyFaceKey, this.kittyMessageUI, true);
        Top.Instance.Kitty.MakeCurrentMessageGlitzy();
        Top.Instance.Kitty.SetScale(0.85f);
    }

    private void HideKitty()
    {
        Top.Instance.Kitty.Hide(true);
    }

    private void Update()
    {
        this.timer -= Time.deltaTime;

        if (this.timer <= 0)
        {
            // Disabled first so this branch runs only once.
            this.enabled = false;

            for (int i = 0; i < this.itemsArray.Length; i++)
            {
                if (!this.itemsArray[i].gameObject.activeSelf)
                {
                    break;
                }

                this.itemsArray[i].AnimPlayer.Play(AnimationDirection.Reverse);
            }

            MasterAudio.PlaySoundAndForget("vows_all_flipped_over");

            this.HideKitty();

            SceneToolbox.SetActive(this.countdownText.gameObject, false);
            this.countdownText.transform.localScale = Vector3.one;
            // onIntroComplete fires one game second after the items play back.
            CoroutineUtils.AfterGameSecondsCoroutine(1.0f, () =>
            {
                if (this.onIntroComplete != null)
                {
                    this.onIntroComplete();
                }
            });
        }
        else
        {
            // Fractional part of the seconds left; the digit scales from about 1.25 just below a
            // whole second down to 1.0 at it, e.g. timer 9.5 gives 1 + 0.25 × 0.25 = 1.0625.
            float seconds = this.timer - Mathf.Floor(this.timer);
            float scale = 1.0f + (0.25f * seconds * seconds);
            this.countdownText.transform.localScale = new Vector3(scale, scale, 1);
            // Floor shows 9 for 9.5, so the 10 set by DoIntro lasts only until the first frame.
            this.countdownText.text = Mathf.Floor(this.timer).ToString("F0");

            // A tick sounds each time a whole second passes: starting from 10 the first comes once
            // timer reaches 9, and lastTimeDisplayed is then rounded up to the current whole
            // second so later ticks follow the seconds; below 3 the alert sound is used.
            if (this.lastTimeDisplayed - this.timer >= 1.0f)
            {
                this.lastTimeDisplayed = Mathf.Ceil(this.timer);

                if (this.timer < 3)
                {
                    MasterAudio.PlaySoundAndForget("vows_clocktick_alert");
                }
                else
                {
                    MasterAudio.PlaySoundAndForget("vows_clocktick_normal");
                }
            }
        }
    }

    public string GetTopicText(WeddingVowsGameTopic topic)
    {
        string topicText = string.Empty;
        // English names for the eight real topics; decoys, None and any other value give Error.
        switch (topic)
        {
            case WeddingVowsGameTopic.Death:
                topicText = GameText.Hardcoded("Death");
                break;
            case WeddingVowsGameTopic.Future:
                topicText = GameText.Hardcoded("Future");
                break;
            case WeddingVowsGameTopic.Health:
                topicText = GameText.Hardcoded("Health");
                break;
            case WeddingVowsGameTopic.Love:
                topicText = GameText.Hardcoded("Love");
                break;
            case WeddingVowsGameTopic.Loyalty:
                topicText = GameText.Hardcoded("Loyalty");
                break;
            case WeddingVowsGameTopic.Strength:
                topicText = GameText.Hardcoded("Strength");
                break;
            case WeddingVowsGameTopic.Time:
                topicText = GameText.Hardcoded("Time");
                break;
            case WeddingVowsGameTopic.Wealth:
                topicText = GameText.Hardcoded("Wealth");
                break;
            default:
                topicText = GameText.Hardcoded("Error");
                break;
        }

        return topicText;
    }
}
