using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

/// <summary>
/// Tracks three layered states: inPlay gates every other setter, isEnabled chooses the collider
/// behaviour, and isHit chooses lit versus unlit visuals.
/// </summary>
public class PinballTarget : MonoBehaviour
{
	public bool isHit = false;
	public bool isEnabled = true;
	public bool inPlay = true;
	public PhysicsMaterial2D enabledMaterial;
	public PhysicsMaterial2D disabledMaterial;

	[NonSerialized]
	public Collider2D collider;

	public GameObject enabledObject;
	public GameObject heart;
	public GameObject disabledObject;
	public GameObject inPlayObject;
	public GameObject outOfPlayObject;
	public GameObject litObject;
	public GameObject unlitObject;

	public Image[] arrowImageArray;
	public Color arrowOffColor;

	public float arrowSequenceSpeed = 2.0f;
	public float onTime = 1.0f;
	public float offTime = 0.5f;

	private Coroutine flashRoutine;
	private Coroutine pulseRoutine;
	public float flashDelay = 0.0f;

	private bool playArrowSequence = false;
	private bool pulsingHeart = false;

	public bool UsingArrowLights
	{
		get
		{
			return arrowImageArray != null && arrowImageArray.Length > 0;
		}
	}

	#region Unity Functions

	/// <summary>
	/// Runs before enabled is cleared, so with arrow lights the not-hit call switches Update on and
	/// this line switches it straight back off.
	/// </summary>
	void Awake()
	{
		SetTargetHit(false);
		enabled = false;		// The update function will not run until we need it.
	}
	#endregion

	// ****** For Games Only *******
	public void SetTargetInPlay(bool inPlay)
	{
		if(flashRoutine != null) 
		{
			StopCoroutine(flashRoutine);
		}

		this.inPlay = inPlay;
		SceneToolbox.SetActive(litObject, inPlay);
		SceneToolbox.SetActive(unlitObject, inPlay);
		SceneToolbox.SetActive(enabledObject, inPlay);
		SceneToolbox.SetActive(disabledObject, inPlay);
		SceneToolbox.SetActive(inPlayObject, inPlay);
		SceneToolbox.SetActive(outOfPlayObject, !inPlay);

		// If in play, hit only the state of the pit
		// If out of play, hit the state of the cover.
		isHit = !inPlay;
	}

	public void SetTargetEnabled(bool enabled)
	{
		// Out-of-play targets ignore enable changes until they are put back in play.
		if(inPlay == false)
		{
			return;
		}

		isEnabled = enabled;
		SceneToolbox.SetActive(enabledObject, enabled);
		SceneToolbox.SetActive(disabledObject, !enabled);

		// Trigger colliders are switched off entirely when disabled; solid colliders stay active
		// and only swap physics material so the ball still bounces.
		if (collider.isTrigger)
        {
            collider.enabled = enabled;
        }
		else
		if(enabled == true)
		{
			collider.sharedMaterial = enabledMaterial;
		}
		else
		{
			collider.sharedMaterial = disabledMaterial;
		}

		if(flashRoutine != null) 
		{
			StopCoroutine(flashRoutine);
		}
		// A disabled target is forced to the unhit, unlit look; re-enabling resets it through
		// SetTargetHit.
		if(enabled == false)
		{
			isHit = false;
			SceneToolbox.SetActive(litObject, false);
			SceneToolbox.SetActive(unlitObject, true);
		}
		else
		{
			SetTargetHit(false);
		}
	}

	public void PulseHeart()
	{
		// The flag is never cleared, so the heart loop starts at most once per component.
		if(pulsingHeart == false)
		{
			StartCoroutine(PulseHeartbeat());
		}
	}

	public IEnumerator PulseHeartbeat()
	{
		pulsingHeart = true;

		LTDescr moveTween = LeanTween.scale(heart, new Vector3(1.2f,1.2f,1.2f), 0.4f);
		yield return new WaitForSeconds(moveTween.time);
		heart.transform.localScale = new Vector3(1.25f, 1.25f, 1.25f);
		yield return new WaitForSeconds(0.1f);
		heart.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
		yield return new WaitForSeconds(0.1f);
		heart.transform.localScale = new Vector3(1.25f, 1.25f, 1.25f);
		yield return new WaitForSeconds(0.1f);
		heart.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
		yield return new WaitForSeconds(0.1f);
		StartCoroutine(ScaledownHeartbeat());
	}

