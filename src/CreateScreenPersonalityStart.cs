/*
 * Intro screen before the personality questions. Populate shows Back and Next, and shows the skip
 * button only once initial setup is complete; Skip sends the flow straight to the are-you-sure
 * screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreateScreenPersonalityStart : MonoBehaviour
{
    public CreateCharacterFlow createFlow;
    public Button skipButton;

    public void Populate()
    {
        SceneToolbox.SetActive(createFlow.backButton.gameObject, true);
        SceneToolbox.SetActive(createFlow.nextButton.gameObject, true);

        if(GameWorld.GameState.player.progression.hasCompletedInitialSetup)
        {
            SceneToolbox.SetActive(skipButton.gameObject, true);
        }
        else
        {
            SceneToolbox.SetActive(skipButton.gameObject, false);
        }
    }

    public void Skip()
    {
        createFlow.JumpToAreYouSureScreen();
    }
}
