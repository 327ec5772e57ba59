using UnityEngine;
using System;
using System.Collections;
using DarkTonic.MasterAudio;

public class KittyTowersMapManager : MonoBehaviour {
	public Action onUnlockAnimationComplete;
	
	public KittyvilleBuildArea buildArea;
	public KittyvilleBuilder builder;
	
	public ParticleSystem upgradeBurstPFX;
	public ParticleSystem upgradeHeartsPFX;
	
	public GameObject raysGO;
	
	public SpriteRenderer[] raySpriteArray;
	
	SpriteRenderer[] animatingTowerSpriteRendererArray;
	
	public KittyvilleBuilding GetTowerForCurrentLevel() {
		int level = GameWorld.GameState.player.GetDisplayLevel();
		
		// if there are missed levels show the higher one, old saves
		// ex: level 19: then show 19
		if(level > 1 && GameWorld.GameState.player.progression.notificationsRequired.levelsUnlocked.Count > 0) {
			level = GameWorld.GameState.player.progression.notificationsRequired.levelsUnlocked[0] - 1;
			
			// cap at 20, ex: level 39: then show 20
			if(level > 20) {
				level = level % 20;
				
				if(level == 0) {
					level = 20;
				}
			}
		}
		
		return GetTowerForLevel(level);
	}
	
	public KittyvilleBuilding GetTowerForLevel(int level) {
		// The prefab must be a Resources asset named after the level.
		string prefabString = "KittyTowers Level " + level;
		
		GameObject prefab = Resources.Load(prefabString) as GameObject;
		
		return prefab.GetComponent<KittyvilleBuilding>();
	}
	
	public void PlayUnlockAnimationForLevel(int level) {
		StartCoroutine(UnlockAnimationCoroutine(level));
	}
	
