using UnityEngine;
using System;

/// <summary>An example animation series:
/// <code>
/// AnimationPlayer p;
/// float animTime;
/// float accumTime = 0;
/// p.Play(clip1, Forward);
/// animTime = clip1.length * Mathf.Abs(clip1.speed);
/// if (Time.time - accumTime < animTime)
/// {
///   yield;
/// }
/// accumTime += animTime;
/// p.Play(clip2, Reverse);
/// animTime = clip2.length * Mathf.Abs(clip2.speed);
/// if (Time.time - accumTime < animTime)
/// {
///   yield;
/// }
/// </code>
/// </summary>
[RequireComponent(typeof(Animation))]
public class AnimationPlayer : MonoBehaviour
{
	/// <summary>
	/// Method declaration for playback completion callbacks
	/// </summary>
	public delegate void AnimationCompleteHandler(string clipName);

	/// <summary>
	/// Cleared before it is called, so each callback fires at most once per Play.
	/// </summary>
	private AnimationCompleteHandler AnimationCompleteDelegate;

	/// <summary>
	/// Multiplies the clip speed each frame. The sign of the result decides whether the step counts
	/// as forward or reverse.
	/// </summary>
	[HideInInspector]
	public float playbackSpeed = 1f; // speed multiplier

	/// <summary>
	/// Enable the Animation component when the playback is completed. This is useful if you want to
	/// use both AnimationPlayer and the built in Animation features. By default, this will should be off.
	/// </summary>
	[HideInInspector]
	public bool enableAnimComponentOnComplete = false;

	// animation references
	private Animation animation = null;
	/// <summary>
	/// Null until the first Play, and Update does nothing while it is null.
	/// </summary>
	private AnimationState state = null;

	/// <summary>
	/// Read by Default-direction plays and by SkipToEnd.
	/// </summary>
	AnimationDirection lastDirection = AnimationDirection.Forward;

	/// <value>
	/// Gets the last AnimationClip used for playback.
	/// </value>
	public AnimationClip Clip
	{
		get
		{
			if (state != null)
			{
				return state.clip;
			}
			else
			{
				return null;
			}
		}
	}

	/// <summary>
	/// Advances the clip time by hand while the Animation component is disabled, then samples the
	/// pose.
	/// </summary>
	void Update()
	{
		if (animation != null && state != null)
		{
			float delta = Time.deltaTime;
			// True means playback is still inside the clip. It stays false when the clip is no
			// longer playing, which also ends playback.
			bool reachedEndOfPlayback = false;

			// only update if the animation is being played
			if (animation.IsPlaying(state.name))
			{
				float prevTime = state.time;
				float diffTime = state.speed * delta * playbackSpeed;
				state.time += diffTime;

				if (diffTime < 0)
				{
					// playback in reverse
					if (state.time > 0)
					{
						reachedEndOfPlayback = true;
					}
					else
					{ // (state.time <= 0)
						// Clamped so the last sample lands exactly on the first frame.
						state.time = 0;
					}
				}
				else
				{ // forward
					if (state.time < state.length)
					{
						reachedEndOfPlayback = true;
					}
					else
					{ // (state.time >= state.length)
						// Clamped so the last sample lands exactly on the final frame.
						state.time = state.length;
					}
				}

				// update events
				UpdateEvents(prevTime);
			}

			// force update
			animation.Sample();

			// Ends at either bound or when the clip has stopped. Disabling this behaviour stops
			// further Updates.
			if (!reachedEndOfPlayback)
			{
				// animation reached its end
				enabled = false;
				if (enableAnimComponentOnComplete)
				{
					animation.enabled = true;
				}

				if (AnimationCompleteDelegate != null)
				{
					// Copied and cleared first, so a callback that calls Play again keeps its new
					// callback.
					AnimationCompleteHandler temp = AnimationCompleteDelegate;
					AnimationCompleteDelegate = null;
					temp(state.clip.name);
				}
			}
		}
	}

	// borrowed from Animation.cpp
	void UpdateEvents(float prevTime)
	{
		// Works in seconds, as evt.time does. The range is [min, max), so a step from 0.2 to 0.35
		// fires events at 0.2 and 0.3 but not 0.35, in either direction.
		float normalizedTime = state.time;
		float minTime = Mathf.Min(prevTime, normalizedTime);
		float maxTime = Mathf.Max(prevTime, normalizedTime);
		for (int i = 0; i < state.clip.events.Length; i++)
		{
			AnimationEvent evt = state.clip.events[i];
			if (evt.time >= minTime && evt.time < maxTime)
			{
				// Only one argument is passed, chosen in this order. A zero int or float counts as
				// absent, and then the no-argument SendMessage is used.
				object versionWithObject = null;
				if (evt.objectReferenceParameter != null)
				{
					versionWithObject = evt.objectReferenceParameter;
				}
				else if (!string.IsNullOrEmpty(evt.stringParameter))
				{
					versionWithObject = evt.stringParameter;
				}
				else if (evt.intParameter != 0)
				{
					versionWithObject = evt.intParameter;
				}
				else if (evt.floatParameter != 0)
				{
					versionWithObject = evt.floatParameter;
				}
                
				if (versionWithObject == null)
				{
					SendMessage(evt.functionName, evt.messageOptions);
				}
				else
				{
					SendMessage(evt.functionName, versionWithObject, evt.messageOptions);
				}
			}
		} // for (int i = 0; i < state.clip.events.Length; i++)
	}

