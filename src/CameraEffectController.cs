/*
 * Switches two VHS post effects, one on the map and one on an overlay, between a fast-forward look
 * and a pause look by setting their target fade and other parameters. Stopping either look only
 * sets both target fades to zero. Update then disables both effects and clears both flags once the
 * map effect's actual fade has also reached zero.
 */
using UnityEngine;

public class CameraEffectController : MonoBehaviour
{
	public VHSPostProcessEffect mapVHSEffect;
	public VHSPostProcessEffect overlayVHSEffect;
	public bool isDoingFastForwardEffect { get; set; }
	public bool isDoingPauseEffect { get; set; }

	private void Start()
	{
		isDoingFastForwardEffect = false;
		isDoingPauseEffect = false;
	}

	private void FadeOutEffects()
	{
		mapVHSEffect.targetFade = 0f;
		overlayVHSEffect.targetFade = 0f;
	}

	public void StopFastForwardEffect()
	{
		// Fades out only while the fast-forward look is the active one, so this call does not
		// cancel a pause look started after it.
		if(isDoingFastForwardEffect && mapVHSEffect.targetFade > 0f)
		{
			FadeOutEffects();
		}
	}

	public void StartFastForwardEffect()
	{
		isDoingPauseEffect = false;
		mapVHSEffect.barAmount = 0.08f;
		overlayVHSEffect.barAmount = 0.08f;
		isDoingFastForwardEffect = true;
		mapVHSEffect.enabled = true;
		mapVHSEffect.targetFade = 0.5f;
		overlayVHSEffect.enabled = true;
		overlayVHSEffect.targetFade = 0.5f;
		mapVHSEffect.noise = 0.5f;
		mapVHSEffect.desaturateAmount = 0.2f;
		mapVHSEffect.jumpBars = true;
	}

	public void StartPauseEffect()
	{
		isDoingFastForwardEffect = false;
		isDoingPauseEffect = true;
		mapVHSEffect.barAmount = 0f;
		mapVHSEffect.enabled = true;
		mapVHSEffect.targetFade = 1f;
		// The pause look uses only the map effect, so the overlay is faded to zero.
		overlayVHSEffect.targetFade = 0f;
		mapVHSEffect.noise = 0.35f;
		mapVHSEffect.desaturateAmount = 0.4f;
		mapVHSEffect.jumpBars = false;
	}

	public void StopPauseEffect()
	{
		if(isDoingPauseEffect && mapVHSEffect.targetFade > 0f)
		{
			FadeOutEffects();
		}
	}

	private void Update()
	{
		if(mapVHSEffect.enabled && Mathf.Approximately(mapVHSEffect.targetFade, 0f) && Mathf.Approximately(mapVHSEffect.fade, 0f))
		{
			mapVHSEffect.enabled = false;
			overlayVHSEffect.enabled = false;
			isDoingFastForwardEffect = false;
			isDoingPauseEffect = false;
		}
	}
}