	IEnumerator UnlockAnimationCoroutine(int level) {
		// delay just a bit to let whatever happens first
		yield return new WaitForSeconds(0.15f);
		
		// Collect the information we need to recreate the tower
		int tilePosX = 0, tilePosY = 0;
		
		// The last KittyHQ in the list decides the position, which stays 0,0 if there is none.
		for (int i = 0; i < GameWorld.GameState.kittyvilleBuildings.Count; i++) {
			if (GameWorld.GameState.kittyvilleBuildings[i].buildingType == BuildingType.KittyHQ) {
				tilePosX = GameWorld.GameState.kittyvilleBuildings[i].gridPositionX;
				tilePosY = GameWorld.GameState.kittyvilleBuildings[i].gridPositionY;
			}
		}

		KittyvilleBuilding oldKittyvilleBuilding = builder.GetKittyTowersBuilding();
		var centerPos = oldKittyvilleBuilding.buildingSR.bounds.center;

		SceneToolbox.SetActive(upgradeHeartsPFX.transform.parent.gameObject, true);
		
		// set up the fx for burst
		SceneToolbox.SetActive(raysGO, false);
		SceneToolbox.SetActive(upgradeBurstPFX.gameObject, false);
		
		// set up the fx for hearts
		SceneToolbox.SetActive(upgradeHeartsPFX.gameObject, true);
		// The hearts sit 7 units nearer the camera than the tower's centre.
		upgradeHeartsPFX.transform.parent.position = centerPos - new Vector3(0, 0, 7);
		upgradeHeartsPFX.Play();
		
		KittyvilleSceneRoot sceneRoot = GetComponentInParent<KittyvilleSceneRoot>();
		sceneRoot.kittyvilleInput.dragCamera.MoveToPosition(centerPos, 7.5f);
		sceneRoot.kittyvilleInput.zoomCamera.ZoomToMin(7.5f);
		
		MasterAudio.PlaySoundAndForget("map_kitty_towers_select");
		
		yield return new WaitForSeconds(.5f);
		
		PlaySoundResult buildupSFX = MasterAudio.PlaySound("map_tower_expand_buildup");
		
		yield return new WaitForSeconds(1.25f);
		
		// save the original emission rate so we can restore it later
		ParticleSystem.EmissionModule emission = upgradeHeartsPFX.emission;
		// The emission module is a handle onto the live particle system, so the later write
		// restores the rate on upgradeHeartsPFX itself.
		float originalEmissionRate = emission.rateOverTimeMultiplier;
		
		KittyvilleBuilding buildingPrefab = GetTowerForLevel(level);
		
		// add it to the grid
		KittyvilleBuilding building = buildArea.CreateBuildingAtPosition("kittyTowersHQ", buildingPrefab, tilePosX, tilePosY);
		
		// The new view takes over the old building's data before the old one is removed.
		building.building = oldKittyvilleBuilding.building;
		
		// save the sprite renderers for later
		animatingTowerSpriteRendererArray = building.GetComponentsInChildren<SpriteRenderer>();
		
		// turn off alpha for all so we can fade in
		var noAlpha = new Color(1,1,1,0);
		// The new tower sits hidden at full transparency until the burst, then shows all at once.
		UpdateSpritesColors(animatingTowerSpriteRendererArray, noAlpha);
		
		// set and animate rays
		raysGO.transform.position = new Vector3(raysGO.transform.position.x, raysGO.transform.position.y, oldKittyvilleBuilding.buildingSR.transform.position.z + 0.05f); // put it behind the first building
		SceneToolbox.SetActive(raysGO, true);
		raysGO.transform.localScale = Vector3.zero;
		LTDescr scaleTween = LeanTween.scale(raysGO, Vector3.one, 0.35f);
		scaleTween.setEaseOutBack();
		
		MasterAudio.PlaySoundAndForget("rewards_reward_appear");
		
		// yoyo some scale tweens on the rays
		for (int i = 0; i < raySpriteArray.Length; i++) {
			float xScale = UnityEngine.Random.Range(0.6f, 0.8f);
			float yScale = UnityEngine.Random.Range(0.2f, 0.4f);
			float alpha = UnityEngine.Random.Range(0.5f, 0.75f);
			raySpriteArray[i].color = new Color(1, 1, 1, alpha);
			raySpriteArray[i].transform.parent.localScale = new Vector3(xScale, yScale, 1);
			// Random elapsed times put each ray's looping tweens out of step with the others.
			LeanTween.scaleX(raySpriteArray[i].transform.parent.gameObject, xScale + 0.1f, .75f).setLoopPingPong().setPassed(UnityEngine.Random.Range(0f,1f));
			LeanTween.scaleY(raySpriteArray[i].transform.parent.gameObject, yScale + 2f, .75f).setLoopPingPong().setPassed(UnityEngine.Random.Range(0f,1f));
			LeanTween.alpha(raySpriteArray[i].gameObject, 1f, .5f).setLoopPingPong().setPassed(UnityEngine.Random.Range(0f,1f));
		}
		
		yield return new WaitForSeconds(0.9f);
		
		upgradeHeartsPFX.Stop();
		// The build-up sound fades over one second rather than stopping at once.
		buildupSFX.ActingVariation.FadeOutNow(1f);
		MasterAudio.PlaySoundAndForget("map_tower_expanded");
		
		yield return new WaitForSeconds(0.9f);
		
		scaleTween = LeanTween.scale(raysGO, Vector3.zero, 0.35f);
		scaleTween.setEaseInBack();
		
		yield return new WaitForSeconds(0.1f);
		
		SceneToolbox.SetActive(upgradeBurstPFX.gameObject, true);
		upgradeBurstPFX.Play();
		
		// turn on their alpha so they pop in
		UpdateSpritesColors(animatingTowerSpriteRendererArray, Color.white);
		
		// remove the old one and replace it w the new one
		builder.RemoveBuilding(oldKittyvilleBuilding, false, true);
		builder.AddBuilding(building);
		
		buildArea.PlaceCurrentBuilding(true);
		
		// let the particles and bursts play a little bit
		yield return new WaitForSeconds(1.7f);
		
		MasterAudio.PlaySoundAndForget("map_expansion_finished");
		
		sceneRoot.kittyvilleInput.zoomCamera.ZoomToOptimalSizeForMapAndAspectRatio(7.5f);
		
		yield return new WaitForSeconds(1.25f);
		
		// set some things back
		animatingTowerSpriteRendererArray = null;
		emission.rateOverTimeMultiplier = originalEmissionRate;
		
		for (int i = 0; i < raySpriteArray.Length; i++) {
			// The ray loops never end on their own, so they are cancelled before the callback
			// fires.
			LeanTween.cancel(raySpriteArray[i].transform.parent.gameObject);
			LeanTween.cancel(raySpriteArray[i].gameObject);
		}
		
		if (onUnlockAnimationComplete != null) {
			onUnlockAnimationComplete();
		}
	}
	
	void UpdateSpritesColors(SpriteRenderer[] spriteRendererArray, Color color){
		for (int i = 0; i < spriteRendererArray.Length; i++) {
			spriteRendererArray[i].color = color;
		}
	}
}
