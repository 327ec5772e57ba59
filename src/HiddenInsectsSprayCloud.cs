/*
 * Animates a pooled spray cloud: Spawn activates it at a world position, then fades its image
 * alpha from alphaFrom to alphaTo while scaling it from scaleFrom to scaleTo. When the alpha tween
 * completes, OnFinished returns the object to the pool, so the fade duration sets its lifetime.
 * The scale tween runs on its own timer.
 */
using UnityEngine;
using UnityEngine.UI;

public class HiddenInsectsSprayCloud : MonoBehaviour {

	//To lerp the alpha from 'a' to 'b'
	[Header("Spray Alpha Values")]
    public float alphaTweenDuration = 0.5f;
    public float alphaFrom = 1.0f;
    public float alphaTo;

	//Scale animation values
	[Header("Spray Scale Values")]
    public float scaleTweenDuration = 0.5f;
	public Vector3 scaleFrom = Vector3.zero;
	public Vector3 scaleTo = Vector3.one;

	private Image image;

	public void Spawn(Vector3 position)
	{
		SceneToolbox.SetActive(gameObject, true);
		transform.position = position;

		// Cached on first spawn and reused when the pool hands the object out again.
		if(image == null)
		{
			image = GetComponent<Image>();
		}

		image.color = ToolBox.ColorAlpha(image.color, alphaFrom);

		LTDescr alphaTween = LeanTween.alpha(image.rectTransform, alphaTo, alphaTweenDuration);
		alphaTween.setEase(LeanTweenType.easeInOutCubic);
		alphaTween.setOnComplete(OnFinished);
		
		transform.localScale = scaleFrom;
		LTDescr scaleTween = LeanTween.scale(gameObject, scaleTo, scaleTweenDuration);
		scaleTween.setEase(LeanTweenType.easeInCubic);
	}

	public void OnFinished()
	{
		ObjectPool.Destroy(gameObject);
	}
}
