/*
 * Fills one row of the place-of-interest debug list with a place name and its activity, interest,
 * occupation and total counts.
 */
using UnityEngine.UI;
using UnityEngine;

public class CountPlaceOfInterestItem : MonoBehaviour
{
    public Text nameText;
    public Text activityCountText;
    public Text interestCountText;
    public Text occupationCountText;
    public Text totalCountText;

    public void Populate(PlaceOfInterestDebugInfo info)
    {
        // If string is in the table, try and show the translated version instead of the original name.
        if (!LocationHelper.IsLocationAHouse(info.name))
        {
            // Only non-house names are looked up; when GetStringOrNull gives null or empty for the
            // name, the raw name is shown instead.
            string potentialString = GameText.GetStringOrNull(info.name);
            if (!string.IsNullOrEmpty(potentialString))
            {
                nameText.text = GameText.GetString(info.name);
            }
            else
            {
                nameText.text = info.name;
            }
        }
        else
        {
            nameText.text = info.name;
        }
        
        activityCountText.text = info.activityCount.ToString();
        interestCountText.text = info.interestCount.ToString();
        occupationCountText.text = info.occupationCount.ToString();
        // The total is the sum of the three counts shown, e.g. 2, 5 and 1 give 8.
        totalCountText.text = info.Total().ToString();
    }
}
