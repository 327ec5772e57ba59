/*
 * Pairs two character rows for one shared activity: both rows are populated as at the location, a
 * click on either is passed on to onCharacterPopupClicked, and the label is character1's activity
 * text for the hour plus a suffix string.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class UILocationPopupSharedActivity : MonoBehaviour
{
	public UILocationPopupCharacter characterPopup1;
	public UILocationPopupCharacter characterPopup2;

    [SerializeField]
    private TextMeshProUGUI activityText;

    public Action<Character> onCharacterPopupClicked;

    public void Populate(Character character1, Character character2, int hour)
    {
        characterPopup1.Populate(character1, hour, true);
        characterPopup2.Populate(character2, hour, true);
        characterPopup1.onCharacterPopupClicked = CharacterButtonPressed;
        characterPopup2.onCharacterPopupClicked = CharacterButtonPressed;

        activityText.text = UICharacterActivity.GetActivityText(character1.schedule.Today.GetScheduleActivityForHour(hour), character1) + " " + GameText.GetString("#sharedActivitySuffix");
    }

    private void CharacterButtonPressed(Character character)
    {
        if (onCharacterPopupClicked != null)
        {
            onCharacterPopupClicked(character);
        }
    }

    void OnDisable()
    {
        // Clearing the child handlers on disable keeps a pooled entry from routing clicks to an
        // old handler.
        characterPopup1.onCharacterPopupClicked = null;
        characterPopup2.onCharacterPopupClicked = null;
    }
}
