/*
 * Builds a stats quiz about the current town, in which each question offers three answers and
 * exactly one matches the stored correct answer. Init picks the topic list from town stats and
 * gathers visited and wedding place counts into two lists. SetupDatasetChoice then sends a topic
 * name to a display method. Each display method fills `buttonTags`, sets `correctAnswer` and
 * labels the bubble's buttons. OnDatasetChoiceAnswered compares the chosen button's tag with
 * `correctAnswer`, so the order is Init, then SetupDatasetChoice, then OnDatasetChoiceAnswered.
 * The place questions read the lists that Init filled.
 */
using UnityEngine;
using System;
using FullSerializer;

public class TownInspectionControllerStatsHandler : TownInspectionControllerBaseHandler
{
    /// <summary>
    /// Holds the three answer strings for the current question. Its length of 3 is also the minimum
    /// number of places a place question needs.
    /// </summary>
    private string[] buttonTags = new string[3];

    /// <summary>
    /// Filled in Init and read when a place question is shown; cleared and refilled on each Init.
    /// </summary>
    private BetterList<StringIntPair> mostPopularPOIList = new BetterList<StringIntPair>();
    /// <summary>
    /// Filled the same way as the visit list, from the "_wedding" counts of each place.
    /// </summary>
    private BetterList<StringIntPair> mostPopularWeddingPOIList = new BetterList<StringIntPair>();

    #region Init

    public override void Init(StoryContext context)
    {
        base.Init(context);

        // Clearing first keeps a repeated Init from adding duplicate topics.
        topics.Clear();

        // Every stat read below is scoped to this group, so the quiz only covers the current town.
        string statGroupName = StatHelper.GetStatGroupNameForTown(GameWorld.GameState);

        // general, most stats are always added
        topics.Add("problemsSolved");
        topics.Add("friends");
        topics.Add("mostType");
        topics.Add("engagements");

        // EXTRACT UNIQUE PLACESOFINTEREST STATS FROM DATABASE
        mostPopularPOIList.Clear();
        mostPopularWeddingPOIList.Clear();
        SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("places");
        // Row 0 is skipped, and column 0 of each later row is the place key used to build stat
        // names.
        for (int i = 1; i < table.arrayData.Length; ++i)
        {
            string placeOfInterestStat = table.arrayData[i][0];
            string stat = placeOfInterestStat + "_visit";
            int statValue = GameWorld.GameState.stats.GetIntStatValue(stat, statGroupName);
            // Only places with a positive count go in, so each list holds just the places that
            // were visited or married at.
            if (statValue > 0)
            {
                mostPopularPOIList.Add(new StringIntPair(placeOfInterestStat, statValue));
            }

            stat = placeOfInterestStat + "_wedding";
            statValue = GameWorld.GameState.stats.GetIntStatValue(stat, statGroupName);
            if (statValue > 0)
            {
                mostPopularWeddingPOIList.Add(new StringIntPair(placeOfInterestStat, statValue));
            }
        }

        // Three distinct places are needed to fill three buttons, so the topic is offered only
        // when at least three places have a count.
        if (mostPopularPOIList.Count >= buttonTags.Length)
        {
            topics.Add("mostPOI");
        }
        if (mostPopularWeddingPOIList.Count >= buttonTags.Length)
        {
            topics.Add("mostWeddings");
        }

        // negative stats that could potentially be zero
        AddTopicIfStatMeetsValue("newJobs", StatStrings.jobsChanged, statGroupName, 10);
        AddTopicIfStatMeetsValue("makeovers", StatStrings.makeovers, statGroupName, 10);
        AddTopicIfStatMeetsValue("strokedPussy", StatStrings.strokedTheCat, statGroupName, 10);
        // Lies need only 2 or more; the three topics above need 10 or more.
        AddTopicIfStatMeetsValue("lies", StatStrings.successfulLies, statGroupName, 2);


        // Filler topics top the list up to six at most. For example, 4 general topics plus
        // "mostPOI" make 5, so "locationCount" is added and "loveJuiceStock" is not.
        if (topics.Count < 6)
        {
            topics.Add("locationCount");
        }
        if (topics.Count < 6)
        {
            topics.Add("loveJuiceStock");
        }

        // Shuffling gives the topics a random order on each Init.
        ToolBox.Shuffle<string>(topics);

        // set extra context params that will be display for any topic based on current town
        TimeSpan timeInCharge = GameWorld.GameTime.CurrentDateTime - GameWorld.GameState.gameTimeStartTime;
        // TotalDays is truncated, so 3.9 days in charge shows as 3.
        context.SetVariable("daysInCharge", (int)timeInCharge.TotalDays);
        context.SetVariable("totalCouples", GameWorld.GameState.stats.GetIntStatValue(StatStrings.totalCouplesMovedIn, statGroupName));
    }

