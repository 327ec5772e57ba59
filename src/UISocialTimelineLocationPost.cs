/*
 * A timeline post from a location: it fills the shared post fields with the location's display
 * name, then sets the image by sprite name.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISocialTimelineLocationPost : UISocialTimelinePost
{
    public UIImage locationImage;

    public void Populate
    (
        UISocialTimeline timeline,
        string locationImageName,
        string locationDisplayName,
        System.DateTime dateTime,
        string text
    )
    {
        PopulatePost(timeline, locationDisplayName, dateTime, text);

        locationImage.ChangeSprite(locationImageName);
    }
}
