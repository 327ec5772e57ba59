/*
 * Serializable base record holding only the content ID of a timeline picture.
 */
using UnityEngine;
using System;

[Serializable]
public class TimelinePicture
{
	public int contentID;
}
