/*
 * Finds a character's visuals, animator and child animation components the first time any of its
 * four properties is read. It then turns animation on, loads the assigned animation list and, if a
 * CharacterFootsteps exists anywhere in the scene, routes footstep events to it.
 */
using UnityEngine;

public class ConversationCharacter : MonoBehaviour
{
		public string nameIdentifier = "client";
		public AnimationCollection animationCollection;
		public bool isForegroundCharacter = true;
		private bool initialised;
		
		public Character Character
		{
			get
			{
				if (!initialised) Init();
				return characterVisuals.character;
			}
		}
		
		public CharacterVisuals Visuals
		{
			get 
			{
				if (!initialised) Init();
				return characterVisuals;
			}
		}
		
		public CharacterAnimator Animator
		{
			 get
			 {
				if (!initialised) Init();
				return characterAnimator;
			 }
		}
		
		public CharacterAnimation Anim
		{
			 get
			 {
				if (!initialised) Init();
				return characterAnimation;
			 }
		}
		
		private CharacterVisuals characterVisuals;
		private CharacterAnimator characterAnimator;
		private CharacterAnimation characterAnimation;
		
		
		void Init()
		{
				characterVisuals = GetComponent<CharacterVisuals>();
				characterAnimator = GetComponent<CharacterAnimator>();
				characterAnimation = GetComponentInChildren<CharacterAnimation>();
				
				characterAnimator.SetAnimate(true);	
				// animationCollection must be assigned in the inspector, since Init reads its list
				// with no null check.
				characterAnimation.AddAnimations(animationCollection.animationList);
				
				// add animations and footstep callback to animation tool
		
				CharacterFootsteps footSteps = FindObjectOfType<CharacterFootsteps>();
				if(footSteps != null)
				{
						characterAnimation.onFootstep = footSteps.OnFootstep;
				}
				
				// The flag is set only after every step succeeds, so an exception above leaves it
				// false and the next property read runs Init again.
				initialised = true;
		}
}
