/*
 * Records two yes/no answers for the character creation flow. Each answer is -1 while unanswered,
 * 0 for no and 1 for yes. Every press handler sets one answer and then calls UpdateButtons, which
 * lights the matching buttons and shows the flow's next button only once both answers are set.
 */
using UnityEngine;

public class CreateScreenBeliefs : MonoBehaviour
{
    public CreateCharacterFlow createFlow;
    public UIChoiceButton vegetarianNoButton;
    public UIChoiceButton vegetarianYesButton;
    public UIChoiceButton horoscopeNoButton;
    public UIChoiceButton horoscopeYesButton;
    public int horoscopeBelief = -1;
    public int vegetarian = -1;

    public void Populate()
    {
        SceneToolbox.SetActive(createFlow.backButton.gameObject, true);
        // Next starts hidden; UpdateButtons below shows it again if both answers are still set
        // from an earlier visit.
        SceneToolbox.SetActive(createFlow.nextButton.gameObject, false);

        UpdateButtons();
    }

    public void VegetarianYesPressed()
    {
        vegetarian = 1;
        UpdateButtons();
    }

    public void VegetarianNoPressed()
    {
        vegetarian = 0;
        UpdateButtons();
    }

    public void HoroscopeYesPressed()
    {
        horoscopeBelief = 1;
        UpdateButtons();
    }

    public void HoroscopeNoPressed()
    {
        horoscopeBelief = 0;
        UpdateButtons();
    }

    public void Deselect()
    {
        horoscopeBelief = -1;
        vegetarian = -1;
        UpdateButtons();
    }

    private void UpdateButtons()
    {
        vegetarianYesButton.SetActivated(vegetarian == 1);
        vegetarianNoButton.SetActivated(vegetarian == 0);
        horoscopeNoButton.SetActivated(horoscopeBelief == 0);
        horoscopeYesButton.SetActivated(horoscopeBelief == 1);

        SceneToolbox.SetActive(createFlow.nextButton.gameObject, horoscopeBelief != -1 && vegetarian != -1);
    }
}
