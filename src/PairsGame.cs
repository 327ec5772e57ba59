using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class PairsGameTopic 
{
	/// <summary>
	/// Matching compares this name, so it must be unique among topics.
	/// </summary>
	public string topicName; // Key name of item. This is unique data that should be checked against.
    public string spriteName; // UIImage to display

    public PairsGameTopic(string topic, string sprite)
    {
        topicName = topic;
        spriteName = sprite;
    }
}

/// <summary>
/// Card-matching game: the items hold shuffled pairs of topics, and each failed pair costs one
/// guess.
/// </summary>
public class PairsGame : MonoBehaviour 
{
    #region Callbacks
    public System.Action onFirstItemChosen;
 	public System.Action<bool> onSecondItemChosen; // wasSuccessfulMatch
    #endregion
    
    #region Public Members
    public PairsGameItem[] itemArray;
    public CanvasGroup itemsCanvasGroup;
    public AnimationPlayer itemsAnimPlayer;
    public UIResultsText resultsText;

    public GameObject cheatButtonPrefab;
    public GameObject cheatButtonParent;
    GameObject cheatButtonObject;

    public GameObject attemptBarParent;
    public Sprite attemptIcon;
    AttemptBar attemptBar;
    #endregion

    #region Private Members
    BetterList<PairsGameTopic> topics = new BetterList<PairsGameTopic>();

    string[] topicGameArray;

    PairsGameItem firstItemPressed;
    PairsGameItem lastItemPressed;
    KittyMessageUI kittyMessageUI;

    bool successfulMatch;
    
    bool isFirstGuess = true;

    int startingGuesses = 5;
    int guessesRemaining = 5;
    #endregion

    #region Public Methods
    /// <summary>
    /// Gets the number of guesses remaining.
    /// </summary>
    public int GuessesRemaining
    {
        get
        {
            return guessesRemaining;
        }
    }

    /// <summary>
    /// Gets the name of the last topic pressed.
    /// </summary>
    public string LastTopicName
    {
        get
        {
            if (lastItemPressed == null)
            {
                return string.Empty;
            }
            
            return lastItemPressed.topic;
        }
    }

    /// <summary>
    /// Populates the game.
    /// </summary>
    /// <param name="topicList">Topics to place into the game. If null, the current topics are kept.</param>
    /// <param name="numberOfGuesses">Number of guesses the player starts with.</param>
    public void Populate(BetterList<PairsGameTopic> topicList, int numberOfGuesses)
    {
        // A null list keeps the topics from before, so a replay can reuse them.
        if (topicList != null)
        {
            topics = topicList;
        }

        SceneToolbox.SetActive(gameObject, true);
        SceneToolbox.SetActive(resultsText.gameObject, false);

        LoadObjects();

        resultsText.AnimationCompleteDelegate = OnResultsTextAnimationComplete;

        kittyMessageUI = KittyMessageUI.MakeHUD();
        kittyMessageUI.position = KittyMessageScreenPosition.TopCenter;

        startingGuesses = numberOfGuesses;
        isFirstGuess = true;
        
        Reset();
        MasterAudio.PlaySound("generic_hud_item_appear");
        itemsCanvasGroup.alpha = 1f;
    }

    /// <summary>
    /// Resets the game.
    /// </summary>
    public void Reset()
    {
        // When the items were left offscreen, the next round has to bring them back.
        isFirstGuess = itemsCanvasGroup.gameObject.activeSelf;

        successfulMatch = false;
        firstItemPressed = null;
        guessesRemaining = startingGuesses;
        attemptBar.Populate(guessesRemaining, 0, attemptIcon);

        int arraySize = itemArray.Length;

        topicGameArray = new string[arraySize];

        // Needs at least itemArray.Length / 2 topics. With an odd item count the last slot stays
        // null and GetTopicFromName returns null for it.
        for(int i = 0; i < arraySize / 2; ++i)
        {
            topicGameArray[i * 2] = topics[i].topicName;
            topicGameArray[i * 2 + 1] = topics[i].topicName;
        }
        ToolBox.Shuffle<string>(topicGameArray);

        for (int i =0; i < arraySize; ++i)
        {
            itemArray[i].Reset();
        }

        AssignTopics();
        SetCollidersEnabled(true);

        ShowKitty();

        SetRemainingGuesses(guessesRemaining);
        SceneToolbox.SetActive(cheatButtonObject, false);
    }

