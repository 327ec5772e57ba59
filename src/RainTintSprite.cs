/*
 * Tags a sprite with a tint type and caches its SpriteRenderer on first access.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class RainTintSprite : MonoBehaviour {
	public RainTintType tintType;

	// Cache SpriteRenderer
	private SpriteRenderer sr;
	public SpriteRenderer SpriteRenderer {
		get {
			if (sr == null) {
				sr = GetComponent<SpriteRenderer>();
			}
			return sr;
		}
	}
}
