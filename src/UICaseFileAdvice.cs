/*
 * Forwards the character to the advice overview, which handles the actual display.
 */
using UnityEngine;

public class UICaseFileAdvice : MonoBehaviour
{
    public UIAdviceOverview adviceOverview;

    // Methods
    /////////////////
    public void Populate(Character character)
    {
        adviceOverview.Populate(character);
    }
}
