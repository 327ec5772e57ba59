/*
 * Serializable comment payload: its text and a content ID.
 */
using UnityEngine;

[System.Serializable]
public class DBCommentData {
	public string text;
    public int contentID;

}
