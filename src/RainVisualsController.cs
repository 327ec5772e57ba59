/*
 * Adjusts the objects under parentGO to the current weather. By day in rain, each RainTintSprite
 * is recoloured from tintDefinitions, and without rain every RainParticleSystem object is
 * deactivated.
 */
using System;
using UnityEngine;

public class RainVisualsController : MonoBehaviour {
	[Serializable]
	public class TintDefinition {
		public RainTintType tintType;
		public Color color;
	}

	public TintDefinition[] tintDefinitions;

	public void Populate(GameObject parentGO) {
		bool isRaining = GameWorld.GameState.isRaining;

		if (isRaining && !LocationHelper.IsNightTime()) {
			RainTintSprite[] tintSprites = parentGO.GetComponentsInChildren<RainTintSprite>();
			for (int i = 0; i < tintSprites.Length; i++) {
				tintSprites[i].SpriteRenderer.color = GetColorForTintType(tintSprites[i].tintType);
			}
		}

		RainParticleSystem[] rainParticleSystems = parentGO.GetComponentsInChildren<RainParticleSystem>();
		for (int i = 0; i < rainParticleSystems.Length; i++) {
			// When it is raining, the particle objects are left as they are, since nothing here
			// reactivates them.
			if (!isRaining) {
				SceneToolbox.SetActive(rainParticleSystems[i].gameObject, false);
			}
		}
	}

	/// <summary>
	/// The first matching definition wins; white, the untinted colour, is returned when none
	/// matches.
	/// </summary>
	private Color GetColorForTintType(RainTintType tintType) {
		for (int i = 0; i < tintDefinitions.Length; i++) {
			if (tintDefinitions[i].tintType == tintType) {
				return tintDefinitions[i].color;
			}
		}
		return Color.white;
	}
}
