/*
 * Serializable post payload: its text and a content ID.
 */
using UnityEngine;

[System.Serializable]
public class DBPostData {
    public string text;
    public int contentID;
}
