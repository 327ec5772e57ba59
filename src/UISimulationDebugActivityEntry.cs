/*
 * Shows one character's activity for a single hour: its name, location, how many hours in it is,
 * who shares it, and the detail text for the chosen view category. Populate finds that hour's
 * record and hides the entry when there is none. SetupHourlyInformation then shows an icon for
 * each category present that hour and highlights the one that matches the view.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISimulationDebugActivityEntry : MonoBehaviour
{
    public Text activityText;

    public Text hourText;

    public Text locationText;

    public Text withTextHeader;

    public Text withText;

    public RectTransform detailRT;

    public Text detailText;

    public Image[] viewIcons;

    public Color defaultIconColour;

    public Color selectedIconColour;

    public void Populate(SimulationDebugActivity activity, int hour, string detailView)
    {
        if (activity == null)
        {
            SceneToolbox.SetActive(base.gameObject, false);
            return;
        }
        SimulationDebugActivityHour simulationDebugActivityHour = null;
        // There is no break, so if several records share this hour, the last one is used.
        for (int i = 0; i < activity.hours.size; i++)
        {
            if (activity.hours[i].hour == hour)
            {
                simulationDebugActivityHour = activity.hours[i];
            }
        }
        if (simulationDebugActivityHour != null)
        {
            SceneToolbox.SetActive(base.gameObject, true);
            activityText.text = activity.activity;
            locationText.text = activity.location;
            int firstHour = simulationDebugActivityHour.hour;
            // Finds the earliest hour of the activity so hours are numbered from 1, e.g. hours 14,
            // 15, 16 with hour 15 give "HOUR 2".
            for (int j = 0; j < activity.hours.size; j++)
            {
                if (activity.hours[j].hour < firstHour)
                {
                    firstHour = activity.hours[j].hour;
                }
            }
            int hourIntoActivity = hour - firstHour + 1;
            hourText.text = "HOUR " + hourIntoActivity;
            // An invited character takes precedence over the hour's other character; with neither,
            // a dash is shown.
            if (!string.IsNullOrEmpty(activity.invitedCharacter))
            {
                withTextHeader.text = "SHARED WITH";
                withText.text = activity.invitedCharacter;
            }
            else if (!string.IsNullOrEmpty(simulationDebugActivityHour.otherCharacter))
            {
                withTextHeader.text = "WITH";
                withText.text = simulationDebugActivityHour.otherCharacter;
            }
            else
            {
                withTextHeader.text = "WITH";
                withText.text = "-";
            }
            SetupHourlyInformation(simulationDebugActivityHour, detailView);
        }
        else
        {
            SceneToolbox.SetActive(base.gameObject, false);
        }
    }

    private void SetupHourlyInformation(SimulationDebugActivityHour debugHour, string detailView)
    {
        // All icons are hidden and reset first, so none carry over from a previous hour.
        for (int i = 0; i < viewIcons.Length; i++)
        {
            SceneToolbox.SetActive(viewIcons[i].gameObject, false);
            viewIcons[i].color = defaultIconColour;
        }
        for (int j = 0; j < debugHour.details.size; j++)
        {
            // The icon index for each category is fixed: interaction 0, kittybook 1, activity 2,
            // location 3, otherActivity 4. Other categories show no icon.
            if (ToolBox.StringCompare(debugHour.details[j].category ,"interaction"))
            {
                SceneToolbox.SetActive(viewIcons[0].gameObject, true);
            }
            else if (ToolBox.StringCompare(debugHour.details[j].category , "kittybook"))
            {
                SceneToolbox.SetActive(viewIcons[1].gameObject, true);
            }
            else if (ToolBox.StringCompare(debugHour.details[j].category, "activity"))
            {
                SceneToolbox.SetActive(viewIcons[2].gameObject, true);
            }
            else if (ToolBox.StringCompare(debugHour.details[j].category, "location"))
            {
                SceneToolbox.SetActive(viewIcons[3].gameObject, true);
            }
            else if (ToolBox.StringCompare(debugHour.details[j].category, "otherActivity"))
            {
                SceneToolbox.SetActive(viewIcons[4].gameObject, true);
            }
        }
        SimulationDebugActivityDetail simulationDebugActivityDetail = null;
        // Takes the first detail whose category matches the view; the detail panel is hidden when
        // none matches.
        for (int k = 0; k < debugHour.details.size; k++)
        {
            if (ToolBox.StringCompare(debugHour.details[k].category, detailView))
            {
                simulationDebugActivityDetail = debugHour.details[k];
                break;
            }
        }
        SceneToolbox.SetActive(detailRT.gameObject, simulationDebugActivityDetail != null);
        if (simulationDebugActivityDetail != null)
        {
            detailText.text = simulationDebugActivityDetail.text;
            // Highlights the matching icon, which the first loop has already made visible.
            if (ToolBox.StringCompare(simulationDebugActivityDetail.category ,"interaction"))
            {
                viewIcons[0].color = selectedIconColour;
            }
            else if (ToolBox.StringCompare(simulationDebugActivityDetail.category, "kittybook"))
            {
                viewIcons[1].color = selectedIconColour;
            }
            else if (ToolBox.StringCompare(simulationDebugActivityDetail.category, "activity"))
            {
                viewIcons[2].color = selectedIconColour;
            }
            else if (ToolBox.StringCompare(simulationDebugActivityDetail.category, "location"))
            {
                viewIcons[3].color = selectedIconColour;
            }
            else if (ToolBox.StringCompare(simulationDebugActivityDetail.category, "otherActivity"))
            {
                viewIcons[4].color = selectedIconColour;
            }
        }
    }
}
