/*
 * Runs one memory round in which topic clouds float up and the player then picks the topic that
 * matches the round's goal. Populate stores a shuffled topic pool and the difficulty once, and
 * each NewRound then picks a goal that avoids recent repeats and tops up the on-screen topics. It
 * also shows an intro message, and closing that message starts the goal's spawner. Spawners create
 * pooled clouds, and each cloud calls CloudReachedTop and CloudFinishedMovement as it moves. When
 * the last cloud finishes, the choice buttons appear. ConfirmButtonPressed grades the pick, and
 * once the results animation ends onRoundComplete reports it.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class DreamsGame :  MonoBehaviour
{
    /// <summary>
    /// Goal values are cast from the ints 0 to (int)LastToTop in GetNewRoundGoal, so LastToTop must
    /// stay the last member.
    /// </summary>
    public enum RoundGoal
    {
        TimesAppeared,
        BackgroundColor,
        DidntAppear,
        Largest,
        Smallest,
        FirstToTop,
        LastToTop
    }

    /// <summary>
    /// Six goals are playable because GetNewRoundGoal drops BackgroundColor from the seven members.
    /// Once at least six rounds are recorded, RemoveGoalIfChosenRecently only blocks a goal seen in
    /// the last five rounds.
    /// </summary>
    const int numberOfUniqueRoundGoals = 6;

    /// <summary>
    /// Invoked with true when the chosen button's topic name matches the correct topic, and only
    /// after the results text animation completes.
    /// </summary>
    public System.Action<bool> onRoundComplete;

    public GameObject dreamCloudParent;
    public GameObject cloudPrefab;
    public DreamsGameColors colors;
    public Vector2 spawnPosMin;
    public Vector2 spawnPosMax;
    /// <summary>
    /// Passed with reachedTopPositionY to each cloud's StartAnimation. The clouds report reaching
    /// them through CloudReachedTop and CloudFinishedMovement.
    /// </summary>
    public float endPositionY;
    public float reachedTopPositionY;

    public RectTransform gameParentRT;
    public RectTransform uiParentRT;

    public CanvasGroup cloudsCanvasGroup;
    public UIResultsText resultsText;

    public RectTransform itemLayoutTopRowRT;
    public RectTransform itemLayoutBottomRowRT;
    public DreamsGameButton[] topRowButtonArray;
    public DreamsGameButton[] bottomRowButtonArray;
    public CanvasGroup choiceButtonCanvasGroup;

    public Button confirmButton;

    public GameObject cheatButtonPrefab;
    public GameObject cheatButtonParent;

    /// <summary>
    /// Empty when nothing is chosen, including after Cheat clears a selection it disabled.
    /// </summary>
    public string LastTopicName
    {
        get
        {
            if (chosenButton == null)
                return string.Empty;

            return chosenButton.topicName;
        }
    }
    
    private GameObject cheatButtonObject;
    /// <summary>
    /// Spawners use this list's Count as their loop counter, so it must be empty when a round
    /// starts. CloudFinishedMovement removes each cloud, and the answer UI opens when the count
    /// reaches zero.
    /// </summary>
    private BetterList<DreamsGameCloudItem> spawnedCloudList = new BetterList<DreamsGameCloudItem>();
    /// <summary>
    /// Grows by one goal each NewRound. HasGoalAppearedInLastRounds reads it from the newest end.
    /// </summary>
    private BetterList<RoundGoal> previousRoundGoalList = new BetterList<RoundGoal>();
    private int difficulty = 1;
    private BetterList<DreamsGameButton> choiceButtonList = new BetterList<DreamsGameButton>();

    /// <summary>
    /// Holds the stored pool. SetupRoundTopics removes topics from its front as they move into
    /// roundTopicList.
    /// </summary>
    private BetterList<PairsGameTopic> topicList = new BetterList<PairsGameTopic>();
    /// <summary>
    /// Topics shown this round, at most maxNumberOfRoundTopics. A correctly answered topic is
    /// removed so the next round refills it from the pool. After a wrong answer the same set stays.
    /// </summary>
    private BetterList<PairsGameTopic> roundTopicList = new BetterList<PairsGameTopic>();

    private uint cheatCost;
    private bool cheatedThisRound;

    private RoundGoal currentRoundGoal;
    private PairsGameTopic correctTopic;
    private DreamsGameColorTypes correctColorType;
    private BetterList<DreamsGameColorTypes> colorsToUseList = new BetterList<DreamsGameColorTypes>();

    /// <summary>
    /// Filled by CloudReachedTop and read only for the FirstToTop and LastToTop goals.
    /// StartFirstLastRound resets both to null so the previous round's clouds are not reused.
    /// </summary>
    private DreamsGameCloudItem firstCloudToTop;
    private DreamsGameCloudItem lastCloudToTop;

    // - BUTTONS
    private DreamsGameButton chosenButton;
    // - /BUTTONS

    public float defaultCloudScale = 0.8f;

    // topic specific
    private int maxNumberOfRoundTopics = 3;
    /// <summary>
    /// The clickthrough setup waits for a tap, so its close can start the round through
    /// MessageFinishedDelegate. The display setup is used for the question shown beside the choice
    /// buttons.
    /// </summary>
    private KittyMessageUI kittyMessageClickthroughUI;
    private KittyMessageUI kittyMessageDisplayUI;

    /// <summary>
    /// Shows the cloud area, hides the choice UI, and prepares per-session state. Call it before
    /// the first NewRound.
    /// </summary>
    public void Populate(BetterList<PairsGameTopic> topicList, int difficulty)
    {
        SceneToolbox.SetActive(gameObject, true);
        SceneToolbox.SetActive(gameParentRT.gameObject, true);
        SceneToolbox.SetActive(uiParentRT.gameObject, false);
        SceneToolbox.SetActive(resultsText.gameObject, false);

        // get total topics to use, shuffled
        ToolBox.Shuffle<PairsGameTopic>(topicList);
        // The stored list is the one that was just shuffled, and SetupRoundTopics later removes
        // topics from it.
        this.topicList = topicList;
        this.difficulty = difficulty;

        // difficulty affects the number of topics per round
        switch (difficulty)
        {
            // Any difficulty other than 1 to 3 keeps the previous value, which starts at 3. Every
            // spawner uses topics plus one clouds, so difficulty 2 gives 4 topics and 5 clouds.
            case 1:
                maxNumberOfRoundTopics = 3;
                break;
            case 2:
                maxNumberOfRoundTopics = 4;
                break;
            case 3:
                maxNumberOfRoundTopics = 5;
                break;
        }

        // setup kitty
        kittyMessageClickthroughUI = KittyMessageUI.MakeHUD();
        kittyMessageClickthroughUI.position = KittyMessageScreenPosition.TopCenter;
        kittyMessageClickthroughUI.tapToContinue = true;
        kittyMessageDisplayUI = KittyMessageUI.MakeHUD();
        kittyMessageDisplayUI.position = KittyMessageScreenPosition.TopCenter;

        // declare animation complete
        resultsText.AnimationCompleteDelegate = OnResultsTextAnimationComplete;

        // The cost is read before LoadObjects because LoadObjects writes it into the cheat
        // button's Coin text.
        cheatCost = PriceHelper.GetPrice("#cheat_dreams");

        LoadObjects();
    }

    /// <summary>
    /// Resets the view for a new round and shows the intro message. Clouds are not spawned until
    /// that message closes.
    /// </summary>
    public void NewRound()
    {
        SceneToolbox.SetActive(gameObject, true);
        SceneToolbox.SetActive(gameParentRT.gameObject, true);
        SceneToolbox.SetActive(uiParentRT.gameObject, false);

        // CloudFinishedMovement fades the clouds to zero, so each later round fades them back in.
        if(cloudsCanvasGroup.alpha < 1f)
        {
            TweenHelper.TweenAlpha(cloudsCanvasGroup, 0f, 1f, 0.25f);
        }

        // The goal is chosen before it is recorded, so it is not counted against itself.
        currentRoundGoal = GetNewRoundGoal();
        // Also picks correctTopic at random. For FirstToTop and LastToTop, CloudFinishedMovement
        // replaces that pick.
        SetupRoundTopics();

        previousRoundGoalList.Add(currentRoundGoal);

        cheatedThisRound = false;
        ShowPreRoundKitty();
    }
	
    /// <summary>
    /// Called by a choice button. It makes that button the only highlighted one and lets the player
    /// confirm.
    /// </summary>
    public void ButtonPressed(DreamsGameButton button)
    {
        chosenButton = button;

        for(int i = 0; i < choiceButtonList.Count; ++i)
        {
            // Buttons that Cheat disabled are skipped, so they keep their disabled look.
            if (choiceButtonList[i].gameObject.activeSelf && choiceButtonList[i].ButtonController.interactable)
            {
                choiceButtonList[i].SetNormal();
            }
        }

        button.SetHighlighted();
        confirmButton.interactable = true;
    }

    /// <summary>
    /// Grades the current pick. Confirm is only interactable while chosenButton is set, because
    /// ButtonPressed enables it and Cheat disables it when it clears the choice.
    /// </summary>
    public void ConfirmButtonPressed()
    {
        Top.Instance.Kitty.Hide();

        SceneToolbox.SetActive(confirmButton.gameObject, false);
        SceneToolbox.SetActive(cheatButtonObject.gameObject, false);
        choiceButtonCanvasGroup.interactable = false;

        // The results text appears where the choice buttons sit.
        Vector3 resultsTextPos = choiceButtonCanvasGroup.transform.localPosition;

        bool success = ToolBox.StringCompare(correctTopic.topicName, chosenButton.topicName);

        if (success)
        {
            resultsText.Play(GameText.Hardcoded("Success!"), 1f, resultsTextPos, 200f, UIResultsText.TextColor.Green);

            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("events_result_positive_02");

            // Removing the topic frees a slot that SetupRoundTopics refills from the pool next
            // round.
            roundTopicList.Remove(correctTopic);
        }
        else
        {
            resultsText.Play(GameText.Hardcoded("Fail!"), 1f, resultsTextPos, 200f, UIResultsText.TextColor.Red);
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("events_result_negative_01");

            // On a wrong pick, the correct button pulses to 1.15 scale and back, repeating six
            // times, to show the answer.
            for(int i = 0; i < choiceButtonList.Count; ++i)
            {
                if(ToolBox.StringCompare(choiceButtonList[i].topicName, correctTopic.topicName))
                {
                    LTDescr tween = LeanTween.scale(choiceButtonList[i].gameObject, new Vector3(1.15f, 1.15f, 1f), 0.2f);
                    tween.setLoopPingPong();
                    tween.setRepeat(6);
                }
            }
        }
    }

    /// <summary>
    /// Called by each cloud when its movement ends. When the last cloud ends, the round moves to
    /// the question.
    /// </summary>
    public void CloudFinishedMovement(DreamsGameCloudItem cloudItem)
    {
        // remove any clouds that are finished movement
        spawnedCloudList.Remove(cloudItem);

        if (spawnedCloudList.Count == 0)
        {
            // set answer
            if (currentRoundGoal == RoundGoal.LastToTop)
            {
                correctTopic = lastCloudToTop.topic;
                print(correctTopic.topicName);
            }
            else if (currentRoundGoal == RoundGoal.FirstToTop)
            {
                correctTopic = firstCloudToTop.topic;
                print(correctTopic.topicName);
            }

            // fade out clouds
            TweenHelper.TweenAlpha(cloudsCanvasGroup, 1f, 0f, 0.25f);

            // show question UI (possibly with delay)
            CoroutineUtils.AfterGameSecondsCoroutine(0.25f, () =>
            {
                SceneToolbox.SetActive(gameParentRT.gameObject, false);
                SceneToolbox.SetActive(uiParentRT.gameObject, true);
                SetupUIAfterGame();
            });
        }
    }

    /// <summary>
    /// The first caller becomes the first cloud, and every later call overwrites the last cloud.
    /// </summary>
    public void CloudReachedTop(DreamsGameCloudItem cloudItem)
    {
        if (firstCloudToTop == null)
            firstCloudToTop = cloudItem;
        
        lastCloudToTop = cloudItem;
    }

    #region Round Creation
    private RoundGoal GetNewRoundGoal()
    {
        // Builds every goal, then removes the ones that repeat too soon. If all are removed,
        // every goal except the one played last round is offered again.
        BetterList<RoundGoal> goalList = new BetterList<RoundGoal>();

        // Seven values including BackgroundColor, which is removed next.
        int goalsCount = (int) RoundGoal.LastToTop + 1;

        for (int i = 0; i < goalsCount; ++i)
        {
            goalList.Add((RoundGoal)i);
        }

        // The Background Color goal has been removed
        goalList.Remove(RoundGoal.BackgroundColor);

        int prevGoalIndex;

        // On the first round nothing is filtered, so any of the six playable goals can be picked.
        if (previousRoundGoalList.Count > 0)
        {
            prevGoalIndex = previousRoundGoalList.Count - 1;

            // double biggest / smallest goals
            RemoveGoalIfChosenRecently(goalList, RoundGoal.Largest);
            RemoveGoalIfChosenRecently(goalList, RoundGoal.Smallest);

            // Largest and Smallest are paired. If Largest was filtered out and was last round's
            // goal, Smallest is dropped too, so one size question does not directly follow the
            // other. The mirror case works the same way.
            if (goalList.Contains(RoundGoal.Smallest) && goalList.Contains(RoundGoal.Largest) == false)
            {
                if (HasGoalAppearedInLastRounds(1, RoundGoal.Largest))
                {
                    goalList.Remove(RoundGoal.Smallest);
                }
            }
            else if (goalList.Contains(RoundGoal.Smallest) == false && goalList.Contains(RoundGoal.Largest))
            {
                if (HasGoalAppearedInLastRounds(1, RoundGoal.Smallest))
                {
                    goalList.Remove(RoundGoal.Largest);
                }
            }

            // double first/last goals
            RemoveGoalIfChosenRecently(goalList, RoundGoal.FirstToTop);
            RemoveGoalIfChosenRecently(goalList, RoundGoal.LastToTop);

            // Same pairing for arrival order, so LastToTop cannot directly follow FirstToTop, or
            // the reverse, when the other is also filtered.
            if (goalList.Contains(RoundGoal.FirstToTop) && goalList.Contains(RoundGoal.LastToTop) == false)
            {
                if (HasGoalAppearedInLastRounds(1, RoundGoal.LastToTop))
                {
                    goalList.Remove(RoundGoal.FirstToTop);
                }
            }
            else if (goalList.Contains(RoundGoal.FirstToTop) == false && goalList.Contains(RoundGoal.LastToTop))
            {
                if (HasGoalAppearedInLastRounds(1, RoundGoal.FirstToTop))
                {
                    goalList.Remove(RoundGoal.LastToTop);
                }
            }

            if (goalList.Contains(RoundGoal.BackgroundColor))
            {
                RemoveGoalIfChosenRecently(goalList, RoundGoal.BackgroundColor);
            }

            RemoveGoalIfChosenRecently(goalList, RoundGoal.TimesAppeared);
            RemoveGoalIfChosenRecently(goalList, RoundGoal.DidntAppear);
        }

        // Fallback when filtering removes everything. It offers the five playable goals other than
        // last round's, so the list is never empty here.
        if (goalList.Count == 0)
        {
            for (int i = 0; i < goalsCount; ++i)
            {
                if ((RoundGoal)i != RoundGoal.BackgroundColor && HasGoalAppearedInLastRounds(1, (RoundGoal)i) == false)
                    goalList.Add((RoundGoal)i);
            }
        }

        // The int overload excludes the upper bound, so every remaining goal is equally likely.
        int goalIndex = Random.Range(0, goalList.Count);
        return goalList[goalIndex];
    }

    /// <summary>
    /// Removes a goal that has been played before. Once at least six rounds are recorded, a goal is
    /// only removed if it appeared in the last five. Example: with history TimesAppeared, Largest,
    /// DidntAppear, FirstToTop, Smallest, LastToTop, TimesAppeared is not in the last five, so it
    /// stays on offer.
    /// </summary>
    private void RemoveGoalIfChosenRecently(BetterList<RoundGoal> goalList, RoundGoal goalToCheck)
    {
        if (previousRoundGoalList.Contains(goalToCheck))
        {
            if (previousRoundGoalList.Count >= numberOfUniqueRoundGoals && HasGoalAppearedInLastRounds(numberOfUniqueRoundGoals - 1, goalToCheck) == false)
            {
                return;
            }

            goalList.Remove(goalToCheck);
        }
    }

    /// <summary>
    /// Scans backwards through at most numRounds entries and stops at index 0. A numRounds of 1
    /// checks only last round, and an empty history returns false.
    /// </summary>
    private bool HasGoalAppearedInLastRounds(int numRounds, RoundGoal goal)
    {
        for (int i = previousRoundGoalList.Count - 1; i >= previousRoundGoalList.Count - numRounds && i >= 0; --i)
        {
            if (previousRoundGoalList[i] == goal)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Tops up roundTopicList from the front of the pool until it reaches the cap or the pool runs
    /// out, then picks the answer uniformly.
    /// </summary>
    private void SetupRoundTopics()
    {
        // setup topics in game
        while (roundTopicList.Count < maxNumberOfRoundTopics && topicList.Count > 0)
        {
            roundTopicList.Add(topicList[0]);
            topicList.RemoveAt(0);
        }

        correctTopic = roundTopicList[Random.Range(0, roundTopicList.Count)];
    }

    // TIMES APPEARED goal: One Int is larger than the rest
    private void StartTimesAppearedRound()
    {
        // Worked example with 3 topics: 4 clouds and an average of 1.33, so the correct topic gets
        // round(1.33)+1 = 2 clouds. Each wrong topic is capped at floor(1.33) = 1, filling the
        // other 2 clouds. With 5 topics, 6 clouds give the correct topic 2 and four wrong topics 1
        // each. The correct topic therefore has more clouds than any other.
        int numberOfClouds = maxNumberOfRoundTopics + 1;
        float avgCloudsPerTopic = (float) numberOfClouds / roundTopicList.Count;
        int minNumCorrectClouds = Mathf.RoundToInt(avgCloudsPerTopic) + 1;

        // add at least 2 of the correct topic
        DreamsGameCloudItem cloudItem;
        while (spawnedCloudList.Count < minNumCorrectClouds)
        {
            cloudItem = SpawnCloudItem();
            cloudItem.SetTopic(correctTopic);
        }

        BetterList<PairsGameTopic> incorrectTopics = new BetterList<PairsGameTopic>();
        for (int i = 0; i < roundTopicList.Count; ++i)
        {
            if (roundTopicList[i] != correctTopic)
                incorrectTopics.Add(roundTopicList[i]);
        }
           
        int maxCountPerTopic = Mathf.FloorToInt(avgCloudsPerTopic);
        while (spawnedCloudList.Count < numberOfClouds)
        {
            PairsGameTopic topic = incorrectTopics[Random.Range(0, incorrectTopics.Count)];

            cloudItem = SpawnCloudItem();
            cloudItem.SetTopic(topic);

            int topicCount = 0;
            for (int i = 0; i < spawnedCloudList.Count; ++i)
            {
                if (spawnedCloudList[i].topic == topic)
                    ++topicCount;
            }

            // A topic that reaches its cap leaves the pool, which spreads the remaining clouds
            // across other wrong topics.
            if (topicCount >= maxCountPerTopic)
            {
                incorrectTopics.Remove(topic);
            }
        }

        // Default colour and random scale, so only the count distinguishes topics.
        SetupCloudAnimation(true, true, 3f, 4f, 0.25f, 0.5f);
    }

    // Background Color goal: One Color is more common than the rest
    private void StartBackgroundColorsRound()
    {
        // Each cloud gets its own colour, and topics cycle by index. With 3 topics and 4 clouds
        // the order is A, B, C, A. The answer colour is the first colour given to a correct-topic
        // cloud.
        int numberOfClouds = maxNumberOfRoundTopics + 1;

        UpdateColorsToUseList(numberOfClouds);

        if (colorsToUseList.Count < roundTopicList.Count)
        {
            Debug.LogError("Error in dreams game. Not enough colors for number of topics.");
        }

        bool correctColorDecided = false;
        for (int i = 0; i < colorsToUseList.Count; ++i)
        {
            int topicIndex = i % roundTopicList.Count;
            PairsGameTopic topic = roundTopicList[topicIndex];

            DreamsGameCloudItem cloudItem = SpawnCloudItem();
            cloudItem.SetTopic(topic);

            cloudItem.SetColor(colors.GetColorByType(colorsToUseList[i]));

            if (correctColorDecided == false && topic == correctTopic)
            {
                correctColorType = colorsToUseList[i];
                correctColorDecided = true;
            }
        }

        // Colour is not reset here, so the assigned colours stay visible.
        SetupCloudAnimation(false, true, 4f, 5f, 0.5f, 0.8f);
    }

    // Didn't Appear goal: The rounds int isn't anywhere in the cluster
    private void StartDidntAppearRound()
    {
        int numberOfClouds = maxNumberOfRoundTopics + 1;

        BetterList<PairsGameTopic> tempTopicList = new BetterList<PairsGameTopic>();
        for(int i = 0; i < roundTopicList.Count; ++i)
        {
            if (roundTopicList[i] != correctTopic)
                tempTopicList.Add(roundTopicList[i]);    
        }

        // One cloud per wrong topic first guarantees that every shown topic except the answer
        // appears at least once. The rest are random wrong topics. With 3 topics this gives 2
        // guaranteed clouds plus 2 random ones.
        for(int i = 0; i < tempTopicList.Count; ++i)
        {
            DreamsGameCloudItem cloudItem = SpawnCloudItem();
            cloudItem.SetTopic(tempTopicList[i]);
        }

        while(spawnedCloudList.Count < numberOfClouds)
        {
            PairsGameTopic topic = tempTopicList[Random.Range(0, tempTopicList.Count)];

            DreamsGameCloudItem cloudItem = SpawnCloudItem();
            cloudItem.SetTopic(topic);
        }

        SetupCloudAnimation(true, true, 3f, 4f, 0.2f, 0.4f);
    }

    /// <summary>
    /// The correct topic gets exactly one cloud, at index 0, scaled 0.2 beyond the default. All
    /// other clouds are wrong topics.
    /// </summary>
    private void StartSmallestLargestRound(bool correctIsLargest)
    {
        // Despite its name, this is the total cloud count.
        int numberOfCorrectCloudTopics = maxNumberOfRoundTopics + 1;
        float smallScale = defaultCloudScale - 0.2f;
        float largeScale = defaultCloudScale + 0.2f;
        float otherScale;

        // first spawn correct topic (to change scale for it)
        DreamsGameCloudItem correctCloudItem = SpawnCloudItem();
        correctCloudItem.SetTopic(correctTopic);

        if (correctIsLargest)
        {
            correctCloudItem.SetScale(largeScale);
        }
        else
        {
            correctCloudItem.SetScale(smallScale);
        }

        BetterList<PairsGameTopic> incorrectTopics = new BetterList<PairsGameTopic>();
        for (int i = 0; i < roundTopicList.Count; ++i)
        {
            if (roundTopicList[i] != correctTopic)
                incorrectTopics.Add(roundTopicList[i]);
        }

        // spawn 1 of each shape at default size
        for (int i = 0; i < incorrectTopics.Count; ++i)
        {
            DreamsGameCloudItem cloudItem = SpawnCloudItem();
            cloudItem.SetTopic(incorrectTopics[i]);
        }

        while (spawnedCloudList.Count < numberOfCorrectCloudTopics)
        {
            PairsGameTopic topic = incorrectTopics[Random.Range(0, incorrectTopics.Count)];

            DreamsGameCloudItem cloudItem = SpawnCloudItem();
            cloudItem.SetTopic(topic);
        }

        // Gives index 1 up to the wrong-topic count minus one a random scale within 0.1 of the
        // default. Index 0, the correct cloud, is skipped.
        for(int i = 1; i < incorrectTopics.Count; ++i)
        {
            DreamsGameCloudItem cloudItem = spawnedCloudList[i];
            cloudItem.SetScale(GetRandomCloudScale());
        }

        // randomly pick two clouds that aren't the correct type to change to be the wrong size
        int firstLargeIndex = Random.Range(1, spawnedCloudList.Count); // leave at index 0 at default size

        int secondLargeIndex = firstLargeIndex;
        while(secondLargeIndex == firstLargeIndex)
        {
            secondLargeIndex = Random.Range(1, spawnedCloudList.Count);
        }

        // Two decoys take the opposite extreme. With the default 0.8 and a Largest goal, the
        // answer is 1.0, the decoys are 0.6, and the rest are 0.7 to 0.9, so only the answer
        // reaches 1.0. Topics plus one is at least 4 clouds, so two distinct indices from 1 upward
        // exist.
        otherScale = correctIsLargest ? smallScale : largeScale;
        spawnedCloudList[firstLargeIndex].SetScale(otherScale);
        spawnedCloudList[secondLargeIndex].SetScale(otherScale);

        // Scale is kept here so the sizes set above survive.
        SetupCloudAnimation(true, false, 3f, 3.75f, 0.25f, 0.5f);
    }

    private void StartFirstLastRound()
    {
        int numberOfClouds = maxNumberOfRoundTopics + 1;
        // Caps each topic so clouds spread out. With 4 clouds and 3 topics, the cap is ceil(1.33)
        // = 2.
        int maxCountPerTopic = Mathf.CeilToInt((float) numberOfClouds / roundTopicList.Count);

        BetterList<PairsGameTopic> availableTopics = new BetterList<PairsGameTopic>();
        for(int i = 0; i < roundTopicList.Count; ++i)
        {
            availableTopics.Add(roundTopicList[i]);
        }

        while (spawnedCloudList.Count < numberOfClouds)
        {
            PairsGameTopic topic = availableTopics[Random.Range(0, availableTopics.Count)];

            DreamsGameCloudItem cloudItem = SpawnCloudItem();
            cloudItem.SetTopic(topic);

            // remove extras
            int topicCount = 0;
            for (int i = 0; i < spawnedCloudList.Count; ++i)
            {
                if (spawnedCloudList[i].topic == topic)
                    ++topicCount;
            }

            if (topicCount >= maxCountPerTopic)
            {
                availableTopics.Remove(topic);
            }
        }

        SetupCloudAnimation(true, true, 3f, 4f, 0.25f, 0.5f);

        firstCloudToTop = null;
        lastCloudToTop = null;
    }

    /// <summary>
    /// Launches every spawned cloud. Each start is delayed by a running random interval, and each
    /// start X is at least 120 units from the previous cloud's X.
    /// </summary>
    private void SetupCloudAnimation(bool useDefaultColor, bool useDefaultScale, float moveDurationMin, float moveDurationMax, float intervalMin, float intervalMax)
    {
        // Shuffling means spawn order, such as correct clouds being spawned first, does not decide
        // launch order.
        ToolBox.Shuffle<DreamsGameCloudItem>(spawnedCloudList);

        float lastX = spawnPosMin.x;
        float nextInterval = 0f;
        for (int i = 0; i < spawnedCloudList.Count; ++i)
        {
            if (useDefaultScale)
            {
                spawnedCloudList[i].SetScale(GetRandomCloudScale());
            }

            if (useDefaultColor)
            {
                spawnedCloudList[i].SetColor(Color.white);
            }

            float moveDuration = Random.Range(moveDurationMin, moveDurationMax);
            float randX = Random.Range(spawnPosMin.x, spawnPosMax.x);
            // Too close to the last X: first try jumping right by 120 plus the gap, then left by
            // the same amount. If both land outside the spawn range, re-roll. Example: lastX 200
            // and randX 250 give a gap of 50, so 420 is tried first, then 80.
            while (Mathf.Abs(randX - lastX) < 120f)
            {
                float randXDiff = Mathf.Abs(randX - lastX);
                float potentialX = randX + 120f + randXDiff;
                if (potentialX < spawnPosMax.x)
                {
                    randX = potentialX;
                    break;
                }

                potentialX = randX - 120f - randXDiff;
                if (potentialX > spawnPosMin.x)
                {
                    randX = potentialX;
                    break;
                }

                // if we haven't returned, we need to get a new random to try
                randX = Random.Range(spawnPosMin.x, spawnPosMax.x);
            }

            Vector2 startPos = new Vector2(randX, Random.Range(spawnPosMin.y, spawnPosMax.y));

            // The first cloud starts with no delay. Each later delay adds a random step between
            // intervalMin and intervalMax.
            spawnedCloudList[i].StartAnimation(nextInterval, moveDuration, startPos, endPositionY, reachedTopPositionY);

            nextInterval += Random.Range(intervalMin, intervalMax);
            lastX = randX;
        }
    }
    #endregion

    #region UI
    /// <summary>
    /// Picks which preset buttons to use. Up to 3 topics use the top row only, and 4 topics use two
    /// buttons per row. With 5 or more, the whole top row is used and the remainder goes on the
    /// bottom row. Unused buttons are hidden here, and SetupUIAfterGame activates the ones in the
    /// list.
    /// </summary>
    private void SetupChoiceButtonList()
    {
        choiceButtonList.Clear();

        if (roundTopicList.Count <= 3)
        {
            SceneToolbox.SetActive(itemLayoutBottomRowRT.gameObject, false);

            for (int i = 0; i < roundTopicList.Count; ++i)
            {
                choiceButtonList.Add(topRowButtonArray[i]);
            }
        }
        else
        {
            SceneToolbox.SetActive(itemLayoutBottomRowRT.gameObject, true);

            if (roundTopicList.Count == 4)
            {
                for (int i = 0; i < 2; ++i)
                {
                    choiceButtonList.Add(topRowButtonArray[i]);
                }
                for (int i = 0; i < 2; ++i)
                {
                    choiceButtonList.Add(bottomRowButtonArray[i]);
                }
            }
            else
            {
                for (int i = 0; i < topRowButtonArray.Length; ++i)
                {
                    choiceButtonList.Add(topRowButtonArray[i]);
                }

                for (int i = 0; i < roundTopicList.Count - topRowButtonArray.Length; ++i)
                {
                    choiceButtonList.Add(bottomRowButtonArray[i]);
                }
            }
        }

        for (int i = 0; i < topRowButtonArray.Length; ++i)
        {
            if (choiceButtonList.Contains(topRowButtonArray[i]) == false)
            {
                SceneToolbox.SetActive(topRowButtonArray[i].gameObject, false);
            }
        }

        for (int i = 0; i < bottomRowButtonArray.Length; ++i)
        {
            if (choiceButtonList.Contains(bottomRowButtonArray[i]) == false)
            {
                SceneToolbox.SetActive(bottomRowButtonArray[i].gameObject, false);
            }
        }
    }

    private float GetRandomCloudScale()
    {
        float smallScale = defaultCloudScale - 0.1f;
        float largeScale = defaultCloudScale + 0.1f;
        // The int overload returns 0 to 2, so each of the three scales is equally likely. The
        // final return is never reached.
        int scaleInt = Random.Range(0, 3);
        switch (scaleInt)
        {
            case 0:
                return defaultCloudScale;
            case 1:
                return smallScale;
            case 2:
                return largeScale;
        }

        return defaultCloudScale;
    }

    /// <summary>
    /// Fills the list with the eight base colours, adds one random extra when more are needed,
    /// shuffles, then trims to numColors. With numColors 6, two shuffled colours are dropped.
    /// </summary>
    private void UpdateColorsToUseList(int numColors)
    {
        colorsToUseList.Clear();

        colorsToUseList.Add(DreamsGameColorTypes.Red);
        colorsToUseList.Add(DreamsGameColorTypes.Green);
        colorsToUseList.Add(DreamsGameColorTypes.Blue);
        colorsToUseList.Add(DreamsGameColorTypes.Yellow);
        colorsToUseList.Add(DreamsGameColorTypes.Pink);
        colorsToUseList.Add(DreamsGameColorTypes.Purple);
        colorsToUseList.Add(DreamsGameColorTypes.Orange);
        colorsToUseList.Add(DreamsGameColorTypes.Brown);

        if(colorsToUseList.Count < numColors)
        {
            int randomInt = Random.Range(0, 8);
            colorsToUseList.Add((DreamsGameColorTypes) randomInt);
        }

        ToolBox.Shuffle<DreamsGameColorTypes>(colorsToUseList);

        while(colorsToUseList.Count > numColors)
        {
            colorsToUseList.Pop();
        }
    }
    #endregion

    private DreamsGameCloudItem SpawnCloudItem()
    {
        // Clouds come from the object pool. Adding each one to spawnedCloudList is what the
        // spawners' loops count.
        GameObject cloudObject = ObjectPool.Instantiate(cloudPrefab);
        DreamsGameCloudItem cloudItem = cloudObject.GetComponent<DreamsGameCloudItem>();

        SceneToolbox.SetParent(cloudItem.gameObject, dreamCloudParent, false);
        spawnedCloudList.Add(cloudItem);

        return cloudItem;
    }

    private void ShowPreRoundKitty()
    {
        // The delegate is set before the message is shown so that tapping it away starts the
        // round.
        Top.Instance.Kitty.MessageFinishedDelegate = OnPreGameKittyClosed;
        Top.Instance.Kitty.ShowTitle("#kittyDreamsGame01", kittyMessageClickthroughUI, TopKittyMessage.MessageType.UI, true);
        Top.Instance.Kitty.MakeCurrentMessageGlitzy();
        Top.Instance.Kitty.SetScale(0.9f);
    }

    private void OnPreGameKittyClosed()
    {
        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("dreams_released");
        // wait half a second, then start
        CoroutineUtils.AfterGameSecondsCoroutine(0.5f, () =>
        {
            StartRound();
        });
    }

    private void StartRound()
    {
        // The answer is printed here except for arrival-order goals, whose answer is only known
        // after the clouds finish.
        if (currentRoundGoal != RoundGoal.FirstToTop && currentRoundGoal != RoundGoal.LastToTop)
            print(correctTopic.topicName);

        switch (currentRoundGoal)
        {
            case RoundGoal.TimesAppeared:
                StartTimesAppearedRound();
                break;
            case RoundGoal.BackgroundColor:
                StartBackgroundColorsRound();
                break;
            case RoundGoal.DidntAppear:
                StartDidntAppearRound();
                break;
            case RoundGoal.Largest:
                StartSmallestLargestRound(true);
                break;
            case RoundGoal.Smallest:
                StartSmallestLargestRound(false);
                break;
            case RoundGoal.FirstToTop:
            // Both arrival goals use the same spawn. They differ only in which arrival
            // CloudFinishedMovement reads.
            case RoundGoal.LastToTop:
                StartFirstLastRound();
                break;
        }
    }

    private void ShowPostGameKitty()
    {
        string kittyKey = string.Empty;

        switch (currentRoundGoal)
        {
            case RoundGoal.TimesAppeared:
                kittyKey = "#kittyDreamsQuestion01";
                break;
            case RoundGoal.BackgroundColor:
                // many colors so just use default
                break;
            case RoundGoal.DidntAppear:
                kittyKey = "#kittyDreamsQuestion02";
                break;
            case RoundGoal.Largest:
                kittyKey = "#kittyDreamsQuestion03";
                break;
            case RoundGoal.Smallest:
                kittyKey = "#kittyDreamsQuestion04";
                break;
            case RoundGoal.FirstToTop:
                kittyKey = "#kittyDreamsQuestion05";
                break;
            case RoundGoal.LastToTop:
                kittyKey = "#kittyDreamsQuestion06";
                break;
        }

        Top.Instance.Kitty.ShowTitle(kittyKey, kittyMessageDisplayUI, TopKittyMessage.MessageType.UI, true);
        Top.Instance.Kitty.MakeCurrentMessageGlitzy();
        Top.Instance.Kitty.SetScale(0.85f);
    }

    /// <summary>
    /// Shows the question and the choice buttons. Button i shows roundTopicList[i], relying on
    /// SetupChoiceButtonList having made one button per topic.
    /// </summary>
    private void SetupUIAfterGame()
    {
        ShowPostGameKitty();

        SetupChoiceButtonList();

        for (int i = 0; i < choiceButtonList.Count; ++i)
        {
            SceneToolbox.SetActive(choiceButtonList[i].gameObject, true);
            choiceButtonList[i].Populate(roundTopicList[i]);
        }

        // The cheat is offered again each round unless it was bought this round.
        SceneToolbox.SetActive(cheatButtonObject, !cheatedThisRound);
        SceneToolbox.SetActive(confirmButton.gameObject, true);
        // Confirm stays disabled until ButtonPressed records a choice.
        confirmButton.interactable = false;
        choiceButtonCanvasGroup.interactable = true;
    }

    /// <summary>
    /// Hooked up in Populate. It recomputes the same name comparison as ConfirmButtonPressed when
    /// reporting the result.
    /// </summary>
    private void OnResultsTextAnimationComplete()
    {
        SceneToolbox.SetActive(uiParentRT.gameObject, false);

        if (onRoundComplete != null)
            onRoundComplete(ToolBox.StringCompare(correctTopic.topicName, chosenButton.topicName));
    }

    /// <summary>
    /// After a successful purchase, disables every choice except the correct one and one random
    /// wrong one, so 5 choices become 2. A current selection on a disabled button is cleared, and
    /// confirm is locked again.
    /// </summary>
    private void Cheat()
    {
        if (Top.Instance.TryToMakePurchase(cheatCost))
        {
            cheatedThisRound = true;
            SceneToolbox.SetActive(cheatButtonObject, false);

            int correctIndex = -1;
            for(int i = 0; i < choiceButtonList.Count; ++i)
            {
                if(ToolBox.StringCompare(choiceButtonList[i].topicName, correctTopic.topicName))
                {
                    correctIndex = i;
                }
            }

            int incorrectIndex = correctIndex;
            while(correctIndex == incorrectIndex)
            {
                incorrectIndex = Random.Range(0, choiceButtonList.Count);
            }

            for (int i = 0; i < choiceButtonList.Count; ++i)
            {
                if(i != correctIndex && i != incorrectIndex)
                {
                    choiceButtonList[i].SetDisabled();

                    if(chosenButton == choiceButtonList[i])
                    {
                        chosenButton = null;
                        confirmButton.interactable = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The cheat button is created once and reused across sessions, so its click listener and Coin
    /// price text are set only on that first creation.
    /// </summary>
    private void LoadObjects()
    {
        if (cheatButtonObject == null)
        {
            cheatButtonObject = Instantiate<GameObject>(cheatButtonPrefab);
            SceneToolbox.SetParent(cheatButtonObject, cheatButtonParent, false);
            cheatButtonObject.transform.localPosition = Vector3.zero;

            Button cheatButton = cheatButtonObject.GetComponent<Button>();
            cheatButton.onClick.AddListener(Cheat);

            TextMeshProUGUI[] texts = cheatButton.GetComponentsInChildren<TextMeshProUGUI>();
            for (int i = 0; i < texts.Length; ++i)
            {
                if (texts[i].name.Contains("Coin"))
                {
                    texts[i].text = cheatCost.ToString();
                }
            }
        }
    }
}
