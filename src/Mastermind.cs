/*
 * Runs a three-slot code-guessing puzzle. Populate draws 3 + difficulty distinct items from
 * possibleItems into choices, then picks a secret sequence of three distinct indices into choices.
 * SetupForNewRound spawns three guess items, prefilled with the previous round's picks, and
 * OnIconChanged keeps those picks unique and controls the submit button. OnSubmitButtonPressed
 * passes the three picked indices out through onGuessSubmitted. EvaluateItem then grades one slot
 * at a time, as TestSequence does, coloring the slot and moving it to the previous-guess row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Mastermind : MonoBehaviour
{
    public Action<int[]> onGuessSubmitted;

    public MastermindGuessItem guessItemPrefab;

    /// <summary>
    /// Slots for the round being entered. After evaluation each entry still points at the item that
    /// moved into previousGuesses, until SetupForNewRound replaces it.
    /// </summary>
    private MastermindGuessItem[] currentGuesses = new MastermindGuessItem[3];
    /// <summary>
    /// The last evaluated item per slot. Evaluating the slot again destroys the old item before the
    /// current one moves here.
    /// </summary>
    private MastermindGuessItem[] previousGuesses = new MastermindGuessItem[3];

    public Transform[] currentGuessLocations;
    public Transform[] previousGuessLocations;

    //used just for shuffling
    public MastermindItem[] possibleItems;
    /// <summary>
    /// Items offered this game, in the order the guess items show them. Guess indices and
    /// correctSequence entries are positions in this list.
    /// </summary>
    private BetterList<MastermindItem> choices = new BetterList<MastermindItem>();

    /// <summary>
    /// Three distinct positions in choices, one per slot. For example, [4, 0, 2] when there are
    /// five choices.
    /// </summary>
    public BetterList<int> correctSequence = new BetterList<int>();

    public GameObject guessesParent;
    public GameObject previousGuessesParent;

    public Image[] lastGuessBackgrounds;
    public Image[] lastGuessIcons;

    public Color wrongColor;
    public Color partiallyRightColor;
    public Color totallyRightColor;

    public AnimationPlayer animPlayer;

    public Button submitButton;
    public GameObject cheatButton;

    public GameObject highlightMarker;

    public Image[] crosses;

    /// <summary>
    /// Remaining guesses, from 0 to 3. ShowGuesses sets it, and RemoveGuess and the cheat button
    /// adjust it.
    /// </summary>
    private int guessesleft;
    public int GuessesLeft { get { return guessesleft; } }

    private uint cheatCost = 10;
    public TMPro.TextMeshProUGUI cheatCostText;
    /// <summary>
    /// Once this is set, SetupForNewRound keeps the cheat button hidden for every later round of
    /// this component.
    /// </summary>
    private bool hasCheated = false;

    #region Test Sequence

    /// <summary>
    /// The evaluation callback sets this, so TestSequence can wait for each slot's animation to
    /// finish before moving on.
    /// </summary>
    bool continueTestSequence;

    private KittyMessageUI kittyMessageUI;

    /// <summary>
    /// Grades the given indices slot by slot, with a highlight and pauses between them. It waits
    /// for each evaluation to report back before starting the next, then opens a fresh round with
    /// three guesses.
    /// </summary>
    private IEnumerator TestSequence(int[] guesses)
    {
        for (int i = 0; i < guesses.Length; i++)
        {
            yield return new WaitForSeconds(1.5f);
            HighlightItem(i);
            yield return new WaitForSeconds(1.5f);

            continueTestSequence = false;
            EvaluateItem(i, guesses[i], delegate (MastermindGuessStatus status)
            {
                continueTestSequence = true;
            });

            while (!continueTestSequence)
                yield return 0;
        }

        SetupForNewRound(3);
    }

    #endregion

    public void Populate(int difficulty)
    {
        cheatCost = PriceHelper.GetPrice("#cheat_hypnotherapy");
        cheatCostText.text = cheatCost.ToString();

        SceneToolbox.SetActive(gameObject, true);

        // Difficulty 2 gives five choices. The draw below is without replacement, so possibleItems
        // must hold at least this many items.
        int choicesToUse = 3 + difficulty;

        //assemble possible items
        BetterList<MastermindItem> possibilities = new BetterList<MastermindItem>();
        possibilities.AddRange(possibleItems);

        choices.Clear();
        correctSequence.Clear();

        for (int i = 0; i < choicesToUse; i++)
        {
            // Removing the drawn entry from possibilities keeps choices free of repeats.
            int index = UnityEngine.Random.Range(0, possibilities.size);
            choices.Add(possibilities[index]);
            possibilities.RemoveAt(index);
        }

        //choose the correct sequence randomly
        while (correctSequence.size < 3)
        {
            // Repeated indices are rejected and drawn again, so the three entries are distinct.
            // The loop needs at least three choices to finish.
            int index = UnityEngine.Random.Range(0, choices.size);
            if (!correctSequence.Contains(index))
            {
                correctSequence.Add(index);
                UnityEngine.Debug.Log(index);
            }
        }

        animPlayer.Play("wheelEnter", AnimationDirection.Forward);
        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("hypnotherapy_appear");

        // Reset UI
        highlightMarker.transform.localScale = SceneToolbox.UIVec3Zero();

        for (int i = 0; i < lastGuessBackgrounds.Length; i++)
        {
            SceneToolbox.SetActive(lastGuessBackgrounds[i].gameObject, false);
        }

        // The HUD is built once and reused across games at a fixed explicit position.
        if (kittyMessageUI == null)
        {
            kittyMessageUI = KittyMessageUI.MakeHUD();
            kittyMessageUI.horizontalLayout = false;
            kittyMessageUI.hideKitty = true;
            kittyMessageUI.position = KittyMessageScreenPosition.Explicit;
            Vector3 pos = new Vector3(-248, 210, 0);
            kittyMessageUI.explicitPosition = pos;
        }

        // Submit starts shrunk and inactive. OnIconChanged reactivates it and scales it up once
        // all three slots hold distinct picks.
        submitButton.transform.localScale = SceneToolbox.UIVec3Zero();
        SceneToolbox.SetActive(submitButton.gameObject, false);

        SceneToolbox.SetActive(cheatButton, false);

        // All three crosses show faded until a round sets its own count.
        ShowGuesses(3);
    }

    public void Hide()
    {
        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("hypnotherapy_disappear");

        // The object is deactivated only when the reversed clip finishes, so the exit animation
        // stays visible.
        animPlayer.Play("wheelEnter", AnimationDirection.Reverse, delegate (string clipName)
        {
            SceneToolbox.SetActive(gameObject, false);
        });
    }

    public void SetupForNewRound(int guessesLeft)
    {
        //give new options to current guesses
        for (int i = 0; i < 3; i++)
        {
            //assemble current guess visually
            MastermindGuessItem item = Instantiate<MastermindGuessItem>(guessItemPrefab, guessesParent.transform);
            // The handler is subscribed before Populate, so the item's initial SetIcon already
            // runs OnIconChanged, while later slots may still hold last round's items. A slot
            // evaluated last round starts with that round's pick preselected.
            item.onIconChanged += OnIconChanged;
            item.transform.position = currentGuessLocations[i].position;
            item.transform.localScale = Vector3.one;
            //store reference for new current guess
            currentGuesses[i] = item;

            //give this item choices
            if (previousGuesses[i] != null)
                item.Populate(choices, previousGuesses[i].currentIndex);
            else
                item.Populate(choices);

            //add some nice UI
            item.transform.localScale = SceneToolbox.UIVec3Zero();

            LeanTween.scale(item.gameObject, Vector3.one, 0.25f);
        }

        //reset Guesses left
        ShowGuesses(guessesLeft);

        ShowKitty();

        // The cheat button appears only after at least one guess has been used, and only if the
        // player has not cheated before.
        SceneToolbox.SetActive(cheatButton, !hasCheated && guessesLeft < 3);
    }

    /// <summary>
    /// Runs whenever any current item's icon changes. A slot counts as filled when it exists and
    /// has a non-negative index. The changed item is skipped as the outer candidate, so when two
    /// slots share an index the other slot is blanked and the latest pick stays. For example, if
    /// slot 0 holds 2 and the player sets slot 1 to 2, slot 0 becomes -1.
    /// </summary>
    private void OnIconChanged(MastermindGuessItem itemChanged)
    {
        //see if all guess items have been assigned guesses
        bool allFilled = true;
        MastermindGuessItem itemToSetBlank = null;
        for (int i = 0; i < currentGuesses.Length; i++)
        {
            //not created yet
            if (currentGuesses[i] == null)
            {
                allFilled = false;
                continue;
            }
            //not even filled in yet
            else if (currentGuesses[i].currentIndex < 0)
            {
                allFilled = false;
                continue;
            }

            //ignore this instance
            if (currentGuesses[i] == itemChanged)
                continue;

            //now check for duplicates
            for (int j = 0; j < currentGuesses.Length; j++)
            {
                if (currentGuesses[j] == null)
                    continue;

                //dont compare with self
                if (i == j)
                    continue;

                //this was allFilled until duplicate was found
                if (currentGuesses[i].currentIndex == currentGuesses[j].currentIndex)
                {
                    allFilled = false;
                    // If several duplicates exist, the last slot found is the one blanked.
                    itemToSetBlank = currentGuesses[i];
                    break;
                }
            }
        }

        // The button is always activated here. Its visibility comes from the scale tween, and
        // whether it can be clicked comes from interactable.
        SceneToolbox.SetActive(submitButton.gameObject, true);

        submitButton.interactable = allFilled;

        if (!allFilled)
        {
            //hide submit
            LeanTween.scale(submitButton.gameObject, SceneToolbox.UIVec3Zero(), 0.1f).setEase(LeanTweenType.easeOutQuart);
        }
        else
        {
            //show submit
            LeanTween.scale(submitButton.gameObject, SceneToolbox.UIVec3One(), 0.1f).setEase(LeanTweenType.easeOutQuart);
        }

        //avoid clashing indicies
        if (itemToSetBlank != null)
        {
            // SetIcon(-1) fires onIconChanged again, which re-runs this check with the slot empty.
            // That leaves allFilled false and the submit button hidden.
            itemToSetBlank.SetIcon(-1);
        }
    }

    public void RemoveGuess()
    {
        // Only the count changes here. The crosses are not redrawn until ShowGuesses runs.
        guessesleft--;

        guessesleft = Mathf.Clamp(guessesleft, 0, 3);
    }

    public void ShowGuesses(int guessesLeft)
    {
        guessesleft = guessesLeft;

        // Crosses at or beyond guessesLeft are drawn solid, marking used guesses, and the rest are
        // faded. With three crosses and guessesLeft 1, crosses 1 and 2 are solid and cross 0 is
        // faded.
        for (int i = crosses.Length - 1; i >= 0; i--)
        {
            if (i >= guessesLeft)
            {
                crosses[i].color = Color.white;
            }
            else
            {
                crosses[i].color = new Color(1, 1, 1, 0.2f);
            }
        }
    }

    public void HighlightItem(int itemIndex)
    {
        SceneToolbox.SetActive(highlightMarker, true);
        // Restarting from zero scale makes the marker pop in again at each newly highlighted slot.
        highlightMarker.transform.localScale = SceneToolbox.UIVec3Zero();
        highlightMarker.transform.position = currentGuessLocations[itemIndex].position;
        LeanTween.scale(highlightMarker, Vector3.one, 0.2f).setEase(LeanTweenType.easeOutQuad);
    }

    public string GetItemId(int itemIndex)
    {
        // An index outside 0 to choices.Count - 1 gives an empty string. Otherwise the result is
        // the id of the choice picked in that slot.
        if (itemIndex >= 0 && itemIndex < choices.Count)
            return choices[currentGuesses[itemIndex].currentIndex].id;

        return string.Empty;
    }

    public void EvaluateItem(int itemIndex, int value, Action<MastermindGuessStatus> onEvaluationComplete)
    {
        // Returns at once. The result arrives through onEvaluationComplete after about 0.6 s of
        // animation and pauses.
        StartCoroutine(EvaluateItemSequence(itemIndex, value, onEvaluationComplete));
    }

    IEnumerator EvaluateItemSequence(int itemIndex, int value, Action<MastermindGuessStatus> onEvaluationComplete)
    {
        //check item status
        MastermindGuessStatus status = MastermindGuessStatus.None;

        // An exact position match wins over presence elsewhere. With correctSequence [4, 0, 2] and
        // slot 1: value 0 is TotallyRight, 4 is PartiallyRight, and 3 is Wrong.
        if (correctSequence[itemIndex] == value)
        {
            status = MastermindGuessStatus.TotallyRight;
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("hypnotherapy_answer_green");
        }
        else if (correctSequence.Contains(value))
        {
            status = MastermindGuessStatus.PartiallyRight;
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("hypnotherapy_answer_amber");
        }
        else
        {
            status = MastermindGuessStatus.Wrong;
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("hypnotherapy_answer_red");
        }
        //set it as divulged, so you can't pick it
        currentGuesses[itemIndex].SetStatus(status);

        //remove marker
        SceneToolbox.SetActive(highlightMarker, false);

        //remove any background graphics present on last guess
        if (previousGuesses[itemIndex] != null)
        {
            // Unsubscribing before the delayed Destroy stops the dying item from triggering
            // further submit checks.
            previousGuesses[itemIndex].onIconChanged -= OnIconChanged;
            LeanTween.scale(previousGuesses[itemIndex].gameObject, SceneToolbox.UIVec3Zero(), 0.15f);
            Destroy(previousGuesses[itemIndex].gameObject, 0.15f);
            LeanTween.scale(lastGuessBackgrounds[itemIndex].gameObject, SceneToolbox.UIVec3Zero(), 0.1f);
        }

        //migrate to the previous guess
        float moveTime = 0.2f;
        if (currentGuesses[itemIndex] != null)
        {
            //update the list
            previousGuesses[itemIndex] = currentGuesses[itemIndex];
            //position it where it was before the round - let it look like its following up from before
            SceneToolbox.SetParent(previousGuesses[itemIndex].gameObject, previousGuessesParent, true);
            //position it in the correct slot
            LeanTween.move(previousGuesses[itemIndex].gameObject, previousGuessLocations[itemIndex].position, moveTime).setEase(LeanTweenType.easeOutQuart);
        }

        //wait for a moment
        yield return new WaitForSeconds(moveTime * 0.5f);

        //recolor the type picked and add new icon
        Color resultColor = wrongColor;

        // Status is never None at this point, so the initial wrongColor is only a fallback.
        switch (status)
        {
            case MastermindGuessStatus.PartiallyRight:
                resultColor = partiallyRightColor;
                break;
            case MastermindGuessStatus.TotallyRight:
                resultColor = totallyRightColor;
                break;
            case MastermindGuessStatus.Wrong:
                resultColor = wrongColor;
                break;
        }

        SceneToolbox.SetActive(lastGuessBackgrounds[itemIndex].gameObject, true);
        lastGuessBackgrounds[itemIndex].color = resultColor;
        // The background is set to zero scale before the tween so it pops in behind the moved
        // item.
        lastGuessBackgrounds[itemIndex].transform.localScale = SceneToolbox.UIVec3Zero();

        LeanTween.scale(lastGuessBackgrounds[itemIndex].gameObject, Vector3.one, 0.2f).setEase(LeanTweenType.easeOutQuart);

        //put a pause here before notifying backend that the step is complete (so we can chain through evaluations)
        yield return new WaitForSeconds(0.5f);

        // Callers such as TestSequence use this callback to chain to the next slot.
        if (onEvaluationComplete != null)
            onEvaluationComplete(status);

        yield return 0;
    }

    /// <summary>
    /// Uses the same grading rule as EvaluateItemSequence, applied instantly with no sound,
    /// animation or move to the previous row.
    /// </summary>
    public void SetItemStatus(int itemIndex, int value)
    {
        MastermindGuessStatus status = MastermindGuessStatus.None;

        //check item status
        if (correctSequence[itemIndex] == value)
            status = MastermindGuessStatus.TotallyRight;
        else if (correctSequence.Contains(value))
            status = MastermindGuessStatus.PartiallyRight;
        else
            status = MastermindGuessStatus.Wrong;

        //set it as divulged, so you can't pick it
        currentGuesses[itemIndex].SetStatus(status);
    }

    public void OnSubmitButtonPressed()
    {
        Top.Instance.Kitty.Hide(true);

        //find the indexes of all the selected guesses and assemble array
        int[] guesses = new int[3];
        //disable Guess choices
        for (int i = 0; i < currentGuesses.Length; i++)
        {
            // Assumes all three slots exist and are filled. OnIconChanged requires both before it
            // makes the button interactable.
            guesses[i] = currentGuesses[i].currentIndex;
            currentGuesses[i].SetCanInteract(false);
            currentGuesses[i].HideButtonBacking();
        }

        //ready to submit
        if (onGuessSubmitted != null)
            onGuessSubmitted(guesses);

        //remove submit button
        SceneToolbox.SetActive(submitButton.gameObject, false);
        submitButton.transform.localScale = SceneToolbox.UIVec3Zero();

        SceneToolbox.SetActive(cheatButton, false);
    }

    public void HideAllCurrentGuessesBackgrounds()
    {
        for (int i = 0; i < currentGuesses.Length; i++)
        {
            // Closes every slot's choice picker so that only one is open at a time.
            // MastermindGuessItem.OnPressed calls this.
            currentGuesses[i].HideChoicesBackground();
        }
    }

    public void OnCheatButtonPressed()
    {
        // A successful purchase gives back one guess, capped at three, and the cheat cannot be
        // bought again.
        if (Top.Instance.TryToMakePurchase(cheatCost, true))
        {
            hasCheated = true;
            SceneToolbox.SetActive(cheatButton, false);
            guessesleft++;
            guessesleft = Mathf.Clamp(guessesleft, 0, 3);

            ShowGuesses(guessesleft);
        }
    }

    private void ShowKitty()
    {
        // Uses the HUD built in Populate, so Populate must run first.
        Top.Instance.Kitty.ShowMessageAndTitle("#kittyMastermindGame01", GameText.GetString("#kittyMastermindGame01"), GameText.GetString("#kittyMastermindGame02"), KittyUIHelper.GetKittyFaceForUIKey("#kittyMastermindGame01"), kittyMessageUI, true);
        Top.Instance.Kitty.MakeCurrentMessageGlitzy();
        Top.Instance.Kitty.SetScale(0.8f);
    }
}
