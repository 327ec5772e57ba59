using System;

public class PlannedEvent
{
    public int clientCharacterID;
    public int otherCharacterID;

    public string locationKey;

    public DateTime specificDate;

    public PlannedEventType eventType;
    public int problemID;

    public object data; // this is the activity that is associated with this event
    

    public PlannedEvent()
    {
    }

    public bool IsEqual(PlannedEvent other)
    {
        // since this doesn't compare the actual reference of both planned events but is checking for data equality, the amount being checked is kept short. Multiple event messages were being sent for the same event for the same character, and checking for the clientID, plannedFollowUpIDs, and the data object doesn't differentiate the two different event messages enough
        if(clientCharacterID == other.clientCharacterID && otherCharacterID == other.otherCharacterID && locationKey == other.locationKey && specificDate == other.specificDate && eventType == other.eventType)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Event types that need no second character.
    /// </summary>
    public bool isValidSingleCharacterEvent
    {
        get { return eventType == PlannedEventType.Hypnotherapy || eventType == PlannedEventType.Salon || eventType == PlannedEventType.OfficeAppointment
                || eventType == PlannedEventType.JobInterview || eventType == PlannedEventType.EventSalon
                || eventType == PlannedEventType.TownInspection; }
    }
}
