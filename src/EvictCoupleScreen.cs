/*
 * Shows the eviction prompt for a couple and plays it out. Populate fills in both characters, the
 * text and the reputation penalty, then ShowAnimationCoroutine reveals the hearts, characters,
 * lightning and info panels in turn. EvictButtonClicked tries to spend evictCost. On success it
 * snapshots the player's reputation, removes the couple, applies the penalty and runs
 * EvictAnimationCoroutine, which walks the pair out, runs AnimateNameBadgeCoroutine and returns to
 * town. Cancel returns to town with no purchase. The previousReputation fields carry the
 * pre-penalty state from the click handler to the badge animation.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using DarkTonic.MasterAudio;

public class EvictCoupleScreen : KittyvilleScreenBase
{
	public TextMeshProUGUI headerText;
	public TextMeshProUGUI informationText;
	public TextMeshProUGUI reputationPenaltyText;
	public TextMeshProUGUI kickCostText;
	public RectTransform informationParentRT;
	public RectTransform reputationParentRT;
	public RectTransform buttonsParentRT;
	public CharacterVisuals clientVisuals;
	public CharacterVisuals partnerVisuals;
	public AnimationCollection characterAnimationCollection;
	public NameBadgeAnimation nameBadgeAnimation;
	public CanvasGroup reputationCanvasGroup;
	public TextMeshProUGUI reputationChangeText;
	public UIResultsText resultsText;
	public Vector3 resultsTextPosition;
	public SpriteRenderer backgroundFillSR;
	public SpriteRenderer heartLeftSR;
	public SpriteRenderer heartRightSR;
	public SpriteRenderer lightningBoltSR;
	public Color backgroundBadColor;
	public Color heartBadColor;
	
	CharacterCouple couple;
	
	/// <summary>
	/// Fallback used only when SetReputationPenalty finds no spreadsheet row; the field is not
	/// reset between Populate calls, so a missing row keeps whatever value was set last.
	/// </summary>
	int reputationPenalty = -20;
	uint evictCost = 50;
	/// <summary>
	/// Color.clear marks "not cached yet", so the inspector colours are copied only on the first
	/// Populate, before any red tween has changed the sprites.
	/// </summary>
	Color backgroundCachedColor = Color.clear;
	Color heartCachedColor = Color.clear;
	
	/// <summary>
	/// Snapshot taken before the penalty is applied, so the badge can count from the old total to
	/// the new one and detect a level drop.
	/// </summary>
	int previousReputationTotal;
	int previousReputationLevel;

	public void Populate(CharacterCouple couple)
	{
		// Hides the badge, reputation group and results text, which a previous eviction may have
		// left active.
		SceneToolbox.SetActive(gameObject, true);
		SceneToolbox.SetActive(nameBadgeAnimation.gameObject, false);
		SceneToolbox.SetActive(reputationCanvasGroup.gameObject, false);
		SceneToolbox.SetActive(resultsText.gameObject, false);

		this.couple = couple;
		
		//Visuals
		this.clientVisuals.character = couple.character1;
		this.clientVisuals.GenerateCharacter();
		this.partnerVisuals.character = couple.character2;
		this.partnerVisuals.GenerateCharacter();
		
		CharacterAnimation clientCharacterAnim = clientVisuals.GetComponentInChildren<CharacterAnimation>();
		clientCharacterAnim.AddAnimations(characterAnimationCollection.animationList);
		CharacterAnimation partnerCharacterAnim = partnerVisuals.GetComponentInChildren<CharacterAnimation>();
		partnerCharacterAnim.AddAnimations(characterAnimationCollection.animationList);
		
		//Populate Data
		SetReputationPenalty();
		informationText.text = GameText.Hardcoded(string.Format("{0} and {1} will break-up and leave {2}!", couple.character1.firstName, couple.character2.firstName, GameWorld.GameState.townName));
		reputationPenaltyText.text = reputationPenalty.ToString();
		kickCostText.text = evictCost.ToString();
		
		//Hearts
		if(backgroundCachedColor == Color.clear)//Just once
		{
			backgroundCachedColor = this.backgroundFillSR.color;
			heartCachedColor = this.heartLeftSR.color;
		}
		
		//Animate
		StartCoroutine(ShowAnimationCoroutine());
	}

	public void EvictButtonClicked()
	{
		//Make Purchase
		bool purchased = Top.Instance.TryToMakePurchase(evictCost);
		// When the purchase fails, nothing changes and the screen stays open with its buttons
		// visible.
		if(purchased)
		{
			nameBadgeAnimation.nameBadge.Populate(GameWorld.GameState.player);
			// Order matters: the total and level are read before RemoveBreakUpCoupleFromTown and
			// UpdateReputation change the player's state.
			previousReputationTotal = GameWorld.GameState.player.reputationTotal;
			previousReputationLevel = GameWorld.GameState.player.GetReputationLevelFromTotal(previousReputationTotal);
			
			GameWorld.GameState.RemoveBreakUpCoupleFromTown(couple, true);
			GameWorld.GameState.player.UpdateReputation(reputationPenalty);
			
			StartCoroutine(EvictAnimationCoroutine());
		}
	}

	public void CancelButtonClicked()
	{
		Hide();
		SceneRoot.Flow(KittyvilleSceneFlow.Kittyville);
	}

	IEnumerator ShowAnimationCoroutine()
	{
		//Start with everything being hidden
		SceneToolbox.SetActive(heartLeftSR.gameObject, false);
		SceneToolbox.SetActive(heartRightSR.gameObject, false);
		SceneToolbox.SetActive(lightningBoltSR.gameObject, false);
		SceneToolbox.SetActive(informationParentRT.gameObject, false);
		SceneToolbox.SetActive(reputationParentRT.gameObject, false);
		SceneToolbox.SetActive(buttonsParentRT.gameObject, false);
		SceneToolbox.SetActive(headerText.gameObject, false);
		SceneToolbox.SetActive(clientVisuals.gameObject, false);
		SceneToolbox.SetActive(partnerVisuals.gameObject, false);
		
		// Keeps the cached RGB but starts fully transparent, then fades to alpha 1 over 0.2s.
		backgroundFillSR.color = ToolBox.ColorAlpha(backgroundCachedColor, 0f);

		//Background fill
		LTDescr backgroundAlphaTween = LeanTween.alpha(backgroundFillSR.gameObject, 1f, 0.2f);
		yield return new WaitForSeconds(backgroundAlphaTween.time);
		
		//Hearts
		SceneToolbox.SetActive(heartLeftSR.gameObject, true);
		SceneToolbox.SetActive(heartRightSR.gameObject, true);
		heartLeftSR.color = heartCachedColor;
		heartRightSR.color = heartCachedColor;
		
		//Animate
		Vector3 leftPos = heartLeftSR.transform.position;
		Vector3 rightPos = heartRightSR.transform.position;
		heartLeftSR.transform.localPosition -= new Vector3(8f, 0f, 0f);
		heartRightSR.transform.localPosition += new Vector3(8f, 0f, 0f);
		LTDescr heartMoveTween = LeanTween.move(heartLeftSR.gameObject, leftPos, 0.35f);
		heartMoveTween.setEaseInCubic();
		heartMoveTween = LeanTween.move(heartRightSR.gameObject, rightPos, 0.35f);
		heartMoveTween.setEaseInCubic();
		
		//Sound
		MasterAudio.PlaySoundAndForget("evict_heart_appear");
		yield return new WaitForSeconds(heartMoveTween.time);
		MasterAudio.PlaySoundAndForget("evict_heart_appear_end");
		
		//Visuals walk in
		SceneToolbox.SetActive(clientVisuals.gameObject, true);
		SceneToolbox.SetActive(partnerVisuals.gameObject, true);
		
		//After walk-in, but before idle, animating:
		bool walkingIn = true;
		AnimationPlayer clientAnimationPlayer = clientVisuals.GetComponentInChildren<AnimationPlayer>();
		AnimationPlayer partnerAnimationPlayer = partnerVisuals.GetComponentInChildren<AnimationPlayer>();
		
		clientAnimationPlayer.Play("characterAnim_enter_location_worried_front", AnimationDirection.Forward, delegate(string animName)
		{
			walkingIn = false;
		});
		partnerAnimationPlayer.Play("characterAnim_enter_location_worried_front", AnimationDirection.Forward);
		
		while(walkingIn)
		{
			yield return new WaitForSeconds(0.2f);
		}

		//Sad idle
		CharacterAnimation clientAnimation = clientVisuals.GetComponentInChildren<CharacterAnimation>();
		clientAnimation.Animation.enabled = true;//Prevent random stuff
		CharacterAnimation partnerAnimation = partnerVisuals.GetComponentInChildren<CharacterAnimation>();
		partnerAnimation.Animation.enabled = true;//Prevent random stuff
		
		CharacterAnimator clientAnimator = clientVisuals.GetComponent<CharacterAnimator>();
		clientAnimator.SetAnimate(true);
		clientAnimator.varyIdleAnimation = false;
		clientAnimator.ChangeExpression("sad player");
		
		CharacterAnimator partnerAnimator = partnerVisuals.GetComponent<CharacterAnimator>();
		partnerAnimator.SetAnimate(true);
		partnerAnimator.varyIdleAnimation = false;
		partnerAnimator.ChangeExpression("sad player");
		
		//Lightning
		SceneToolbox.SetActive(lightningBoltSR.gameObject, true);
		lightningBoltSR.color = ToolBox.ColorAlpha(lightningBoltSR.color, 1f);
		
		//Animate
		Vector3 lightningPos = lightningBoltSR.transform.parent.position;
		lightningBoltSR.transform.parent.position += new Vector3(0f, 8f, 0f);
		LTDescr lightningMoveTween = LeanTween.move(lightningBoltSR.transform.parent.gameObject, lightningPos, 0.35f);
		lightningMoveTween.setEaseInCubic();
		
		yield return new WaitForSeconds(lightningMoveTween.time);
		
		//Hearts break, flicker red
		MasterAudio.PlaySoundAndForget("evict_heart_break");
		// These colour tweens are not awaited; the info panels start popping in while the colours
		// turn red.
		LeanTween.color(backgroundFillSR.gameObject, backgroundBadColor, 0.5f);
		LeanTween.color(heartLeftSR.gameObject, heartBadColor, 0.5f);
		LeanTween.color(heartRightSR.gameObject, heartBadColor, 0.5f);
		
		//Info views
		yield return StartCoroutine(AnimateUIItemCoroutine(headerText.gameObject, 0.3f, 0.15f));
		yield return StartCoroutine(AnimateUIItemCoroutine(informationParentRT.gameObject, 0.3f, 0.15f));
		yield return StartCoroutine(AnimateUIItemCoroutine(reputationParentRT.gameObject, 0.3f, 0.15f));
		yield return new WaitForSeconds(0.25f);//Give the player some time to read it all
		yield return StartCoroutine(AnimateUIItemCoroutine(buttonsParentRT.gameObject, 0.3f, 0.15f));
	}
	
	/// <summary>
	/// Pops an object from zero scale to one with an ease-out-back overshoot, plays a sound, and
	/// waits for the tween plus the extra delay.
	/// </summary>
	IEnumerator AnimateUIItemCoroutine(GameObject go, float tweenDuration, float delay)
	{
		SceneToolbox.SetActive(go, true);
		
		//Animate
		go.transform.localScale = SceneToolbox.UIVec3Zero();
		LTDescr scaleTween = LeanTween.scale(go, Vector3.one, tweenDuration);
		scaleTween.setEaseOutBack();
		
		//Sound
		MasterAudio.PlaySoundAndForget("rewards_reward_bulge");
		
		yield return new WaitForSeconds(scaleTween.time + delay);
	}
	
	IEnumerator EvictAnimationCoroutine()
	{
		//Hide views
		SceneToolbox.SetActive(informationParentRT.gameObject, false);
		SceneToolbox.SetActive(reputationParentRT.gameObject, false);
		SceneToolbox.SetActive(buttonsParentRT.gameObject, false);
		SceneToolbox.SetActive(headerText.gameObject, false);
		
		//Visuals walk out
		bool walkingOut = true;
		AnimationPlayer clientAnimationPlayer = clientVisuals.GetComponentInChildren<AnimationPlayer>();
		AnimationPlayer partnerAnimationPlayer = partnerVisuals.GetComponentInChildren<AnimationPlayer>();
		
		clientAnimationPlayer.Play("characterAnim_exit_location_sad_front", AnimationDirection.Forward, delegate(string animName)
		{
			walkingOut = false;
		});
		partnerAnimationPlayer.Play("characterAnim_exit_location_sad_front", AnimationDirection.Forward);
		
		while(walkingOut)
		{
			yield return new WaitForSeconds(0.2f);
		}
		
		//Name badge + reputation
		yield return StartCoroutine(AnimateNameBadgeCoroutine());
		
		//Make sure the player sees the new rep
		yield return new WaitForSeconds(0.5f);
		
		//Scene exit
		LeanTween.alpha(heartLeftSR.gameObject, 0f, 0.25f);
		LeanTween.alpha(heartRightSR.gameObject, 0f, 0.25f);
		LeanTween.alpha(lightningBoltSR.gameObject, 0f, 0.25f);
		
		Vector3 leftPos = heartLeftSR.transform.position;
		Vector3 rightPos = heartRightSR.transform.position;
		LeanTween.move(heartLeftSR.gameObject, leftPos - new Vector3(8f, 0f, 0f), 0.25f);
		LeanTween.move(heartRightSR.gameObject, rightPos + new Vector3(8f, 0f, 0f), 0.25f);
		
		yield return new WaitForSeconds(0.45f);
		
		//Undo pos changes
		heartLeftSR.transform.position = leftPos;
		heartRightSR.transform.position = rightPos;
		
		//Fade out background
		LeanTween.alpha(backgroundFillSR.gameObject, 0f, 0.25f);
		yield return new WaitForSeconds(0.25f);
		
		//Go back to town
		SceneRoot.Flow(KittyvilleSceneFlow.Kittyville);
	}
	
	IEnumerator AnimateNameBadgeCoroutine()
	{
		// Shows the same penalty value that UpdateReputation applied.
		reputationChangeText.text = reputationPenalty.ToString();
		
		SceneToolbox.SetActive(nameBadgeAnimation.gameObject, true);
		nameBadgeAnimation.UpdateAlpha(1f);
		
		//Animate
		Vector3 endPosition = nameBadgeAnimation.transform.position;
		// The badge starts 500 local units lower and rises with overshoot over 1s, followed by a
		// 0.2s pause.
		nameBadgeAnimation.transform.localPosition -= new Vector3(0f, 500f, 0f);
		LTDescr nameBadgeMoveTween = LeanTween.move(nameBadgeAnimation.gameObject, endPosition, 1f);
		nameBadgeMoveTween.setEaseOutBack();
		
		//Sound
		MasterAudio.PlaySoundAndForget("frontend_hud_appear");
		yield return new WaitForSeconds(nameBadgeMoveTween.time + 0.2f);
		
		//Start rep animation
		SceneToolbox.SetActive(reputationCanvasGroup.gameObject, true);
		SceneToolbox.SetActive(reputationChangeText.transform.parent.gameObject, true);
		
		LTDescr fadeInTween = TweenHelper.TweenAlpha(reputationCanvasGroup, 0f, 1f, 0.25f);
		yield return new WaitForSeconds(fadeInTween.time);
		
		//Small pause
		yield return new WaitForSeconds(1f);
		
		//Update rep visuals
		LTDescr bounceTween = LeanTween.scale(reputationChangeText.transform.parent.gameObject, new Vector3(1.2f, 1.2f, 1f), 0.25f);
		bounceTween.setLoopPingPong();
		bounceTween.setRepeat(2);
		
		//Sound
		MasterAudio.PlaySoundAndForget("rewards_reward_appear");
		yield return new WaitForSeconds(bounceTween.time * 2 + 0.1f);
		
		//Move text towards heart
		LTDescr moveRepTween = LeanTween.move(reputationChangeText.transform.parent.gameObject, nameBadgeAnimation.nameBadge.repArrowPivotRT.position, 0.5f);
		moveRepTween.setEaseInCubic();
		yield return new WaitForSeconds(moveRepTween.time);
		
		// After flying to the rep arrow, the text is hidden and returned to moveRepTween.from, so
		// the next eviction starts it from its original spot.
		SceneToolbox.SetActive(reputationChangeText.transform.parent.gameObject, false);
		reputationChangeText.transform.parent.position = moveRepTween.from;
		TweenHelper.TweenAlpha(reputationCanvasGroup, 1f, 0f, 0.2f);
		
		//Animate results text
		MasterAudio.PlaySoundAndForget("events_result_negative_01");
		SceneToolbox.SetActive(resultsText.gameObject, true);
		resultsText.Play(GameText.Hardcoded("Reputation Down!"), 1f, resultsTextPosition, 50f, UIResultsText.TextColor.Red);
		
		//Animate name badge
		bool reputationUpdated = false;
		// The callback ends the wait below. The down sound plays only when the level reported by
		// the badge is below the snapshot level.
		nameBadgeAnimation.ReputationFinishedDelegate = delegate(int level)
		{
			reputationUpdated = true;
			
			if(level < previousReputationLevel)
			{
				MasterAudio.PlaySoundAndForget("rewards_reputation_down");
			}
		};
		// Animates from the pre-penalty snapshot to the current total, which already includes the
		// penalty.
		nameBadgeAnimation.AnimateReputation(previousReputationTotal, GameWorld.GameState.player.reputationTotal);
		
		while(!reputationUpdated)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		yield return new WaitForSeconds(2.5f);//Give the player time to read the new rep
		// Only 0.25s of the 0.5s fade is awaited here; the caller's following 0.5s wait covers the
		// rest.
		nameBadgeAnimation.TweenAlpha(1f, 0f, 0.5f);
		yield return new WaitForSeconds(0.25f);
	}

	void SetReputationPenalty()
	{
		// Reads the "#rewardBreakUp" row, whose columns start at index 6 for success level 1
		// (level 2 is column 7). The two values are halved and summed; for example, 10 and 15 give
		// 5 + 7.5 = 12.5, which Mathf.Round turns into 12 (halves round to even). Cells are parsed
		// with int.Parse, so non-integer text throws.
		SpreadsheetTable callTable = SpreadsheetDatabase.Instance.GetTable("weekly_rewards");
		SpreadsheetTableRow row = callTable.GetRowByKey("#rewardBreakUp");
		if(row != null)
		{
			float client1Success = int.Parse(row.GetValueFromColumnIndex(6 + (couple.character1.Occupation.successLevel - 1)));
			float client2Success = int.Parse(row.GetValueFromColumnIndex(6 + (couple.character2.Occupation.successLevel - 1)));
			int reputationPenalty = (int)Mathf.Round(client1Success / 2 + client2Success / 2);
			this.reputationPenalty = reputationPenalty;
		}
	}
}
