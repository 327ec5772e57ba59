/*
 * Flashes one image by swapping its sprite between image1 and image2 in a loop, resizing it to
 * each sprite's native size. After startDelay it shows image2 for delay2, then image1 for delay1
 * plus delayAfterSequence, and repeats until stopped.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FlashingLight : MonoBehaviour
{
	private UIImage image;
	public float startDelay = 0.0f;
	public float delayAfterSequence = 0.0f;

	public string image1 = string.Empty;
	public string image2 = string.Empty;

	public float delay1 = 1.0f;
	public float delay2 = 1.0f;

	private void Awake()
	{
		image = GetComponent<UIImage>();
		image.ChangeSprite(image1);
	}

	void OnEnable()
	{
	}

	public void StartSequence()
	{
		StopSequence();
		
		
		if (image == null)
		{
			image = GetComponent<UIImage>();
		}
		image.ChangeSprite(image1);
		image.SetNativeSize();
		StartCoroutine(AnimationSequence());
	}
	public void StopSequence()
	{
		StopAllCoroutines();
	}

	/// <summary>
	/// Disabling stops the loop and resets the light to image1, so a stopped light shows its first
	/// sprite.
	/// </summary>
	void OnDisable() 
	{
		StopSequence();
		
		image.ChangeSprite(image1);
		image.SetNativeSize();
	}
	
	IEnumerator AnimationSequence() 
	{
		yield return new WaitForSeconds(startDelay);

		while (true)
		{
			image.ChangeSprite(image2);
			image.SetNativeSize();

			yield return new WaitForSeconds(delay2);

			image.ChangeSprite(image1);
			image.SetNativeSize();

			yield return new WaitForSeconds(delay1);

			yield return new WaitForSeconds(delayAfterSequence);
		}
	}
}
