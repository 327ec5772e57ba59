/*
 * A scenario list row that shows the scenario's name and, when selected, passes its data to the
 * RunScenarioDebug found among its parents.
 */
using UnityEngine;
using TMPro;

public class RunScenarioDebugItem : MonoBehaviour
{
    public RunScenarioDebug.RunScenarioData data;
    public TextMeshProUGUI nameText;

    public void Populate(RunScenarioDebug.RunScenarioData data)
    {
        this.data = data;
        nameText.text = data.name;
    }

    public void Selected()
    {
        RunScenarioDebug debug = GetComponentInParent<RunScenarioDebug>();
        debug.ItemSelected(data);
    }
}