    /// <summary>
    /// The threshold is inclusive: a stat equal to `value` adds the topic.
    /// </summary>
    protected void AddTopicIfStatMeetsValue(string topic, string statName, string statGroupName, int value)
    {
        if (GameWorld.GameState.stats.GetIntStatValue(statName, statGroupName) >= value)
        {
            topics.Add(topic);
        }
    }

    #endregion

    /// <summary>
    /// Returns false for an unknown topic name, with no buttons shown. Returns true once a question
    /// has been set up.
    /// </summary>
    public bool SetupDatasetChoice(UIChoiceBubble bubble, string dataset, string stringFormat)
    {
        string statGroupName = StatHelper.GetStatGroupNameForTown(GameWorld.GameState);
        if (ToolBox.StringCompare(dataset, "mostPOI"))
        {
            ShowPOIQuestion(bubble, stringFormat, mostPopularPOIList, statGroupName);
        }
        else if (ToolBox.StringCompare(dataset, "mostWeddings"))
        {
            ShowPOIQuestion(bubble, stringFormat, mostPopularWeddingPOIList, statGroupName);
        }
        else if (ToolBox.StringCompare(dataset, "engagements"))
        {
            ShowNumericStatQuestion(bubble, StatStrings.totalEngagements, statGroupName);
        }
        else if (ToolBox.StringCompare(dataset, "problemsSolved"))
        {
            ShowNumericStatQuestion(bubble, StatStrings.problemsSolved, statGroupName);
        }
        else if (ToolBox.StringCompare(dataset, "newJobs"))
        {
            ShowNumericStatQuestion(bubble, StatStrings.jobsChanged, statGroupName);
        }
        else if (ToolBox.StringCompare(dataset, "makeovers"))
        {
            ShowNumericStatQuestion(bubble, StatStrings.makeovers, statGroupName);
        }
        else if (ToolBox.StringCompare(dataset, "strokedPussy"))
        {
            ShowNumericStatQuestion(bubble, StatStrings.strokedTheCat, statGroupName);
        }
        else if (ToolBox.StringCompare(dataset, "friends"))
        {
            ShowNumericStatQuestion(bubble, StatStrings.totalFriends, statGroupName);
        }
        else if (ToolBox.StringCompare(dataset, "lies"))
        {
            ShowNumericStatQuestion(bubble, StatStrings.successfulLies, statGroupName);
        }
        else if (ToolBox.StringCompare(dataset, "mostType"))
        {
            ShowMostTypesQuestion(bubble, statGroupName);
        }
        else if (ToolBox.StringCompare(dataset, "locationCount"))
        {
            ShowLocationCountQuestion(bubble);
        }
        else if (ToolBox.StringCompare(dataset, "loveJuiceStock"))
        {
            ShowLoveJuiceStockQuestion(bubble);
        }
        else
        {
            return false;
        }

        return true;
    }

    public void OnDatasetChoiceAnswered(UIChoiceBubble bubble, string dataset, fsData nodeData)
    {
        // Tags hold the raw answer (a number string, place key or type name), not the shown text,
        // so they match `correctAnswer` even when the label is formatted.
        string chosenTag = (string)bubble.chosenButton.tag;
        // The visible label is what the story shows as the player's answer.
        storyContext.SetVariable("answer", bubble.chosenButton.displayText.text);
        this.lastQuestionCorrect = ToolBox.StringCompare(chosenTag, this.correctAnswer);

        // reset tag so it can still be clicked
        bubble.chosenButton.tag = "default";
    }

    #region Dataset specific display methods

    private void ShowNumericStatQuestion(UIChoiceBubble bubble, string statName, string statGroupName)
    {
        int statValue = GameWorld.GameState.stats.GetIntStatValue(statName, statGroupName);
        ShowNumericQuestion(bubble, statValue);
    }

