/*
 * Spawns the flying coin bonus on game-hour changes. Each hour, the bonus is launched only if all
 * of these hold: more than a day of game time has passed since it last appeared, time is not being
 * skipped or advanced, ToolBox.ProbabilityCheck(1, 4) passes, and the nearest planned event is at
 * least 5 hours away. When launched, it records the time and sends the bonus along a path through
 * the camera centre.
 */
using IsoTools;
using UnityEngine;

public class KittyvilleFlyingCoinBonusManager : MonoBehaviour
{
	public Camera kittyvilleCamera;
	public IsoWorld isoWorld;
	public KittyvilleSceneRoot sceneRoot;
	public KittyvilleFlyingCoinBonus coinBonus;
	
	private void Start ()
	{
		SceneToolbox.SetActive (coinBonus.gameObject, false);
		GameWorld.GameState.gameSimulation.HourChanged += new GameSimulation.HourChangedHandler (OnGameTimeHourChanged);
	}
	
	private void OnDestroy ()
	{
		// Removal works with a new delegate, because delegates for the same method and target
		// compare equal.
		GameWorld.GameState.gameSimulation.HourChanged -= new GameSimulation.HourChangedHandler (OnGameTimeHourChanged);
	}

	private void OnGameTimeHourChanged (int hour)
	{ 
		// A day has to have passed since last appearance
		if ((GameWorld.GameTime.CurrentDateTime - GameWorld.GameState.lastTimeFlyingBonusAppeared).TotalDays > 1d &&
			!sceneRoot.uiKittyvilleOverlay.gameClock.isSkippingTime &&
			!sceneRoot.gameSimulationController.isAdvancing &&
			ToolBox.ProbabilityCheck (1, 4)) {
			// With no planned events this stays int.MaxValue and passes. Events already past give
			// negative hours and block the spawn. Hours are truncated, so 4.9 counts as 4.
			int minHoursUntilNextEvent = int.MaxValue;
			for (int i = 0; i < GameWorld.GameState.plannedEvents.Count; i++) {
				int hoursLeft = (int)(GameWorld.GameState.plannedEvents [i].specificDate - GameWorld.GameTime.CurrentDateTime).TotalHours;
				if (hoursLeft < minHoursUntilNextEvent) {
					minHoursUntilNextEvent = hoursLeft;
				}
			}
			
			if (minHoursUntilNextEvent >= 5) {
				GameWorld.GameState.lastTimeFlyingBonusAppeared = GameWorld.GameTime.CurrentDateTime;
				Vector3 centerPoint = kittyvilleCamera.transform.position;
				centerPoint.z = coinBonus.transform.position.z;
				Vector2 camMin = kittyvilleCamera.ScreenToWorldPoint (Vector3.zero);
				Vector2 camMax = kittyvilleCamera.ScreenToWorldPoint (new Vector3 (kittyvilleCamera.pixelWidth, kittyvilleCamera.pixelHeight));
				// camWidth is the view's diagonal, so the margin is 20% of it on both axes; for
				// example, a diagonal of 30 adds 6 units at each corner.
				float camWidth = Vector3.Distance (camMin, camMax);
				
				// Expand camera rect
				float adjustment = camWidth * 0.2f;
				Vector2 adjustmentVal = new Vector2 (adjustment, adjustment);
				camMin -= adjustmentVal;
				camMax += adjustmentVal;
				
				// Start intersection
				float angle = Random.Range (-30f, 30f);
				Vector2 rayDir = MathToolbox.AngleToVector2D (angle);
				if (ToolBox.RandomBool ()) {
					rayDir.x = rayDir.x * -1;
				}
				Vector2 startPos = MathToolbox.GetIntersectionForRayInRectangle (centerPoint, rayDir, camMin, camMax);
				
				// End intersection
				Vector2 reverseRayDir = new Vector2 (-rayDir.x, -rayDir.y);
				Bounds mapBounds = GameWorld.GameState.map.GetTotalBounds ();
				Vector2 multiplier = new Vector2 (3.66f, 1.84f);
				camMin = new Vector2 (mapBounds.min.x * multiplier.x, mapBounds.min.y * multiplier.y);
				camMax = new Vector2 (mapBounds.max.x * multiplier.x, mapBounds.max.y * multiplier.y);
				Vector2 endPos = MathToolbox.GetIntersectionForRayInRectangle (centerPoint, reverseRayDir, camMin, camMax);
				
				coinBonus.StartMove (startPos, endPos);
			}
		}
	}
}
