/*
 * Supplies a crop area: a SpriteRenderer's bounds, or empty default bounds when a RectTransform
 * exists or no renderer does.
 */
using UnityEngine;

public class SpriteMakerCropRect : MonoBehaviour {

	public Bounds GetBounds()
	{
		RectTransform rectTrans = GetComponent<RectTransform>();

		if(rectTrans != null)
		{
			return new Bounds();
		}

		SpriteRenderer sr = GetComponent<SpriteRenderer>();

		if(sr != null)
		{
			return sr.bounds;
		}

		//return defaults
		return new Bounds();
	}

}