	/// <summary>
	/// Play the specified animation clip on the default Animation with
	/// the specified playback direction.
	/// </summary>
	public void Play(AnimationDirection playDirection)
	{
		// An empty clip name plays the Animation's default clip.
		Play(string.Empty, playDirection, null);
	}

	/// <summary>
	/// Play the specified animation clip on the default Animation with
	/// Forward direction.
	/// </summary>
	public void Play(string clipName)
	{
		Play(clipName, AnimationDirection.Forward, null);
	}

	/// <summary>
	/// Play the specified animation clip on the default Animation with
	/// the specified playback direction.
	/// </summary>
	public void Play(AnimationDirection playDirection, AnimationCompleteHandler animationCompleteCallback)
	{
		Play(string.Empty, playDirection, animationCompleteCallback);
	}

	/// <summary>
	/// Play the specified animation clip on the default Animation with
	/// the specified playback direction.
	/// </summary>
	public void Play(string clipName, AnimationDirection playDirection)
	{
		Play(clipName, playDirection, null);
	}

	/// <summary>
	/// Play the specified animation clip with the playback direction on specified 
	/// Animation.
	/// </summary>
	public void Play(string clipName, AnimationDirection playDirection, AnimationCompleteHandler animationCompleteCallback)
	{
		Play(clipName, playDirection, 0.0f, animationCompleteCallback);
	}

	/// <summary>
	/// Play the specified animation clip with the playback direction on specified
	/// Animation and skip animation the specified offset from the beginning (forward)
	/// or the end (reverse). Offset value is normalized 0.0 to 1.0. If playDirection
	/// is specified Forward or Reverse, that value will always be used. 
	///
	/// If playDirection is Default, the method will guess the direction by whether the
	/// previous playback was Forward or Reverse. Normally, the SingleAnimationBehavior
	/// will handle the logic for resuming playback direction from the state so I'd
	/// recommend defaulting to Forward/Reverse when playback needs to be resumed from
	/// a known point. For example, if an animation is being rewound and paused and you
	/// want to fast-foward to the end, you'd pass in Reverse with offset 1.0 to play
	/// the end of the animation. This way you'll be sure of the playback direction and
	/// offset no matter when and how many times the animation is stopped/paused.
	/// </summary>
	public void Play(string clipName,
		AnimationDirection playDirection,
		float offset,
		AnimationCompleteHandler animationCompleteCallback)
	{
		// cache references
		if (animation == null)
		{
			animation = GetComponent<Animation>();
		}

		// Toggle alternates: after a Forward play it plays Reverse, and after Reverse it plays
		// Forward.
		if (playDirection == AnimationDirection.Toggle)
		{
			// guess playback direction if toggle is specified
			playDirection = (lastDirection == AnimationDirection.Forward) ? AnimationDirection.Reverse : AnimationDirection.Forward;
		}
		offset = Mathf.Clamp01(offset);

		// enable monobehaviour
		enabled = true;

		// disable built in animation component
		animation.enabled = false;
		// Cleared on every Play, so set it after calling Play if it is wanted.
		enableAnimComponentOnComplete = false; // in case Play was called again while still playing animation

		// if clipName is empty, play the default animation
		if (string.IsNullOrEmpty(clipName))
		{
			clipName = animation.clip.name;
		}
		animation.Play(clipName); // sets animation.clip to the named animClip
		state = animation[clipName];

		// set playback direction and seek to correct point in animation
		if (state != null)
		{
			float absSpeed = Mathf.Abs(state.speed);
			state.speed = absSpeed * (int)playDirection; // cast enum to get its int value => 1 or -1
			float length = state.length;
			// Reverse seeks only when time is 0; otherwise it resumes from the current time and
			// offset is ignored. With length 2 and offset 0.25 it starts at 1.5.
			if (playDirection == AnimationDirection.Reverse && state.time == 0)
			{
				// playing from the end which is 0 because the animation was not played
				state.time = state.length - (length * offset);
			}
			else if (playDirection == AnimationDirection.Forward)
			{
				// Forward always seeks: with length 2 and offset 0.25 it starts at 0.5.
				state.time = length * offset;
			}
		}
		lastDirection = playDirection;

		// force evaluation of animation
		animation.Sample();

		// update the play callback the caller wants
		AnimationCompleteDelegate = animationCompleteCallback;
	}

	/// <summary>
	/// Stop the player from playback.
	/// </summary>
	public void Stop()
	{
		if (animation == null)
		{
			animation = GetComponent<Animation>();
		}
		// This behaviour stays enabled, so the next Update sees the clip stopped and fires the
		// completion callback.
		animation.Stop();
	}

	/// <summary>
	/// Needs an earlier Play. It jumps to the bound for lastDirection and runs Update at once, so
	/// the completion callback fires inside this call.
	/// </summary>
	public void SkipToEnd()
	{
		if (lastDirection == AnimationDirection.Forward)
		{
			state.time = state.length;
		}
		else
		{ // (lastDirection == AnimationDirection.Reverse)
			state.time = 0;
		}
		Update();
	}
}
