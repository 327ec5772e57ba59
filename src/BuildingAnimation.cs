/*
 * Gives an object's animation a random base speed from speedRange, and optionally a random start
 * point, when it is enabled. Each frame after that, the speed is scaled by the simulation's
 * normalized game speed, or set to zero while the game is paused. It drives the first of these it
 * finds: an Animator, an AnimationPlayer, or the default clip of a legacy Animation.
 */
using UnityEngine;

public class BuildingAnimation : MonoBehaviour
{
    private Animation anim;
    public bool randomOffset = false;

	public Vector2 speedRange = new Vector2(1f,1f);

	float animSpeed = 1f;

	GameSimulationController controller;

	AnimationState state;

	Animator animator;

	AnimationPlayer animPlayer;

    /// <summary>
    /// Components are looked up once and cached. The rolled speed is kept in animSpeed so that
    /// Update can multiply from it without compounding: a base of 1.2 at a game rate of 2 gives
    /// 2.4.
    /// </summary>
    public void OnEnable()
    {
		if(animator == null)
		{
			animator = GetComponent<Animator>();
		}
		if (anim == null)
		{
			anim = GetComponent<Animation>();
		}

		if(animPlayer == null)
		{
			animPlayer = GetComponent<AnimationPlayer>();
		}

		if(animator != null)
		{
			if(randomOffset)
			{
				animator.playbackTime = Random.value;
			}
			animator.speed = Random.Range(speedRange.x, speedRange.y);
			animSpeed = animator.speed;
		}
		else if(animPlayer != null)
		{
			animPlayer.playbackSpeed = Random.Range(speedRange.x, speedRange.y);
			animSpeed = animPlayer.playbackSpeed;
		}
		else if(anim != null)
		{
			state = anim[anim.clip.name];
			if (randomOffset)
			{
				state.normalizedTime = Random.value;
			}
			state.speed = Random.Range(speedRange.x, speedRange.y);
			animSpeed = state.speed;
		}
    }

	void Update()
	{
		// The controller is looked up every frame until one is found, so it is picked up as soon
		// as Top.Instance and its scene root are available.
		if(controller == null && Top.Instance != null)
		{
			KittyvilleSceneRoot sceneRoot = Top.Instance.sceneRoot as KittyvilleSceneRoot;
			if(sceneRoot != null)
			{
				controller = sceneRoot.gameSimulationController;
			}
		}

		if(controller != null)
		{
			float currentRate = controller.currentNormalizedGameSpeed;
			if (controller.IsPaused)
			{
				currentRate = 0;
			}
			if(animator != null)
			{
				animator.speed = animSpeed * currentRate;
			}
			else if(animPlayer != null)
			{
				animPlayer.playbackSpeed = animSpeed * currentRate;
			}
			else
			{
				// Falls through to the legacy Animation clip state captured in OnEnable.
				state.speed = animSpeed * currentRate;
			}
		}
	}

}
