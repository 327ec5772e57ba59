using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One character's track: the main card plus four copies placed at two hours either side of it.
/// </summary>
public class UISimulationDebugCharacter : MonoBehaviour
{
    public Text nameText;

    public RectTransform trackRTPrefab;

    public RectTransform tracksParentRT;

    private UISimulationDebugActivityEntry mainEntry;

    private UISimulationDebugActivityEntry entryOneEarlier;

    private UISimulationDebugActivityEntry entryTwoEarlier;

    private UISimulationDebugActivityEntry entryOneLater;

    private UISimulationDebugActivityEntry entryTwoLater;

    private int characterID;

    public void Populate(int characterID, string name)
    {
        // The track is a new instance of the prefab, so each character gets its own row.
        GameObject obj = UnityEngine.Object.Instantiate(trackRTPrefab.gameObject);
        SceneToolbox.SetParent(obj, tracksParentRT.gameObject, false);
        obj.transform.localScale = Vector3.one;
        SceneToolbox.SetActive(base.gameObject, true);
        SceneToolbox.SetActive(obj.gameObject, true);
        mainEntry = obj.GetComponentInChildren<UISimulationDebugActivityEntry>();
        // Copies are spaced 250 units apart horizontally, matching one hour per card.
        entryOneEarlier = CreateEntry(-250f);
        entryTwoEarlier = CreateEntry(-500f);
        entryOneLater = CreateEntry(250f);
        entryTwoLater = CreateEntry(500f);
        nameText.text = name;
        this.characterID = characterID;
    }

    public void SetupForDateTime(DateTime dateTime, string detailView)
    {
        // Each card uses the date of its own hour, so the strip crosses midnight into the next or
        // previous day.
        mainEntry.Populate(SimulationDebug.GetActivityForDateTime(characterID, dateTime.Date, dateTime.Hour), dateTime.Hour, detailView);
        DateTime dateTime2 = dateTime - TimeSpan.FromHours(1.0);
        entryOneEarlier.Populate(SimulationDebug.GetActivityForDateTime(characterID, dateTime2.Date, dateTime2.Hour), dateTime2.Hour, detailView);
        DateTime dateTime3 = dateTime - TimeSpan.FromHours(2.0);
        entryTwoEarlier.Populate(SimulationDebug.GetActivityForDateTime(characterID, dateTime3.Date, dateTime3.Hour), dateTime3.Hour, detailView);
        DateTime dateTime4 = dateTime + TimeSpan.FromHours(1.0);
        entryOneLater.Populate(SimulationDebug.GetActivityForDateTime(characterID, dateTime4.Date, dateTime4.Hour), dateTime4.Hour, detailView);
        DateTime dateTime5 = dateTime + TimeSpan.FromHours(2.0);
        entryTwoLater.Populate(SimulationDebug.GetActivityForDateTime(characterID, dateTime5.Date, dateTime5.Hour), dateTime5.Hour, detailView);
    }

    public void Hide()
    {
        SceneToolbox.SetActive(base.gameObject, false);
        // The track prefab is hidden with the template so it only shows on instances.
        SceneToolbox.SetActive(trackRTPrefab.gameObject, false);
    }

    public void Close()
    {
        UISimulationDebug componentInParent = GetComponentInParent<UISimulationDebug>();
        // Unregisters first so the screen's character list never holds a destroyed entry.
        componentInParent.DeleteCharacter(this);
        // The track row is a separate object from this one, so it is destroyed explicitly.
        SceneToolbox.Destroy(mainEntry.transform.parent.gameObject);
        SceneToolbox.Destroy(base.gameObject);
    }

    private UISimulationDebugActivityEntry CreateEntry(float offset)
    {
        GameObject obj = UnityEngine.Object.Instantiate(mainEntry.gameObject);
        SceneToolbox.SetParent(obj, mainEntry.transform.parent.gameObject, false);
        obj.transform.localScale = Vector3.one;
        UISimulationDebugActivityEntry component = obj.GetComponent<UISimulationDebugActivityEntry>();
        RectTransform component2 = obj.GetComponent<RectTransform>();
        RectTransform component3 = mainEntry.GetComponent<RectTransform>();
        component2.anchoredPosition = new Vector2(component3.anchoredPosition.x + offset, component3.anchoredPosition.y);
        return component;
    }
}
