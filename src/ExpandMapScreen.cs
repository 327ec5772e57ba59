/*
 * Plays the map-expansion cutscene when the player's progression level is above the map's current
 * level, and otherwise returns straight to town. The camera pans and zooms out. When that zoom
 * completes, a coroutine toggles the fence pieces four times, applies the new map size on the last
 * step, zooms again and returns to town.
 */
using System.Collections;
using UnityEngine;
using DarkTonic.MasterAudio;

public class ExpandMapScreen : KittyvilleScreenBase
{
	public void Populate()
	{
		Progression progression = GameWorld.GameState.player.progression;
		
		if(progression.currentMapLevel > GameWorld.GameState.map.mapLevel)
		{
			PlayExpandMapSizeAnimation();
		}
		else
		{
			SceneRoot.Flow(KittyvilleSceneFlow.Kittyville);
		}
	}

	void PlayExpandMapSizeAnimation()
	{
		Vector3 zoomOutPosition = new Vector3(0f, 2.5f, 0f);
		
		// Subscribes before starting the zoom so its completion is not missed; each handler
		// unsubscribes itself so it runs only once.
		SceneRoot.kittyvilleInput.zoomCamera.onZoomCompleted += OnExpandMapFirstZoomComplete;
		SceneRoot.kittyvilleInput.dragCamera.MoveToPosition(zoomOutPosition, 7.5f);
		SceneRoot.kittyvilleInput.zoomCamera.ZoomToMax(7.5f);
	}

	void OnExpandMapFirstZoomComplete()
	{
		SceneRoot.kittyvilleInput.zoomCamera.onZoomCompleted -= OnExpandMapFirstZoomComplete;
		StartCoroutine(AnimateExpandMapSizeAnimation());
	}

	IEnumerator AnimateExpandMapSizeAnimation()
	{
		yield return new WaitForSeconds(0.5f);
		
		KittyvilleGrassGen grassGen = FindObjectOfType<KittyvilleGrassGen>();
		// Starts hidden, so the four steps go off, on, off, on, with 0.55s between them; the map
		// size changes on the final "on" step.
		bool on = false;
		for(int count = 0; count < 4; count++)
		{
			grassGen.ShowFencePieces(on);
			
			if(count == 3)
			{
				Progression progression = GameWorld.GameState.player.progression;
				GameWorld.GameState.map.SetMapSizeToLevel(progression.currentMapLevel, true);
				MasterAudio.PlaySoundAndForget("map_size_expand_complete");
			}
			else
			{
				MasterAudio.PlaySoundAndForget("map_size_expand_toggle");
			}
			
			yield return new WaitForSeconds(0.55f);
			on = !on;
		}

		SceneRoot.kittyvilleInput.zoomCamera.onZoomCompleted += OnExpandMapSecondZoomComplete;
		SceneRoot.kittyvilleInput.zoomCamera.ZoomToMax(7.5f);
	}

	void OnExpandMapSecondZoomComplete()
	{
		SceneRoot.kittyvilleInput.zoomCamera.onZoomCompleted -= OnExpandMapSecondZoomComplete;
		SceneRoot.Flow(KittyvilleSceneFlow.Kittyville);
	}
}
