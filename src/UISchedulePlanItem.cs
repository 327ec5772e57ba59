/*
 * Fills one row for a scheduling candidate. The score is always shown; a short type tag, a title
 * and an optional associated text are then chosen by the candidate's runtime type.
 */
using UnityEngine;
using TMPro;

public class UISchedulePlanItem : MonoBehaviour {

    public TextMeshProUGUI typeText;
    public TextMeshProUGUI titleText;
    public TextMeshProUGUI associatedText;
    public TextMeshProUGUI scoreText;
	
    public void Populate(SchedulingInfo info)
    {
        scoreText.text = info.score.ToString();

        // Subtypes other than these three leave the type, title and associated texts showing
        // whatever they held before.
        if(info is ActivitySchedulingInfo)
        {
            typeText.text = "ACT";
            ActivitySchedulingInfo ai = info as ActivitySchedulingInfo;
            titleText.text = string.Format("{0} ({1})"
                    , GameText.GetString(ai.activityKey)
                    , ai.activityType); ;
           
            // A null or empty lookup result clears the field.
            string assocString = GameText.GetStringOrNull(ai.associatedKey);
            if (!string.IsNullOrEmpty(assocString))
            {
                associatedText.text = assocString;
            }
            else
            {
                associatedText.text = string.Empty;
            }
        }
        else if (info is LocationSchedulingInfo)
        {
            typeText.text = "POI";
            LocationSchedulingInfo li = info as LocationSchedulingInfo;
            titleText.text = GameText.GetString(li.building.spreadsheetKey);
            associatedText.text = string.Empty;
        }
        else if (info is PersonSchedulingInfo)
        {
            typeText.text = "PER";
            PersonSchedulingInfo pi = info as PersonSchedulingInfo;
            // The relationship holds only an ID, so the name comes from the game state's character
            // lookup.
            Character character = GameWorld.GameState.GetCharacterByID(pi.relationship.characterID);
            titleText.text = character.GetDisplayName();
            associatedText.text = string.Empty;
        }
	}
}
