/*
 * Runs a grid of stereotype choice buttons for picking a second type that must differ from one
 * chosen earlier. Populate receives that earlier outer type. DefaultButtons, which both Populate
 * and SelectStereotype call first, clears every button, relabels it and disables the one matching
 * the outer type. SelectStereotype then marks one button, stores its index, asks the flow to show
 * a description and reveals Next. Populate can also re-mark a stored choice on a later visit.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class CreateScreenInnerType : MonoBehaviour
{
    public CreateCharacterFlow createFlow;

    public UIChoiceButton[] stereotypeButtons;
    /// <summary>
    /// Index into stereotypeButtons; it is kept between visits so Populate can restore it.
    /// </summary>
    public int innerTypeNumber = 0;
    /// <summary>
    /// Set only by Populate, so Populate must run before DefaultButtons for the disabled button to
    /// match the current outer type.
    /// </summary>
    private int outerTypeNumber = 0;

    private VocalTools vocalTools;

    public void Populate(int outerType)
    {
        outerTypeNumber = outerType;

        SceneToolbox.SetActive(createFlow.backButton.gameObject, true);
        SceneToolbox.SetActive(createFlow.nextButton.gameObject, false);

        DefaultButtons();

        // On a repeat visit the previous inner choice is restored and Next is shown at once, unless
        // it now equals the outer type; otherwise Next stays hidden until a button is pressed.
        if(GameWorld.GameState.player.progression.hasCompletedInitialSetup && innerTypeNumber != outerTypeNumber)
        {
			// innerTypeNumber must be a valid index into stereotypeButtons here, or the array
			// access throws.
			stereotypeButtons[innerTypeNumber].SetActivated(true);
			SceneToolbox.SetActive(stereotypeButtons[innerTypeNumber].transform.Find("tick").gameObject, true);

            SceneToolbox.SetActive(createFlow.nextButton.gameObject, true);
        }
    }

    public void SelectStereotype(int innerTypeNumber)
    {
		DefaultButtons();

		// The parameter shadows the field, so the index is read from the argument and reaches the
		// field only at the this-qualified assignment below.
		UIChoiceButton button = stereotypeButtons[innerTypeNumber];
		button.SetActivated(true);
		SceneToolbox.SetActive(button.transform.Find("tick").gameObject, true);

		this.innerTypeNumber = innerTypeNumber;

        // The key is built by appending the index; for example, index 4 gives
        // "#stereotypeDescription04".
        createFlow.ShowKitty("#stereotypeDescription0" + innerTypeNumber, false);

        SceneToolbox.SetActive(createFlow.nextButton.gameObject, true);

        createFlow.MakeSelectionSFX();

        bool allowVO = false;

        if(allowVO)
        {
            //vocal settings
            if (vocalTools == null)
            {
                vocalTools = Top.Instance.sceneRoot.VocalTools;
            }

            string vocalKey = string.Empty;

            switch (innerTypeNumber)
            {
                case 0:
                    vocalKey = "kittyEdgyTypes";
                    break;
                case 1:
                    vocalKey = "kittyVintageTypes";
                    break;
                case 2:
                    vocalKey = "kittyHippyTypes";
                    break;
                case 3:
                    vocalKey = "kittyChicTypes";
                    break;
                case 4:
                    vocalKey = "kittyArtyTypes";
                    break;
                case 5:
                    vocalKey = "kittyPracticalTypes";
                    break;
                case 6:
                    vocalKey = "kittySportyTypes";
                    break;
                case 7:
                    vocalKey = "kittyGlamTypes";
                    break;
                case 8:
                    vocalKey = "kittyGeekyTypes";
                    break;
                case 9:
                    vocalKey = "kittyHipsterTypes";
                    break;
            }

            if (!(string.IsNullOrEmpty(vocalKey)))
            {
                vocalTools.PlayKittyVoice("positive", vocalKey);
                vocalTools.AllowKittyVOToBeReplayed(vocalKey);
            }
        }
    }

    public void DefaultButtons()
    {
        for (int i = 0; i < stereotypeButtons.Length; i++)
		{
			UIChoiceButton button = stereotypeButtons[i];
			button.SetActivated(false);
            button.SetButtonEnabled(true);
            // Both the choice-button state and the Unity Button are re-enabled, because the
            // outer-type button from an earlier Populate call may still be disabled.
            button.GetComponent<Button>().interactable = true;

            // Labels are reloaded from text keys on each call; for example, i = 2 reads
            // "#stereo02".
            button.displayText.text = GameText.GetString("#stereo0" + i);

			SceneToolbox.SetActive(button.transform.Find("tick").gameObject, false);

            // The button at the outer type's index cannot be pressed, so a press can never pick an
            // inner type equal to the outer type.
            if(i == outerTypeNumber)
            {
                button.SetButtonEnabled(false);
                button.GetComponent<Button>().interactable = false;
            }
		}


		SceneToolbox.SetActive(createFlow.nextButton.gameObject, false);
	}
}
