/*
 * Runs a group of FlashingLights as a chase and starts or stops them together, following
 * shouldStartAnimating whenever it is enabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FlashingLightController : MonoBehaviour
{
	public FlashingLight[] lights;

	public float delayAfterSequence = 0.0f;
	public float delay = 0.6f;
	public bool shouldStartAnimating = true;

	/// <summary>
	/// Light i starts i * delay in, shows image2 for delay and image1 for delay * (n - 1). With 3
	/// lights, a delay of 0.6 and no delayAfterSequence, each light is lit 0.6 s of every 1.8 s, in
	/// turn.
	/// </summary>
	void Awake()
	{
		for (int i = 0; i < lights.Length; i++)
		{
			lights[i].delay1 = delay * (lights.Length-1);
			lights[i].delay2 = delay;
			lights[i].startDelay = (i) * delay;
			lights[i].delayAfterSequence = delayAfterSequence;
		}
	}
	
	void OnEnable()
	{
		if (!shouldStartAnimating)
		{
			StopAnimating();
		}
		else
		{
			StartAnimating();
		}
	}

	public void StartAnimating()
	{
		for (int i = 0; i < lights.Length; i++)
		{
			lights[i].enabled = true;
			lights[i].StartSequence();
		}	
	}
	public void StopAnimating()
	{
		for (int i = 0; i < lights.Length; i++)
		{
			lights[i].enabled = false;
			lights[i].StopSequence();
		}
	}
}