    /// <summary>
    /// Wrong answers sit at multiples of `diff` from the true value. `diff` is 35% of the value in
    /// hard mode and 70% in easy mode, and each wrong answer gets a random 0 to 4 added. For
    /// example, a value of 20 in easy mode gives a `diff` of 14. Branch 0 needs 20-28 &gt; 1, which
    /// fails, so rand 0 and rand 2 both give two answers above 20. Rand 1 gives 6+r and 34+r.
    /// </summary>
    private void ShowNumericQuestion(UIChoiceBubble bubble, int statValue)
    {
        buttonTags[0] = statValue.ToString();
        // The correct answer is captured before the shuffle moves it to another slot.
        correctAnswer = buttonTags[0];

        int diff = 0;
        if (hardMode)
        {
            const float diffFactor = 0.35f;
            diff = (int)(statValue * diffFactor);
        }
        else
        {
            const float diffFactor = 0.7f;
            diff = (int)(statValue * diffFactor);
        }

        int strikeOut1 = 0;
        int strikeOut2 = 0;
        // Range(0, 3) returns 0, 1 or 2. The "below" branches apply only when the lowered values
        // stay above 1, and otherwise both wrong answers lie above the true value.
        int rand = UnityEngine.Random.Range(0, 3);
        if (rand == 0 && statValue - diff > 1 && statValue - diff * 2 > 1)
        {
            strikeOut1 = statValue - diff + UnityEngine.Random.Range(0, 5);
            strikeOut2 = statValue - diff * 2 + UnityEngine.Random.Range(0, 5);
        }
        else if (rand == 1 && statValue - diff > 1)
        {
            strikeOut1 = statValue - diff + UnityEngine.Random.Range(0, 5);
            strikeOut2 = statValue + diff + UnityEngine.Random.Range(0, 5);
        }
        else
        {
            strikeOut1 = statValue + diff + UnityEngine.Random.Range(0, 5);
            strikeOut2 = statValue + diff * 2 + UnityEngine.Random.Range(0, 5);
        }

        buttonTags[1] = strikeOut1.ToString();
        buttonTags[2] = strikeOut2.ToString();

        ToolBox.Shuffle<string>(buttonTags);

        for (int i = 0; i < buttonTags.Length; ++i)
        {
            string buttonStr = buttonTags[i];
            UIChoiceButton button = bubble.ShowButton(i, buttonStr);
            // The tag equals the label here, since numeric answers need no formatting.
            button.tag = buttonTags[i];
        }
        storyContext.SetVariable("correctAnswer", ((object)correctAnswer).ToString());
    }

    /// <summary>
    /// After the ascending sort, the correct answer is the entry with the lowest count. Hard mode
    /// uses the next two lowest counts, and easy mode uses the two highest. For example, counts 2,
    /// 5, 7 and 9 give a correct answer of 2, hard options 5 and 7, and easy options 7 and 9. The
    /// sort reorders the stored list in place.
    /// </summary>
    private void ShowPOIQuestion(UIChoiceBubble bubble, string stringFormat, BetterList<StringIntPair> list, string statGroupName)
    {
        // sorts from least most
        list.Sort((StringIntPair a, StringIntPair b) => {
            return a.value.CompareTo(b.value);
        });

        this.correctAnswer = list[0].str;
        this.buttonTags[0] = this.correctAnswer;
        if (hardMode)
        {
            this.buttonTags[1] = list[1].str;
            this.buttonTags[2] = list[2].str;
        }
        else
        {
            this.buttonTags[1] = list[list.Count - 2].str;
            this.buttonTags[2] = list[list.Count - 1].str;
        }

        ToolBox.Shuffle<string>(buttonTags);

        for (int i = 0; i < buttonTags.Length; ++i)
        {
            string buttonStr = stringFormat;
            // Each label is `stringFormat` with "@location" replaced by the localized name of the
            // place key.
            buttonStr = buttonStr.Replace("@location", GameText.GetString(buttonTags[i]));
            UIChoiceButton button = bubble.ShowButton(i, buttonStr);
            button.tag = buttonTags[i];
            if (ToolBox.StringCompare(buttonTags[i], correctAnswer))
            {
                // Unlike the numeric questions, the story's "correctAnswer" gets the full
                // formatted label rather than the key.
                storyContext.SetVariable("correctAnswer", buttonStr);
            }
        }
    }

