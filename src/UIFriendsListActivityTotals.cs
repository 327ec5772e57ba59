/*
 * Shows the number of activities planned this week and, through the strike display, the friend's
 * strike state. Populate sets the count outright, while UpdateAmountOfActvities adjusts it by a
 * delta.
 */
using TMPro;
using UnityEngine;

public class UIFriendsListActivityTotals : MonoBehaviour
{
    public TextMeshProUGUI activityTotalText;
    public UIFriendsListStrikeUI strikes;
    private int numberOfActivities;

    public void Populate(int newAmount, Character character, Character friend, bool startAnimation)
    {
        numberOfActivities = newAmount;
        UpdateActivityText();
        // Any running flash is stopped before the strikes are repopulated, so a new flash starts
        // from fresh state.
        strikes.StopFlash();
        strikes.Populate(character, friend);
        if (startAnimation)
        {
            strikes.StartFlash();
        }
    }

    public void UpdateAmountOfActvities(int newAmount)
    {
        // Adds a signed change; a negative value lowers the count.
        numberOfActivities += newAmount;
        UpdateActivityText();
    }

    /// <summary>
    /// Zero and one get their own wording; every other value, negatives included, uses the plural
    /// form.
    /// </summary>
    private void UpdateActivityText()
    {
        if (numberOfActivities == 0)
        {
            activityTotalText.text = GameText.Hardcoded("No activities planned this week");
        }
        else if (numberOfActivities == 1)
        {
            activityTotalText.text = GameText.Hardcoded(numberOfActivities + " activity planned this week");
        }
        else
        {
            activityTotalText.text = GameText.Hardcoded(numberOfActivities + " activities planned this week");
        }
    }
}