	public IEnumerator ScaledownHeartbeat()
	{
		LTDescr moveTween = LeanTween.scale(heart, new Vector3(0.85f,0.85f,0.85f), 0.4f);
		yield return new WaitForSeconds(moveTween.time);
		// The loop continues only while in play; leaving play ends it after the current shrink.
		if(inPlay == true)
		{
			StartCoroutine(PulseHeartbeat());
		}
	}

	public void SetTargetHit(bool hit)
	{
		// Hit changes are ignored out of play, which keeps isHit true as set by SetTargetInPlay.
		if(inPlay == false)
		{
			return;
		}

		isHit = hit;

		if(flashRoutine != null) 
		{
			StopCoroutine(flashRoutine);
		}

		if(isHit == false)
		{
			// Switch to non hit target.
			if(!UsingArrowLights)
			{
				SceneToolbox.SetActive(litObject, false);
				SceneToolbox.SetActive(unlitObject, true);
			}
			else
			{
				this.enabled = true;		// We are enabling the Update function, which will run the arrow light sequence.
				playArrowSequence = true;	// This allows the arrow logic to be halted when the target is hit.
				SceneToolbox.SetActive(litObject, false);
				SceneToolbox.SetActive(unlitObject, true);
			}
		}
		else
		{
			// Switch to hit target.
			if(UsingArrowLights)
			{
				this.enabled = false; 		// Disable the Update function
				playArrowSequence = false;	// We need to stop the playing of the arrow animation sequence.
				for(int i = 0; i < arrowImageArray.Length; i++)
				{
					arrowImageArray[i].color = Color.white;	// Make sure the arrows all stop looking off.
				}
			}

			SceneToolbox.SetActive(litObject, true);
			SceneToolbox.SetActive(unlitObject, false);
		}
	}

	public void PlayIdleLightAnimation(float delay, float onDuration, float offDuration)
	{
		if(flashRoutine != null) 
		{
			StopCoroutine(flashRoutine);
		}
		// Update's chase sequence is halted so it cannot overwrite the colours this coroutine
		// sets.
		this.enabled = false;
		playArrowSequence = false;
		// Only targets with arrow images get an idle animation; others just lose the chase.
		if(UsingArrowLights)
		{
			flashRoutine = StartCoroutine(PlayIdleLightAnimationCoroutine(delay, onDuration, offDuration));
		}
	}

	// Just for non arrows...
	IEnumerator Flash() 
	{
		// Make sure we start at the off state to give the flash effect extra impact in the transition to the flash loop.
		SceneToolbox.SetActive(litObject, false);
		SceneToolbox.SetActive(unlitObject, true);

		yield return new WaitForSeconds(flashDelay);

		while(true)
		{
			SceneToolbox.SetActive(litObject, true);
			SceneToolbox.SetActive(unlitObject, false);
			yield return new WaitForSeconds(onTime);
			SceneToolbox.SetActive(litObject, false);
			SceneToolbox.SetActive(unlitObject, true);
			yield return new WaitForSeconds(offTime);
		}
	}

	void Update()
	{
		if(playArrowSequence == true && UsingArrowLights)
		{
			// Modulo Length + 1 adds one step where no arrow is lit; e.g. with 3 arrows at speed
			// 2, index cycles 0,1,2,3 every 2 seconds, and 3 leaves all arrows off.
			int index = (int)(Time.time * arrowSequenceSpeed) % (arrowImageArray.Length + 1);
			for(int i = 0; i < arrowImageArray.Length; i++)
			{
				if(i != index)
				{
					arrowImageArray[i].color = arrowOffColor;
				}
				else
				{
					arrowImageArray[i].color = Color.white;
				}
			}
		}
		else
		{
			// Clearing the flag when arrows are missing stops the chase from resuming
			// unexpectedly.
			playArrowSequence = false;
		}
	}

	// ** Only for Arrows ** //
	IEnumerator PlayIdleLightAnimationCoroutine(float delay, float onDuration, float offDuration)
	{
		// Make sure we start at the off state to give the flash effect extra impact in the transition to the flash loop.
		for(int i = 0; i < arrowImageArray.Length; i++)
		{
			arrowImageArray[i].color = arrowOffColor;
		}

		while(true)
		{
			// Initial Delay
			yield return new WaitForSeconds(delay);
			// Switch On
			for(int i = 0; i < arrowImageArray.Length; i++)
			{
				arrowImageArray[i].color = Color.white;
			}
			// Duration
			yield return new WaitForSeconds(onDuration);
			// Switch Off
			for(int i = 0; i < arrowImageArray.Length; i++)
			{
				arrowImageArray[i].color = arrowOffColor;
			}
			// Duration
			yield return new WaitForSeconds(offDuration);
		}
	}
		
}
