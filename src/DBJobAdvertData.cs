/*
 * Job advert fields read from a node's JSON Data; DBAccess matches locationTownKey when deleting
 * adverts for a location.
 */
using UnityEngine;

[System.Serializable]
public class DBJobAdvertData
{
    public string text;
    public int contentID;
    public int posterID;
    public string occupationKey;
    public string shift;
    public string locationTownKey;
    public int jobId;
}