    /// <summary>
    /// Continues playing after a turn has been completed.
    /// </summary>
    public void DoNextRound()
    {
        // The first call only clears the flag, because the board is still on screen at the start.
        if (isFirstGuess)
        {
            isFirstGuess = false;
        }
        else
        {
            // Animates items back onscreen, then Replay.
            itemsAnimPlayer.Play("hideProposalGameItems", AnimationDirection.Reverse, OnItemsMovedOnscreen);
            MasterAudio.PlaySound("generic_hud_item_appear");
            PreReplay();
        }
    }

    public void ContinueRound()
    {
        EnableGame();
    }

    /// <summary>
    /// Buys a new attempt to play.
    /// </summary>
    public void Cheat()
    {
        // The price here is fixed at 20 and not read from the price table.
        if (Top.Instance.TryToMakePurchase(20))
        {
            guessesRemaining++;
            SetRemainingGuesses(guessesRemaining);
            SceneToolbox.SetActive(cheatButtonObject, false);
        }
    }

    public void ItemPressed(PairsGameItem item)
    {
        // First item that has been pressed. Assigns this item and reveals its icon.
        Top.Instance.Kitty.Hide();

        // Pressing the already chosen first card again is ignored.
        if (item != firstItemPressed) // Make sure this is not the same item
        {
            if (firstItemPressed == null)
            {
                firstItemPressed = item;
                DisableGame();

                if (onFirstItemChosen != null)
                {
                    onFirstItemChosen();
                }
            }
 
            // This item is the second item pressed. Assess if it is a proper pair or not.
            else
            {
                Vector3 resultsPos = itemsCanvasGroup.transform.localPosition;
                resultsPos.y = resultsPos.y-100f;

                // Topics are compared with plain string equality here, but GetTopicFromName uses
                // ToolBox.StringCompare.
                if (item.topic == firstItemPressed.topic) // They pressed a pair. Mark both as found, play "correct" sound.
                {
                    successfulMatch = true;
                    firstItemPressed.SetFoundPair();
                    item.SetFoundPair();

                    resultsText.Play(GameText.Hardcoded("Success!"), 1f, resultsPos, 200, UIResultsText.TextColor.Green);
                    MasterAudio.PlaySoundAndForget("events_result_positive_02");
                }
                else // They did not pair it. Tell them it's wrong. Play "wrong" sound.
                {
                    successfulMatch = false;
                    
                    resultsText.Play(GameText.Hardcoded("Fail!"), 1f, resultsPos, 200, UIResultsText.TextColor.Red);
                    MasterAudio.PlaySoundAndForget("events_result_negative_01");
                }

                SceneToolbox.SetActive(cheatButtonObject, false);
                DisableGame();
            }

            // Recorded even for the first pick, so LastTopicName always gives the most recent
            // card.
            lastItemPressed = item;
        }
    }
    #endregion
    #region Private Methods
    /// <summary>
    /// Assigns topics and images to all of the items in the game.
    /// </summary>
    void AssignTopics()
    {
        for (int i = 0; i < itemArray.Length; ++i)
        {
            itemArray[i].SetTopic(GetTopicFromName(topicGameArray[i]));
        }
    }

