using System;
using UnityEngine;

/// <summary>
/// Unity adds an Animation component to the object if one is missing, so the Animation getter
/// normally finds one.
/// </summary>
[RequireComponent (typeof(Animation))]
public class CharacterAnimation : MonoBehaviour
{
	#region Events
	/// <summary>
	/// Triggered when any animation script hits a <code>characterAnim_Footstep</code>
	/// </summary>
	public Action onFootstep;
	#endregion

	/// <summary>
	/// Every face, eye and body call below is forwarded here, so this must be assigned before any
	/// of them run.
	/// </summary>
	public CharacterAnimator charAnim;
	
	// Cached components
	private Animation animationComponent;
	/// <summary>
	/// Looked up once on first use and cached after that. A null result is not cached, so the
	/// lookup runs again on the next access.
	/// </summary>
	public Animation Animation
	{
		get
		{
			if(animationComponent == null)
			{
				animationComponent = GetComponent<Animation>();
			}
			return animationComponent;
		}
	}
	
	private AnimationPlayer playerComponent;
	/// <summary>
	/// Returns null when no AnimationPlayer is on this object, and the lookup is retried on each
	/// access until one is found.
	/// </summary>
	public AnimationPlayer Player
	{
		get
		{
			if(playerComponent == null)
			{
				playerComponent = GetComponent<AnimationPlayer>();
			}
			return playerComponent;
		}
	}
	
	#region Animation
	
	// ------ Default -------
	// Sets everything to its default position. use when there is no need to play an animation
	public void Default()
	{
		EyesDefault();
		EyebrowsDefault();
		MouthDefault();
		FacingForwards();
		// Resetting the eyes to their defaults also zeroes the blink timer. The call to
		// LookForwards then opens the eyes again.
		LookForwards();
	}
	// Does everything except the eyes
	public void DefaultExceptEyes()
	{
		EyebrowsDefault();
		MouthDefault();
		FacingForwards();
	}
	
	// ------ Expression -------
	// Makes the mouth and the eyebros change to a certain expression
	public void ExpressionChange(string expressionName)
	{
		charAnim.ChangeExpression(expressionName);
	}
	// Resets the expression to default
	public void ExpressionDefault()
	{
		// Unlike ExpressionChange, this does not go through the expression table. It resets the
		// face parts directly.
		Default();
	}
	
	// ------ Eyebrows -------
	// Makes the eyebrows change to a number
	public void EyebrowsChange(int eyebrowNumber)
	{
		charAnim.ChangeEyebrows(eyebrowNumber);
	}
	// Resets the eyebrows
	public void EyebrowsDefault()
	{
		charAnim.DefaultEyebrows();
	}
	
	// ------ Eyes -------
	// Makes the eyes change to a number
	public void EyesChange(int eyeNumber)
	{
		charAnim.ChangeEyes(eyeNumber);
	}
	// Closes the eyes
	public void EyesClosed()
	{
		charAnim.CloseEyes();
	}
	// Eyes point to respective sides of the screen
	public void EyesCrazy()
	{
		charAnim.CrazyEyed();
	}
	// Eyes point towards the center of the screen
	public void EyesCrossed()
	{
		charAnim.CrossEyed();
	}
	// Resets the eyes
	public void EyesDefault()
	{
		charAnim.DefaultEyes();
	}
	
	// ------ Body and Head -------
	// Faces the player
	public void FacingForwards()
	{
		charAnim.FacingForward();
	}
	// Faces away from the player
	public void FacingBackwards()
	{
		charAnim.FacingBackward();
	}
	// Head faces the player (but not body)
	public void HeadForwards()
	{
		charAnim.HeadForward();
	}
	// Head faces away from the player (face not visible)
	public void HeadBackwards()
	{
		charAnim.HeadBackward();
	}
	// Pupils placed in the center of the eye
	public void LookForwards()
	{
		charAnim.LookForwards();
	}
	// Pupils placed at the edges of the eye
	public void LookBackwards()
	{
		charAnim.LookBackwards();
	}
	// Pupils point to where the player is
	public void LookAtPlayer()
	{
		charAnim.LookAtPlayer();
	}
	// Pupils point to the center of the screen, but up
	public void LookForwardsUp()
	{
		charAnim.LookForwardsUp();
	}
	// Pupils point to the center of the screen, but down
	public void LookForwardsDown()
	{
		charAnim.LookForwardsDown();
	}
	// Pupils point to the center of the screen, but straight down
	public void LookStraightDown()
	{
		charAnim.LookStraightDown();
	}
	// Pupils point to the center of the screen, but straight up
	public void LookStraightUp()
	{
		charAnim.LookStraightUp();
	}
	// Pupils point to the sides of the screen, but up
	public void LookBackwardsUp()
	{
		charAnim.LookBackwardsUp();
	}
	// Pupils point to the sides of the screen, but down
	public void LookBackwardsDown()
	{
		charAnim.LookBackwardsDown();
	}
	
	// ------ Mouth -------
	// Makes the mouth change to a number
	public void MouthChange(int mouthNumber) 
	{
		charAnim.ChangeMouth(mouthNumber);
	}
	// Resets the mouth
	public void MouthDefault()
	{
		charAnim.DefaultMouth();
	}
	#endregion
	
	#region AnimationEvents
	/// <summary>
	/// Called by name from animation events. The name must match the event function string in the
	/// clips.
	/// </summary>
	public void Footstep()
	{
		// Nothing happens when no listener is attached.
		if(onFootstep != null)
		{
			onFootstep();
		}
	}
	#endregion
	
	public void AddAnimations(AnimationClip[] animClips)
	{ 
		Animation anim = Animation;
		
		for(int i = 0; i < animClips.Length; i++)
		{
			// Each clip is registered under its own asset name, so a clip with a duplicate name
			// replaces the earlier entry.
			anim.AddClip(animClips[i], animClips[i].name);
		}
	}
}