    /// <summary>
    /// Counts `outerTypeNumber` over all characters and the members of old couples, with type
    /// numbers expected in the range 0 to 9. The strict "&gt;" means the type that first reaches
    /// the highest count wins. For types A, B, B, A, B reaches 2 first, so B is chosen. With no
    /// characters, the answer is type 0.
    /// </summary>
    private void ShowMostTypesQuestion(UIChoiceBubble bubble, string statGroupName)
    {
        int[] typeValues = new int[10];

        int mostPopularType = 0;
        int curMax = 0;

        BetterList<Character> characterSet = GameWorld.GameState.GetFullListOfCharacters();
        for (int i = 0; i < GameWorld.GameState.oldCouples.Count; ++i)
        {
            characterSet.Add(GameWorld.GameState.oldCouples[i].character1);
            characterSet.Add(GameWorld.GameState.oldCouples[i].character2);
        }

        for (int i = 0; i < characterSet.Count; ++i)
        {
            int type = characterSet[i].outerTypeNumber;
            typeValues[type]++;
            if (typeValues[type] > curMax)
            {
                mostPopularType = type;
                curMax = typeValues[type];
            }
        }

        correctAnswer = ((StereoType)mostPopularType).ToString();
        buttonTags[0] = correctAnswer;
        // `i` advances only when a new, unused type name is drawn, so the loop keeps drawing until
        // two distinct wrong types fill slots 1 and 2.
        for (int i = 1; i < buttonTags.Length; )
        {
            int randomType = UnityEngine.Random.Range(0, 10);
            string typeName = ((StereoType)randomType).ToString();
            if (!ToolBox.ArrayContains(buttonTags, typeName))
            {
                buttonTags[i] = typeName;
                ++i;
            }
        }

        for (int i = 0; i < buttonTags.Length; ++i)
        {
            string buttonStr = buttonTags[i];
            UIChoiceButton button = bubble.ShowButton(i, buttonStr);
            button.tag = buttonTags[i];
        }
        storyContext.SetVariable("correctAnswer", ((object)correctAnswer).ToString());
    }

    private void ShowLocationCountQuestion(UIChoiceBubble bubble)
    {
        int activityLocationsInTown = LocationHelper.GetNumberOfActivityLocationsInTown(false, true);
        ShowNumericQuestion(bubble, activityLocationsInTown);
    }

    /// <summary>
    /// In easy mode, wrong answers are the stock ±3, wrapped into 0 to 8 by Mathf.Repeat. A stock
    /// of 2 gives 8 and 5. In hard mode, they are the neighbours ±1, pushed inward at the ends: a
    /// stock of 9 gives 8 and 7, and a stock of 0 gives 2 and 1.
    /// </summary>
    private void ShowLoveJuiceStockQuestion(UIChoiceBubble bubble)
    {
        int stock = GameWorld.GameState.player.loveJuiceCount;

        correctAnswer = stock.ToString();

        buttonTags[0] = correctAnswer;

        if (!hardMode)
        {
            int wrong1 = (int)Mathf.Repeat(stock - 3, 9);
            int wrong2 = (int)Mathf.Repeat(stock + 3, 9);

            buttonTags[1] = wrong1.ToString();
            buttonTags[2] = wrong2.ToString();
        }
        else
        {
            int wrong1 = stock - 1;
            int wrong2 = stock + 1;

            if (stock == 9)
            {
                wrong2 = stock - 2;
            }
            else if (stock == 0)
            {
                wrong1 = stock + 2;
            }
            buttonTags[1] = wrong1.ToString();
            buttonTags[2] = wrong2.ToString();
        }

        ToolBox.Shuffle<string>(buttonTags);

        for (int i = 0; i < buttonTags.Length; ++i)
        {
            string buttonStr = buttonTags[i];
            UIChoiceButton button = bubble.ShowButton(i, buttonStr);
            button.tag = buttonTags[i];
        }
        storyContext.SetVariable("correctAnswer", ((object)correctAnswer).ToString());
    }

    #endregion
} 