    /// <summary>
    /// Gets the topic based on a string name.
    /// </summary>
    /// <returns>The topic based on the given name.</returns>
    /// <param name="name">Name to look for in the list.</param>
    PairsGameTopic GetTopicFromName(string name)
    {
        for (int i = 0; i < topics.Count; ++i)
        {
            if (ToolBox.StringCompare(name, topics[i].topicName))
            {
                return topics[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Sets the game's items to be selectable by the user.
    /// </summary>
    /// <param name="enabled">If set to <c>true</c> the items will be able to be selected.</param>
    void SetCollidersEnabled(bool enabled)
    {
        for (int i = 0; i < itemArray.Length; ++i)
        {
            itemArray[i].SetCanClick(enabled);
        }
    }

    /// <summary>
    /// Updates the attempt bar to reflect the remaining guesses.
    /// </summary>
    /// <param name="number">Number of attempts left.</param>
    void SetRemainingGuesses(int number)
    {
        // The bar shows used guesses: for 5 starting guesses with 3 left it is given 2.
        attemptBar.UpdateValues(startingGuesses-number);
    }
    #endregion

    #region Kitty
    /// <summary>
    /// Show kitty's hint.
    /// </summary>
    void ShowKitty()
    {
        Top.Instance.Kitty.ShowTitle("#kittyUIPairsGame", kittyMessageUI, TopKittyMessage.MessageType.UI);
        Top.Instance.Kitty.MakeCurrentMessageGlitzy();
    }

    /// <summary>
    /// Disables the game from being played.
    /// </summary>
    void DisableGame()
    {
        SetCollidersEnabled(false);
    }

    /// <summary>
    /// Enables the game to be played again.
    /// </summary>
    void EnableGame()
    {
        SetCollidersEnabled(true);
    }
    #endregion

    #region Replay
    /// <summary>
    /// Hides the icons of unmatched items in preparation for replaying the game.
    /// </summary>
    void PreReplay()
    {
        SceneToolbox.SetActive(itemsCanvasGroup.gameObject, true);

        for (int i = 0; i < itemArray.Length; ++i)
        {
            if (!itemArray[i].FoundPair)
            {
                itemArray[i].HideIcon();
            }
        }
    }

    /// <summary>
    /// Load another round of the game.
    /// </summary>
    void Replay()
    {
        EnableGame();
        SetRemainingGuesses(guessesRemaining);

        SceneToolbox.SetActive(cheatButtonObject, true);

        SceneToolbox.SetActive(attemptBar.gameObject, true);

        ShowKitty();
    }

    void LoadObjects()
    {
        if (cheatButtonObject == null)
        {
            cheatButtonObject = Instantiate(cheatButtonPrefab);
            SceneToolbox.SetParent(cheatButtonObject, cheatButtonParent);
            cheatButtonObject.transform.localPosition = Vector3.zero;

            Button cheatButton = cheatButtonObject.GetComponent<Button>();
            cheatButton.onClick.AddListener(Cheat);
        }

        if (attemptBar == null)
        {
            GameObject newObj = SceneToolbox.LoadDynamicSceneObject("Attempts Bar Vertical", attemptBarParent);
            attemptBar = newObj.GetComponent<AttemptBar>();
        }
    }
    #endregion
    #region Callbacks
    /// <summary>
    /// Called when the result text has finished animating
    /// </summary>
    void OnResultsTextAnimationComplete()
    {
        SceneToolbox.SetActive(attemptBar.gameObject, false);

        itemsAnimPlayer.Play("hideProposalGameItems", AnimationDirection.Forward, OnItemsMovedOffscreen);
        MasterAudio.PlaySound("generic_hud_item_appear");
    }

    /// <summary>
    /// Call back for animating items offscreen.
    /// </summary>
    void OnItemsMovedOffscreen(string clipName)
    {
        // The guess is only taken after the hide animation, so GuessesRemaining stays the same
        // until onSecondItemChosen fires.
        if (!successfulMatch)
        {
            guessesRemaining--;
        }
        // Cleared so the next press starts a new pair.
        firstItemPressed = null;

        SceneToolbox.SetActive(itemsCanvasGroup.gameObject, false);

        if (onSecondItemChosen != null)
        {
            onSecondItemChosen(successfulMatch);
        }
    }

    /// <summary>
    /// Callback for animating items onscreen.
    /// </summary>
    void OnItemsMovedOnscreen(string clipName)
    {
        Replay();
    }
    #endregion
}
