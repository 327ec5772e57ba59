/*
 * One toggle row of the relationship debug list that reports user toggles to the parent
 * UIRelationshipDebug as turning its character's line on or off.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIRelationshipDebugListIem : MonoBehaviour 
{
    public Toggle toggle;
    public Text text;

    private int id;
    private bool initialising;

    public void Populate(string name, bool enabled, int id)
    {
        // Setting isOn fires the toggle's value-changed event; the flag keeps that from calling
        // SetSeriesEnabled, which would start another Refresh.
        initialising = true;
        text.text = name;
        toggle.isOn = enabled;
        this.id = id;
        initialising = false;
    }

    public void ToggleValueChanged(bool on)
    {
        if (!initialising)
        {
            UIRelationshipDebug relationshipDebug = GetComponentInParent<UIRelationshipDebug>();
            relationshipDebug.SetSeriesEnabled(id, on);
        }
    }
}
