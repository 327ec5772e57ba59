using UnityEngine;
using TMPro;

public class LetterScreen : MonoBehaviour
{
    public TextMeshProUGUI letterText;

    public LetterScreenDebug letterDebug;

    public LetterScreenApplicationUI applicationUI;

    public GameObject scrollButtonsParentObject;
    public TextMeshProUGUI scrollText;

    private NewApplicationsScreen newApplicationScreen;


    public void Populate(ApplicationLetter letter, NewApplicationsScreen newApplicationScreen, bool isSimulationApplication)
    {
        SceneToolbox.SetActive(gameObject, true);
        SceneToolbox.SetActive(scrollButtonsParentObject, false);

        letterText.text = letter.GetText();

        this.newApplicationScreen = newApplicationScreen;

        applicationUI.Populate(letter, isSimulationApplication);
    }

    public void BackPressed()
    {
        if (newApplicationScreen != null) 
        {
            newApplicationScreen.UpdateMailbox();

            SceneToolbox.SetActive(gameObject, false);

            UIKittyvilleOverlay kittyvilleOverlay = FindObjectOfType<UIKittyvilleOverlay>();
            kittyvilleOverlay.Populate();
        }
    }

    public void UpdateLetterScrollButtons(int currentNumber, int total)
    {
        SceneToolbox.SetActive(scrollButtonsParentObject, true);
        scrollText.text = string.Format("{0}/\n{1}", currentNumber, total);
    }
}
