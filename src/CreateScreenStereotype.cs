/*
 * Lets the player pick one stereotype from a row of choice buttons. DefaultButtons, called by both
 * Populate and SelectStereotype, unmarks and relabels every button and hides Next.
 * SelectStereotype marks the pressed button, stores its index, asks the flow to show its
 * description and shows Next. After initial setup, Populate re-marks the outer type saved on the
 * player's avatar.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class CreateScreenStereotype : MonoBehaviour
{
    public CreateCharacterFlow createFlow;

    public UIChoiceButton[] stereotypeButtons;
    /// <summary>
    /// Index of the marked button; Populate overwrites it from the avatar on later visits.
    /// </summary>
    public int stereotypeNumber = 0;

    private VocalTools vocalTools;

    public void Populate()
    {
        SceneToolbox.SetActive(createFlow.backButton.gameObject, true);
        SceneToolbox.SetActive(createFlow.nextButton.gameObject, false);

        DefaultButtons();

        if(GameWorld.GameState.player.progression.hasCompletedInitialSetup)
        {
            // Saved index from the avatar; it must lie within stereotypeButtons or the array
            // access throws.
            int outerTypeNumber = GameWorld.GameState.player.avatar.outerTypeNumber;
			stereotypeButtons[outerTypeNumber].SetActivated(true);
			SceneToolbox.SetActive(stereotypeButtons[outerTypeNumber].transform.Find("tick").gameObject, true);

            stereotypeNumber = outerTypeNumber;

            SceneToolbox.SetActive(createFlow.nextButton.gameObject, true);
        }
    }

    public void SelectStereotype(int stereotypeNumber)
    {
		DefaultButtons();

		// The parameter shadows the field; only the this-qualified assignment below stores it.
		UIChoiceButton button = stereotypeButtons[stereotypeNumber];
		button.SetActivated(true);
		SceneToolbox.SetActive(button.transform.Find("tick").gameObject, true);

		this.stereotypeNumber = stereotypeNumber;

        // For example, index 3 gives "#stereotypeDescription03".
        createFlow.ShowKitty("#stereotypeDescription0" + stereotypeNumber, false);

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

            switch (stereotypeNumber)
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
        // No button is disabled here, so every index can be chosen.
        for (int i = 0; i < stereotypeButtons.Length; i++)
		{
			UIChoiceButton button = stereotypeButtons[i];
			button.SetActivated(false);

            // Labels are reloaded from keys; for example, i = 5 reads "#stereo05".
            button.displayText.text = GameText.GetString("#stereo0" + i);

			SceneToolbox.SetActive(button.transform.Find("tick").gameObject, false);
		}

		// Hidden here so Next only returns once a selection is made.
		SceneToolbox.SetActive(createFlow.nextButton.gameObject, false);
	}
}
