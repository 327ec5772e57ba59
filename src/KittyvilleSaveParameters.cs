/*
 * Stores a map position and the game time of the last visit, defaulting to DateTime.MinValue.
 */
using System;
using UnityEngine;

public class KittyvilleSaveParameters {

	public Vector2 mapPosition;
	public DateTime gameTimeWhenLastVisited = DateTime.MinValue;

	public KittyvilleSaveParameters () {
	}
}
