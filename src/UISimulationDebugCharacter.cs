/*
 * One character's track in the simulation viewer: five activity entries covering the hours from
 * two before to two after a chosen time. Populate must run before SetupForDateTime. It clones a
 * track from the prefab, takes that track's entry as the centre one, and copies it four times at
 * fixed horizontal offsets. Close tells the parent viewer to drop this track, then destroys the
 * entries' holder and this object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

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
        GameObject trackObject = UnityEngine.Object.Instantiate(trackRTPrefab.gameObject);
        SceneToolbox.SetParent(trackObject, tracksParentRT.gameObject, false);
        trackObject.transform.localScale = Vector3.one;
        SceneToolbox.SetActive(base.gameObject, true);
        SceneToolbox.SetActive(trackObject.gameObject, true);
        mainEntry = trackObject.GetComponentInChildren<UISimulationDebugActivityEntry>();
        // Entries are spaced 250 units per hour, negative for earlier and positive for later.
        entryOneEarlier = CreateEntry(-250f);
        entryTwoEarlier = CreateEntry(-500f);
        entryOneLater = CreateEntry(250f);
        entryTwoLater = CreateEntry(500f);
        nameText.text = name;
        this.characterID = characterID;
    }

    public void SetupForDateTime(DateTime dateTime, string detailView)
    {
        mainEntry.Populate(SimulationDebug.GetActivityForDateTime(characterID, dateTime.Date, dateTime.Hour), dateTime.Hour, detailView);
        // Each neighbour is computed from the full DateTime, so crossing midnight uses the right
        // date, e.g. 00:30 minus one hour looks up hour 23 of the previous day.
        DateTime oneHourEarlier = dateTime - TimeSpan.FromHours(1.0);
        entryOneEarlier.Populate(SimulationDebug.GetActivityForDateTime(characterID, oneHourEarlier.Date, oneHourEarlier.Hour), oneHourEarlier.Hour, detailView);
        DateTime twoHoursEarlier = dateTime - TimeSpan.FromHours(2.0);
        entryTwoEarlier.Populate(SimulationDebug.GetActivityForDateTime(characterID, twoHoursEarlier.Date, twoHoursEarlier.Hour), twoHoursEarlier.Hour, detailView);
        DateTime oneHourLater = dateTime + TimeSpan.FromHours(1.0);
        entryOneLater.Populate(SimulationDebug.GetActivityForDateTime(characterID, oneHourLater.Date, oneHourLater.Hour), oneHourLater.Hour, detailView);
        DateTime twoHoursLater = dateTime + TimeSpan.FromHours(2.0);
        entryTwoLater.Populate(SimulationDebug.GetActivityForDateTime(characterID, twoHoursLater.Date, twoHoursLater.Hour), twoHoursLater.Hour, detailView);
    }

    public void Hide()
    {
        SceneToolbox.SetActive(base.gameObject, false);
        // Also hides the prefab track, so clones start inactive until Populate activates each one.
        SceneToolbox.SetActive(trackRTPrefab.gameObject, false);
    }

    public void Close()
    {
        UISimulationDebug simulationDebug = GetComponentInParent<UISimulationDebug>();
        simulationDebug.DeleteCharacter(this);
        // Destroys the object holding the five entries before this one.
        SceneToolbox.Destroy(mainEntry.transform.parent.gameObject);
        SceneToolbox.Destroy(base.gameObject);
    }

    private UISimulationDebugActivityEntry CreateEntry(float offset)
    {
        GameObject entryObject = UnityEngine.Object.Instantiate(mainEntry.gameObject);
        SceneToolbox.SetParent(entryObject, mainEntry.transform.parent.gameObject, false);
        entryObject.transform.localScale = Vector3.one;
        UISimulationDebugActivityEntry entry = entryObject.GetComponent<UISimulationDebugActivityEntry>();
        RectTransform entryRT = entryObject.GetComponent<RectTransform>();
        RectTransform mainEntryRT = mainEntry.GetComponent<RectTransform>();
        // Clones keep the centre entry's y and shift only x.
        entryRT.anchoredPosition = new Vector2(mainEntryRT.anchoredPosition.x + offset, mainEntryRT.anchoredPosition.y);
        return entry;
    }
}
