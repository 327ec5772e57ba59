/*
 * Sets the two clock hands once at Awake from the game's time of day.
 */
using System;
using UnityEngine;

public class SceneClock : MonoBehaviour {
	public Transform bigHandTransform;
	public Transform littleHandTransform;

	public void Awake() {

		TimeSpan gameTime = GameWorld.GameTime.CurrentDateTime - GameWorld.GameTime.CurrentDateTime.Date;

		float hours = (float)gameTime.TotalHours;
		float minutes = gameTime.Minutes;

		// Negative angles turn clockwise, so 15:30 gives the hour hand -105 degrees and the minute
		// hand -180.
		float hourHandAngle = (Mathf.Repeat((float)hours, 12f) / 12f) * -360;
		float minuteHandAngle = (minutes / 60f) * -360;

		SetHand(bigHandTransform, minuteHandAngle);
		SetHand(littleHandTransform, hourHandAngle);
	}

	private void SetHand(Transform handTransform, float angle) {
		handTransform.transform.rotation = Quaternion.Euler(0f, 0f, angle);
	}
}
