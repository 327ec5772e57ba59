/*
 * Holds one character's scoring effects and mood bar, and slides the bar in or out. It does this
 * by playing a named animation forwards or in reverse on the AnimationPlayer found above the bar
 * in the hierarchy. An on-screen flag makes a repeated request in the same direction skip the
 * animation and just invoke the callback.
 */
using UnityEngine;

[System.Serializable]
public class SceneCharacterLoveScoreItems 
{
		public string identifier = null;
		
		public PositiveScoringEffects positiveEffects = null;		
		public NegativeScoringEffects negativeEffects = null;
			
		public UIMoodRelationshipBar loveMeter = null;
		public string loveMeterAnimationSlideInName = "clientMoodBarSlideIn";
		
		private AnimationPlayer loveMeterAnimation;
		
		bool loveMeterOnscreen = false;
		
		public AnimationPlayer LoveMeterAnimation
		{
			get
			{
				// The player is looked up once and cached, and loveMeter must be assigned before
				// the first access.
				if(loveMeterAnimation == null)
				{
					loveMeterAnimation = loveMeter.GetComponentInParent<AnimationPlayer>();
				}
				
				return loveMeterAnimation;
			}
		}

		public void AnimateLoveMeterSlideInOut(bool slideIn, bool skipToEnd = false, AnimationPlayer.AnimationCompleteHandler animationCompleteCallback = null)
		{
				// activate love meter
				SceneToolbox.SetActive(loveMeter.gameObject, true);

				// skipToEnd forces the animation to play even when the bar is already in the
				// requested state, then jumps it to its end below.
				if(slideIn != loveMeterOnscreen || skipToEnd == true)
				{
					AnimationDirection animDirection = AnimationDirection.Forward;

					if(slideIn == false)
					{
						animDirection = AnimationDirection.Reverse;
					}
					
					LoveMeterAnimation.Play(loveMeterAnimationSlideInName, animDirection, animationCompleteCallback);

					loveMeterOnscreen = slideIn;
				}
				else
				{
					// just do callback as no animation happening
					if(animationCompleteCallback != null)
					{
						animationCompleteCallback(loveMeterAnimationSlideInName);
					}
				}
				
				if(skipToEnd == true)
				{
						LoveMeterAnimation.SkipToEnd();
				}
		}
}
