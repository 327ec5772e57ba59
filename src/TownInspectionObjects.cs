/*
 * Runs one round in which the player picks one of three characters or couples and sees whether the
 * pick was right. A Populate overload switches to the matching panel, fills in the portraits and
 * labels, and stores the correct index. It then points the shared `current*` arrays at that
 * panel's controls and resets them. ButtonChosen marks every option right or wrong, covers the
 * input, sets expressions and starts a coroutine. After 2.25 seconds the coroutine hides the
 * object and reports success through `onRoundComplete`. Each round needs a Populate call before
 * ButtonChosen.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DarkTonic.MasterAudio;

public class TownInspectionObjects : MonoBehaviour
{
    /// <summary>
    /// Invoked after the round's object is hidden, with true when the pick matched the correct
    /// index. It is skipped when null.
    /// </summary>
    public Action<bool> onRoundComplete;

    public RectTransform chooseCharacterRT;
    public RectTransform chooseCoupleRT;
    public UIResultsText resultsText;

    public UIChoiceButton[] characterButtons;
    public UICharacterVisuals[] characterVisuals;
    public UIImage[] characterButtonIcons;
    public RectTransform characterInputCover;

    public UIChoiceButton[] coupleButtons;
    public UICharacterVisuals[] coupleVisuals;
    public UIImage[] coupleButtonIcons;
    public RectTransform coupleInputCover;

    /// <summary>
    /// These point at either the character controls or the couple controls, so ButtonChosen and
    /// SetupCurrentButtons serve both modes.
    /// </summary>
    private UICharacterVisuals[] currentVisuals;
    private UIChoiceButton[] currentButtons;
    private UIImage[] currentButtonIcons;

    private int correctIndex;

    public void Populate(Character[] characterArray, int correctIndex)
    {
        this.correctIndex = correctIndex;
        SceneToolbox.SetActive(this.gameObject, true);

        SceneToolbox.SetActive(chooseCharacterRT.gameObject, true);
        SceneToolbox.SetActive(chooseCoupleRT.gameObject, false);

        // Each display array must be at least as long as `characterArray`.
        for (int i = 0; i < characterArray.Length; ++i)
        {
            characterVisuals[i].character = characterArray[i];
            characterVisuals[i].GenerateCharacter();
            characterButtons[i].displayText.text = characterArray[i].GetDisplayName();
        }

        currentVisuals = characterVisuals;
        currentButtonIcons = characterButtonIcons;
        currentButtons = characterButtons;
        this.SetupCurrentButtons();
    }

    public void Populate(CharacterCouple[] coupleArray, int correctIndex)
    {
        this.correctIndex = correctIndex;
        SceneToolbox.SetActive(this.gameObject, true);

        SceneToolbox.SetActive(chooseCharacterRT.gameObject, false);
        SceneToolbox.SetActive(chooseCoupleRT.gameObject, true);

        for (int i = 0; i < coupleArray.Length; ++i)
        {
            // Each couple uses two portraits: couple i takes slots 2i and 2i+1, so couple 1 fills
            // slots 2 and 3.
            int visualIndex = i * 2;
            SetupVisualsForCouple(coupleArray[i], coupleVisuals[visualIndex], coupleVisuals[visualIndex + 1]);
            coupleButtons[i].displayText.text = GetStringForCouple(coupleArray[i]);
        }

        currentVisuals = coupleVisuals;
        currentButtonIcons = coupleButtonIcons;
        currentButtons = coupleButtons;
        this.SetupCurrentButtons();
    }

    private void SetupVisualsForCouple(CharacterCouple couple, UICharacterVisuals visuals1, UICharacterVisuals visuals2)
    {
        visuals1.character = couple.character1;
        visuals1.GenerateCharacter();
        visuals2.character = couple.character2;
        visuals2.GenerateCharacter();
    }

    private string GetStringForCouple(CharacterCouple couple)
    {
        string result = string.Format("{0} &<br>{1}", couple.character1.GetDisplayName(), couple.character2.GetDisplayName());
        return result;
    }

    /// <summary>
    /// Hides the result icons, clears the activated and wrong states, enables every button and
    /// removes both input covers, so a new round accepts clicks.
    /// </summary>
    private void SetupCurrentButtons()
    {
        for (int i = 0; i < currentButtonIcons.Length; ++i)
        {
            SceneToolbox.SetActive(currentButtonIcons[i].gameObject, false);
        }

        for (int i = 0; i < currentButtons.Length; ++i)
        {
            currentButtons[i].SetActivated(false);
            currentButtons[i].SetButtonEnabled(true);
        }

        SceneToolbox.SetActive(characterInputCover.gameObject, false);
        SceneToolbox.SetActive(coupleInputCover.gameObject, false);
    }

    public void ButtonChosen(int index)
    {
        Top.Instance.Kitty.Hide(true);

        // Every option shows its verdict, whatever was picked: "accept" on the correct slot and
        // "cancel" on the rest.
        for (int i = 0; i < currentButtonIcons.Length; ++i)
        {
            SceneToolbox.SetActive(currentButtonIcons[i].gameObject, true);

            if (i == correctIndex)
            {
                currentButtonIcons[i].ChangeSprite("accept");
            }
            else
            {
                currentButtonIcons[i].ChangeSprite("cancel");
            }
        }

        // The loop bound is fixed at three buttons.
        for (int i = 0; i < 3; ++i)
        {
            if (i == correctIndex)
            {
                currentButtons[i].SetActivated(true);
            }
            else
            {
                currentButtons[i].SetButtonWrong(true);
            }
        }

        // Covering both panels blocks further clicks until the next Populate removes the covers.
        SceneToolbox.SetActive(characterInputCover.gameObject, true);
        SceneToolbox.SetActive(coupleInputCover.gameObject, true);

        bool success = correctIndex == index;

        // On a miss, every portrait looks worried. On a hit, only the correct character or both
        // members of the chosen couple look happy.
        if (!success)
        {
            for (int i = 0; i < currentVisuals.Length; ++i)
            {
                currentVisuals[i].GetComponent<CharacterAnimator>().ChangeExpression("worried player");
            }
        }
        else
        {
            if (currentVisuals == characterVisuals)
            {
                currentVisuals[correctIndex].GetComponent<CharacterAnimator>().ChangeExpression("happy player");
            }
            else
            {
                int visualsIndex = index * 2;
                currentVisuals[visualsIndex].GetComponent<CharacterAnimator>().ChangeExpression("happy player");
                currentVisuals[visualsIndex + 1].GetComponent<CharacterAnimator>().ChangeExpression("happy player");
            }
        }

        this.StartCoroutine(FinishedRoundCoroutine(success));
    }

    private IEnumerator FinishedRoundCoroutine(bool success)
    {
        if (success)
        {
            resultsText.Play(GameText.Hardcoded("Success!"), 1f, Vector3.zero, 200, UIResultsText.TextColor.Green);
            MasterAudio.PlaySoundAndForget("events_result_positive_02");
        }
        else
        {
            resultsText.Play(GameText.Hardcoded("Fail!"), 1f, Vector3.zero, 200, UIResultsText.TextColor.Red);
            MasterAudio.PlaySoundAndForget("events_result_negative_01");
        }

        // The result text and sound play during this pause, before the panel hides and the
        // callback runs.
        yield return new WaitForSeconds(2.25f);
        SceneToolbox.SetActive(this.gameObject, false);

        if (onRoundComplete != null)
        {
            onRoundComplete(success);
        }
    }
}
