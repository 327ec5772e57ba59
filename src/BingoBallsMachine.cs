/*
 * Runs a tumbler minigame in which topic eggs are spawned into a spinning drum, pulled one at a
 * time down a slide into three chute slots and up to three reserve spots, and one chute egg is
 * then tapped to choose a topic that is reported through onTopicChosen. Populate resets the round
 * and spawns the eggs. StartButtonPressed spins the drum and later sets isSucking, after which
 * Update keeps launching SuckInEggSequence while FixedUpdate steers the egg it is moving. Eggs
 * move between loveEggs, selectedLoveEggs and reserveLoveEggs as they travel. Trigger callbacks
 * from the eggs change their parents, constraints and collisions along the way.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using Random = UnityEngine.Random;

public class BingoBallsMachine : MonoBehaviour 
{
	/// <summary>
	/// Invoked with the chosen egg's topic after its break-open finishes; may be left null.
	/// </summary>
	public System.Action<string> onTopicChosen;

	public GameObject loveEggsParent;
	public GameObject selectedLoveEggsParent;
	public BingoBallsBasket basket;
	public Collider2D[] slideColliders;
	public Collider2D[] eggBlockingColliders;
	public Collider2D reserveEggsBlocker;
	public Collider2D changeParentTrigger;
	public Collider2D freezeRotationTrigger;
	public Collider2D ballReturnTrigger;
	public Collider2D basketTrigger;
	public Collider2D ballReturnBlocker;

	public GameObject cheatButton;
	public TextMeshProUGUI cheatText;

	public BingoBall bingoBallPrefab;

	public Button middleButton;
	public RectTransform middleButtonLight;

	public Transform slideEntryTransform;
	public Transform ballEntryTransform;

	public Transform finalEggPosition;

	public UICharacterVisuals leftCharacterVisuals;
	public UICharacterVisuals rightCharacterVisuals;

	public UIImage relationshipLevelImage;
	public TextMeshProUGUI relationshipLevelText;

	/// <summary>
	/// Egg currently steered toward slideEntryTransform by FixedUpdate; set and cleared by
	/// SuckInEggSequence.
	/// </summary>
	BingoBall movingEgg;

	public float suckSpeed = 20;
	public float desiredSelectedEggRotation = 10;

	private bool isSucking;
	/// <summary>
	/// Guards SuckInEggSequence so only one egg is in transit at a time.
	/// </summary>
	private bool isSuckingEggIn;

	/// <summary>
	/// Once true, Update returns at once, so no more eggs are drawn and the chute checks stop while
	/// the chosen egg plays out.
	/// </summary>
	private bool hasEggBeenSelected;

	public AnimationPlayer animPlayer;

	private PlaySoundResult tumblerSound;

	public FlashingLightController[] spinningLights;
	public FlashingLightController[] stoppedLights;

	private BetterList<string> topics = new BetterList<string>();

	/// <summary>
	/// Eggs still in the drum, the only candidates for suction.
	/// </summary>
	private BetterList<BingoBall> loveEggs = new BetterList<BingoBall>();
	/// <summary>
	/// Up to three eggs in the chute whose buttons become tappable once they settle.
	/// </summary>
	private BetterList<BingoBall> selectedLoveEggs = new BetterList<BingoBall>();
	/// <summary>
	/// Eggs pulled after the chute is full; Cheat promotes them to the chute.
	/// </summary>
	private BetterList<BingoBall> reserveLoveEggs = new BetterList<BingoBall>();
	
	private uint cheatCost = 20;

	KittyMessageUI kittyUI = new KittyMessageUI();

	#region Monobehaviour

	void Awake()
	{
		// The serialized default is replaced by the price looked up here, and the button label
		// shows it.
		cheatCost = PriceHelper.GetPrice("#cheat_love_eggs");
		cheatText.text = cheatCost.ToString();

		// The drum starts at rest; StartSpinning later raises the target velocity to 1.
		basket.normalizedAngularVelocity = 0;

		kittyUI.position = KittyMessageScreenPosition.TopCenter;
		kittyUI.tapToContinue = false;
		kittyUI.textWidth = TopKittyMessage.DefaultTextWidth;
	}

	void Start()
	{
		string[] topicsArray = {"clothes", "hairstyle", "facial", "occupation", "horoscopes", "interests", "comeOut", "guiltyPleasures", "activity"};
		BetterList<string> allTopics = new BetterList<string>();
		allTopics.AddRange(topicsArray);
	}

	/// <summary>
	/// Can be called again to replay. It first destroys every egg left in all three lists from a
	/// previous round, then reshuffles the topics so egg order and positions change. The pulse
	/// tweens started here run until StartButtonPressed cancels them.
	/// </summary>
	public void Populate(BetterList<string> topicArray, BetterList<string> priorityTopics)
	{
		SceneToolbox.SetActive(gameObject, true);
		SceneToolbox.SetActive(cheatButton, false);

		for (int i = 0; i < loveEggs.Count; i++)
		{
			Destroy(loveEggs[i].gameObject);
		}
		loveEggs.Clear();
		for (int i = 0; i < selectedLoveEggs.Count; i++)
		{
			Destroy(selectedLoveEggs[i].gameObject);
		}
		selectedLoveEggs.Clear();
		for (int i = 0; i < reserveLoveEggs.Count; i++)
		{
			Destroy(reserveLoveEggs[i].gameObject);
		}
		reserveLoveEggs.Clear();

		topics.Clear();
		topics.AddRange(topicArray);
		ToolBox.Shuffle(topics);

		hasEggBeenSelected = false;
		isSucking = false;

		middleButton.interactable = true;
		LeanTween.scale(middleButton.gameObject, new Vector3(1.15f, 1.15f, 1.0f), 0.3f).setLoopPingPong();

		middleButtonLight.GetComponent<Image>().color = new Color(1,1,1, 0.25f);
		LeanTween.alpha(middleButtonLight, 1.0f, 0.3f).setLoopPingPong();

		AddEggTopics(priorityTopics);

		// The tutorial message appears only after the intro animation finishes, and closing it
		// leads to the kitty prompt in IntroTutorialFinished.
		animPlayer.Play(AnimationDirection.Forward, (clipName) => 
		{
			Top.Instance.ShowTutorialMessage("#tutPartnerChat1", IntroTutorialFinished);
		});

		if (GameWorld.GameState.client != null && GameWorld.GameState.otherCharacter != null)
		{
			leftCharacterVisuals.character = GameWorld.GameState.client;
			leftCharacterVisuals.GenerateCharacter();

			SetCharacterExpressionBasedOnMood(leftCharacterVisuals);

			rightCharacterVisuals.character = GameWorld.GameState.otherCharacter;
			rightCharacterVisuals.GenerateCharacter();

			SetCharacterExpressionBasedOnMood(rightCharacterVisuals);


			CharacterRelationship charRel = GameWorld.GameState.client.Relationships.GetRelationshipWithCharacter(GameWorld.GameState.otherCharacter.GetCharacterID());

			// The stored level is zero-based and the label shows it from 1, so level 0 reads as 1.
			int level = charRel.level + 1;

			relationshipLevelText.text = level.ToString();

			// Levels other than 0, 1 and 2 keep this partner frame.
			string frameSprite = "relationship_partner";
			switch (charRel.level)
			{
				case 0:
					frameSprite = "relationship_partner";
					break;
				case 1:
					frameSprite = "relationship_engaged";
					break;
				case 2:
					frameSprite = "relationship_married";
					break;
			}

			relationshipLevelImage.ChangeSprite(frameSprite);
		}
	}

	public void Hide()
	{
		SceneToolbox.SetActive(gameObject, false);
	}

	void IntroTutorialFinished()
	{
		string kittyFace = KittyUIHelper.GetKittyFaceForUIKey("#kittyGame07");
		Top.Instance.Kitty.ShowMessageAndTitle("#kittyGame07", GameText.GetString("#kittyGame07"), GameText.GetString("#kittyGame08"), kittyFace, kittyUI, true);
		Top.Instance.Kitty.SetScale(0.9f);
		Top.Instance.Kitty.MakeCurrentMessageGlitzy();
	}

	/// <summary>
	/// Spawns one egg per shuffled topic, so topics[i] gets layout slot i. Each egg also gets its
	/// priority flag and selection callback, is set up for drum collisions and is added to
	/// loveEggs.
	/// </summary>
	private void AddEggTopics(BetterList<string> priorityTopics)
	{
		for (int i = 0; i < topics.size; i++)
		{
			// Each clone is activated explicitly because the template is set inactive at the end
			// of this loop.
			BingoBall bingoBall = Instantiate(bingoBallPrefab, loveEggsParent.transform, false);
			SceneToolbox.SetActive(bingoBall.gameObject, true);

			// Sub-topic count passed to the egg; 1 for ordinary topics.
			int numTopics = 1;

			// Counts the client's hobbies not yet discussed with the partner. For example, hobbies
			// [a, b, c] with [b] discussed give 3 - 1 = 2.
			if (ToolBox.StringCompare(topics[i], "interests"))
			{
				BetterList<string> clientHobbies = new BetterList<string>();
				clientHobbies.AddRange(GameWorld.GameState.client.Personality.hobbies);
				BetterList<string> partnerTopics = new BetterList<string>();
				partnerTopics.AddRange(GameWorld.GameState.client.Relationships.PartnerRelationship.topicsDiscussedInChat);
				for (int j = 0; j < partnerTopics.size; j++)
				{
					clientHobbies.Remove(partnerTopics[j]);
				}
				numTopics = clientHobbies.size;
			}
			else if (ToolBox.StringCompare(topics[i], "guiltyPleasures"))
			{
				BetterList<string> clientGPs = new BetterList<string>();
				clientGPs.AddRange(GameWorld.GameState.client.Personality.guiltyPleasures);
				BetterList<string> partnerTopics = new BetterList<string>();
				partnerTopics.AddRange(GameWorld.GameState.client.Relationships.PartnerRelationship.topicsDiscussedInChat);
				for (int j = 0; j < partnerTopics.size; j++)
				{
					clientGPs.Remove(partnerTopics[j]);
				}
				numTopics = clientGPs.size;

				Debug.Log("guilty: " + numTopics);
			}

			// A null priority list marks no egg as priority, which also turns off priority-only
			// drawing later.
			if (priorityTopics != null)
			{
				bingoBall.isPriority = priorityTopics.Contains(topics[i]);
			}
			else
			{
				bingoBall.isPriority = false;
			}
			
			bingoBall.Populate(topics[i], i, numTopics);

			bingoBall.transform.localPosition = GetPositionForEgg(i, topics.size);
			bingoBall.transform.localScale = Vector3.one;
			bingoBall.transform.localRotation = Quaternion.Euler(0,0, Random.Range(0, 360));

			bingoBall.onEggSelected += OnEggSelected;

			InitColliders(bingoBall);
			bingoBall.ShowShadow(true);

			loveEggs.Add(bingoBall);
		}

		SceneToolbox.SetActive(bingoBallPrefab.gameObject, false);
	}

	/// <summary>
	/// Lays the eggs out in rings. Index 0 sits at the center. Indices 1 to 6 sit on a radius-115
	/// ring in 60-degree steps, so index 3 is at 120 degrees. The rest go on a radius-220 ring 30
	/// degrees apart, starting at 30 * truncated((size - 8) / 2) - 15 degrees. With 9 topics that
	/// offset is 0, so indices 7 and 8 land at -15 and 15 degrees, either side of straight up.
	/// </summary>
	private Vector3 GetPositionForEgg(int index, int size)
	{
		if (index == 0)
		{
			return Vector3.zero;
		}
		else if (index <= 6)
		{
			int adjustedindex = index -1;
			return Quaternion.Euler(0,0, adjustedindex * 60) * Vector3.up * 115;
		}
		else
		{
			int halfLargerThanEightCount = (int)(((size-8) * 0.5f));
			
			return Quaternion.Euler(0,0, halfLargerThanEightCount * 30 - 15 + (index-7) * 30) * Vector3.up * 220;
		}
	}

	/// <summary>
	/// Handles a tap on a settled chute egg. Every chute button is disabled so no second egg can be
	/// picked. The chosen egg is made static with its collider off so physics cannot fight the
	/// tweens. Fading the tumbler relies on StartSpinning having set tumblerSound.
	/// </summary>
	private void OnEggSelected(BingoBall bingoBall)
	{
		Top.Instance.Kitty.Hide();

		for (int i = 0; i < selectedLoveEggs.size; i++)
		{
			selectedLoveEggs[i].SetButtonInteractable(false);
		}

		SceneToolbox.SetActive(cheatButton.gameObject, false);

		bingoBall.collider.enabled = false;
		bingoBall.rigidbody2D.bodyType = RigidbodyType2D.Static;

		tumblerSound.ActingVariation.FadeOutNow();

		MasterAudio.PlaySoundAndForget("loveballs_select_topic");

		StartCoroutine(EggSelectedSequence(bingoBall));
	}

	/// <summary>
	/// Removes the egg from the chute list first so Update and FixedUpdate stop adjusting it, then
	/// tweens it to finalEggPosition. After 0.3 s the exit animation plays, and after a further 0.5
	/// s the pop sound plays. The egg's own break-open coroutine runs before onTopicChosen fires.
	/// </summary>
	IEnumerator EggSelectedSequence(BingoBall bingoBall)
	{
		selectedLoveEggs.Remove(bingoBall);

		SceneToolbox.SetParent(bingoBall.gameObject, finalEggPosition.gameObject, true);
		LeanTween.moveLocal(bingoBall.gameObject, Vector3.zero, 0.5f);
		LeanTween.scale(bingoBall.gameObject, new Vector3(1.35f, 1.35f, 1.0f), 0.3f);
		LeanTween.rotateLocal(bingoBall.gameObject, new Vector3(0, 0, 0), 0.3f);

		// Set before the first yield so the next Update already bails out.
		hasEggBeenSelected = true;
		yield return new WaitForSeconds(0.3f);
		animPlayer.Play("LoveEggsExit");
		
		yield return new WaitForSeconds(0.5f);

		MasterAudio.PlaySoundAndForget("loveballs_egg_pop");

		yield return bingoBall.BreakOpen();

		if (onTopicChosen != null)
		{
			onTopicChosen(bingoBall.topic);
		}

	}

	/// <summary>
	/// Resets an egg to drum physics: it collides with the basket, passes through the slide, the
	/// chute blockers and the reserve blocker, and may rotate freely. Used at spawn and when an egg
	/// comes back through ballReturnTrigger.
	/// </summary>
	private void InitColliders(BingoBall bingoBall)
	{
		bingoBall.IgnoreCollider(basket.collider, false);

		for (int i = 0; i < slideColliders.Length; i++)
		{
			bingoBall.IgnoreCollider(slideColliders[i], true);
		}
		for (int i = 0; i < eggBlockingColliders.Length; i++)
		{
			bingoBall.IgnoreCollider(eggBlockingColliders[i], true);
		}
		bingoBall.IgnoreCollider(reserveEggsBlocker, true);
		
		bingoBall.rigidbody2D.constraints = RigidbodyConstraints2D.None;
	}

	/// <summary>
	/// Swaps the light sets, hides the kitty message and asks the basket to spin up. Any running
	/// tumbler loop is stopped before a new one starts, so a second spin, such as from Cheat, does
	/// not stack loops.
	/// </summary>
	public void StartSpinning()
	{
		for (int i = 0; i < stoppedLights.Length; i++)
		{
			stoppedLights[i].StopAnimating();
		}
		for (int i = 0; i < spinningLights.Length; i++)
		{
			spinningLights[i].StartAnimating();
		}

		Top.Instance.Kitty.Hide(true);

		basket.targetNormalizedAngularVelocity = 1;

		if (tumblerSound != null)
		{
			tumblerSound.ActingVariation.Stop();
		}
		tumblerSound = MasterAudio.PlaySound("loveballs_tumbler_loop");
	}

	/// <summary>
	/// Turns off ballReturnBlocker, which Cheat turns on, and lets the basket slow to rest.
	/// </summary>
	public void StopSpinning()
	{
		SceneToolbox.SetActive(ballReturnBlocker.gameObject, false);

		basket.targetNormalizedAngularVelocity = 0;

		tumblerSound.ActingVariation.FadeOutNow();
	}

	/// <summary>
	/// Cancels both pulse tweens and restores the button's scale and color so it is left in a fixed
	/// state. It then spins the drum and lets suction begin 2 seconds later.
	/// </summary>
	public void StartButtonPressed()
	{
		middleButton.interactable = false;

		LeanTween.cancel(middleButton.gameObject);
		middleButton.transform.localScale = Vector3.one;

		LeanTween.cancel(middleButtonLight.gameObject);
		middleButtonLight.GetComponent<Image>().color = Color.white;

		MasterAudio.PlaySoundAndForget("loveballs_tumbler_start");

		StartSpinning();
		StartCoroutine(StartSucking(2.0f));
	}

	public void CheatButtonPressed() 
	{
		// Spinning and the redraw happen only if the purchase succeeds.
		if (Top.Instance.TryToMakePurchase(cheatCost))
		{
			StartSpinning();
			Cheat();
		}
	}

	/// <summary>
	/// Redraws the chute. Current chute eggs go back into loveEggs with isSuckable false until they
	/// reach basketTrigger, and the reserve eggs take their chute places. Suction is paused and
	/// resumes 2.5 seconds later.
	/// </summary>
	private void Cheat()
	{
		SceneToolbox.SetActive(ballReturnBlocker.gameObject, true);

		SceneToolbox.SetActive(cheatButton, false);
		
		for (int i = 0; i < selectedLoveEggs.size; i++)
		{
			selectedLoveEggs[i].SetButtonInteractable(false);
			SceneToolbox.SetParent(selectedLoveEggs[i].gameObject, loveEggsParent, true);
			
			for (int j = 0; j < eggBlockingColliders.Length; j++)
			{
				selectedLoveEggs[i].IgnoreCollider(eggBlockingColliders[j], true);
			}
			selectedLoveEggs[i].IgnoreCollider(reserveEggsBlocker, true);

			loveEggs.Add(selectedLoveEggs[i]);
			selectedLoveEggs[i].isSuckable = false;
		}
		selectedLoveEggs.Clear();
		// Reserve eggs become the chute eggs in their existing order, so reserve egg i fills slot
		// i.
		selectedLoveEggs.AddRange(reserveLoveEggs);

		// With fewer than six eggs in the drum list, the return blocker is switched off again at
		// once.
		if (loveEggs.size < 6)
		{
			SceneToolbox.SetActive(ballReturnBlocker.gameObject, false);
		}
		
		for (int i = 0; i < reserveLoveEggs.size; i++)
		{
			reserveLoveEggs[i].IgnoreCollider(basket.collider, true);
			reserveLoveEggs[i].IgnoreCollider(reserveEggsBlocker, true);
			
			for (int j = 0; j < eggBlockingColliders.Length; j++)
			{
				// Reserve egg i collides only with blocker i. For example, egg 1 passes blockers 0
				// and 2 and stops at blocker 1.
				reserveLoveEggs[i].IgnoreCollider(eggBlockingColliders[j], j != i);
			}
			reserveLoveEggs[i].rigidbody2D.velocity = Vector3.zero;
		}
		reserveLoveEggs.Clear();


		isSucking = false;
		StartCoroutine(StartSucking(2.5f));
	}

	/// <summary>
	/// Update starts pulling eggs only after this delay has passed.
	/// </summary>
	IEnumerator StartSucking(float delay)
	{
		yield return new WaitForSeconds(delay);
		isSucking = true;
	}
	
	/// <summary>
	/// Trigger callback that SuckInEggSequence attaches, so only eggs that have been sucked report
	/// here. changeParentTrigger moves the egg into the chute hierarchy. freezeRotationTrigger
	/// locks its rotation so FixedUpdate can turn it upright. ballReturnTrigger relaunches the egg
	/// from ballEntryTransform at speed 10.
	/// </summary>
	private void EggEnteredTrigger(BingoBall egg, Collider2D collider)
	{
		if (collider == changeParentTrigger)
		{
			SceneToolbox.SetParent(egg.gameObject, selectedLoveEggsParent, true);
		}
		else if (collider == freezeRotationTrigger)
		{
			egg.rigidbody2D.constraints = RigidbodyConstraints2D.FreezeRotation;
		}
		else if (collider == ballReturnTrigger)
		{
			egg.transform.position = ballEntryTransform.position;
			InitColliders(egg);
			// The basket wall is ignored until the egg reaches basketTrigger, so it can enter the
			// drum from outside.
			egg.IgnoreCollider(basket.collider, true);
			egg.rigidbody2D.velocity = ballEntryTransform.up * 10;
		}
		else if (collider == basketTrigger)
		{
			egg.ShowShadow(true);
			// Only eggs back in loveEggs regain basket collision and become suckable; chute and
			// reserve eggs crossing this trigger only get their shadow back.
			if (loveEggs.Contains(egg))
			{
				egg.IgnoreCollider(basket.collider, false);
				egg.isSuckable = true;
			}
		}
	}

	void FixedUpdate()
	{
		if (movingEgg != null)
		{
			Vector3 diff = slideEntryTransform.position - movingEgg.transform.position;
			Vector3 normalizedDiff = diff.normalized;

			// When less than one step of travel remains, the speed is cut so the egg covers 90% of
			// the gap instead of overshooting. With suckSpeed 20 and deltaTime 0.02 a step is 0.4.
			// A 0.2 gap then gives speed 0.2 * 0.9 / 0.02 = 9, which moves 0.18.
			if (diff.magnitude < suckSpeed * Time.deltaTime)
			{
				normalizedDiff *= diff.magnitude * 0.9f / Time.deltaTime;
			}
			else
			{
				normalizedDiff *= suckSpeed;
			}
			movingEgg.rigidbody2D.velocity = normalizedDiff;

			Debug.DrawLine(movingEgg.transform.position, slideEntryTransform.position, Color.green);
			Debug.DrawRay(movingEgg.transform.position, normalizedDiff * Time.deltaTime, Color.red);
		}

		for (int i = 0; i < selectedLoveEggs.size; i++)
		{
			// Only eggs whose rotation freezeRotationTrigger has locked are eased toward
			// desiredSelectedEggRotation.
			if (selectedLoveEggs[i].rigidbody2D.constraints == RigidbodyConstraints2D.FreezeRotation)
			{
				float zRotation = 0;
					
				Quaternion currentRotation = selectedLoveEggs[i].transform.localRotation;
				zRotation = currentRotation.eulerAngles.z;

				// eulerAngles.z is in [0, 360), so the target is the desired angle when z is below
				// it and the desired angle + 360 otherwise, and the angle only ever increases.
				// With a desired angle of 10, z = 350 heads to 370 and z = 5 heads to 10.
				float desiredRotation = 360 + desiredSelectedEggRotation;
				if (zRotation < desiredSelectedEggRotation)
				{
					desiredRotation = desiredSelectedEggRotation;
				}
				
				// Easing stops within 0.3 degrees; Update accepts the egg as settled within 2.
				if (Mathf.Abs(desiredRotation - zRotation) > 0.3f)
				{
					float rotationLerp = Mathf.Lerp(zRotation, desiredRotation, Time.deltaTime * 4);
					
					selectedLoveEggs[i].transform.localRotation = Quaternion.Euler(0,0, rotationLerp);
				}
			}
		}
	}

	/// <summary>
	/// While isSucking is set, starts one SuckInEggSequence at a time until three reserve eggs
	/// exist. It stops the drum once the reserve is full or the drum is empty.
	/// </summary>
	private void Update()
	{
		if (hasEggBeenSelected)
		{
			return;
		}

		if (isSucking)
		{
			if (reserveLoveEggs.size < 3 && !isSuckingEggIn)
			{
				StartCoroutine(SuckInEggSequence());
			}
			if (reserveLoveEggs.size == 3 || loveEggs.size == 0)
			{
				StopSpinning();
			}
		}

		// The cheat button shows when all three reserve spots are full, or when the drum is empty
		// and at least one reserve egg exists.
		if (reserveLoveEggs.size == 3 || (loveEggs.size == 0 && reserveLoveEggs.size > 0))
		{
			SceneToolbox.SetActive(cheatButton, true);
		}
		else
		{
			SceneToolbox.SetActive(cheatButton, false);
		}

		// The chute counts as settled only if each egg is nearly still (squared speed at most
		// 0.01), has frozen rotation and is within 2 degrees of the desired angle. It must also
		// hold eggs and either be full or have emptied the drum.
		bool isUnstable = false;
		for (int i = 0; i < selectedLoveEggs.size; i++)
		{
		
			if ((selectedLoveEggs[i].rigidbody2D.velocity.sqrMagnitude > 0.01f) 
				|| selectedLoveEggs[i].rigidbody2D.constraints != RigidbodyConstraints2D.FreezeRotation)
			{
				isUnstable = true;
			}
			if (Mathf.Abs(selectedLoveEggs[i].transform.localRotation.eulerAngles.z - desiredSelectedEggRotation) > 2)
			{
				isUnstable = true;
			}
		}
		
		if (selectedLoveEggs.size == 0 || (selectedLoveEggs.size < 3 && loveEggs.size > 0))
		{
			isUnstable = true;
		}

		if (!isUnstable)
		{
			// If the first egg's button is still off, this is the first settled frame, so the
			// prompt and the light swap happen then. Later frames only keep the velocities zeroed
			// and the buttons on.
			if (selectedLoveEggs[0].button.interactable == false)
			{
				Top.Instance.Kitty.ShowTitle("#kittyGame09", kittyUI);
				Top.Instance.Kitty.SetScale(0.9f);

				for (int i = 0; i < stoppedLights.Length; i++)
				{
					stoppedLights[i].StartAnimating();
				}
				for (int i = 0; i < spinningLights.Length; i++)
				{
					spinningLights[i].StopAnimating();
				}
			}

			for (int i = 0; i < selectedLoveEggs.size; i++)
			{
				selectedLoveEggs[i].rigidbody2D.velocity = Vector2.zero;
				selectedLoveEggs[i].SetButtonInteractable(true);
			}
		}
	}


	/// <summary>
	/// Pulls one egg from the drum. The egg is made kinematic and steered by FixedUpdate to
	/// slideEntryTransform, then released dynamically down the slide. It goes to the next free
	/// chute slot while fewer than three eggs are in the chute, otherwise to the reserve area. It
	/// joins the matching list 0.25 s after release.
	/// </summary>
	IEnumerator SuckInEggSequence()
	{
		isSuckingEggIn = true;

		bool pullingIntoChute = !(selectedLoveEggs.size == 3);
		// While any suckable priority egg remains in the drum, only a priority egg that is nearest
		// the slide is accepted.
		BingoBall egg = GetLoveEggClosestToSlide(NumberOfPriorityBallsInDrum() > 0);
		// With no candidate, it waits 0.15 s before clearing the guard so Update retries. An
		// unsuckable egg ends the sequence without waiting.
		if (egg == null)
		{
			yield return new WaitForSeconds(0.15f);
		}
		if (egg != null && egg.isSuckable)
		{
			loveEggs.Remove(egg);
			egg.onTriggerEntered = EggEnteredTrigger;
			movingEgg = egg;
			egg.rigidbody2D.bodyType = RigidbodyType2D.Kinematic;
			egg.IgnoreCollider(basket.collider, true);
			
			for (int i = 0; i < slideColliders.Length; i++)
			{
				egg.IgnoreCollider(slideColliders[i], false);
			}
			if (pullingIntoChute)
			{
				for (int i = 0; i < eggBlockingColliders.Length; i++)
				{
					// Only the blocker at the next free slot is solid for this egg; with one egg
					// already in the chute, the new egg stops at blocker 1.
					if (i == selectedLoveEggs.size)
					{
						egg.IgnoreCollider(eggBlockingColliders[i], false);
					}
					else
					{
						egg.IgnoreCollider(eggBlockingColliders[i], true);
					}
				}
			}
			else
			{
				egg.IgnoreCollider(reserveEggsBlocker, false);
			}

			MasterAudio.PlaySoundAndForget("loveballs_egg_dispense");

			Vector3 diff = slideEntryTransform.position - egg.transform.position;

			// Waits until FixedUpdate has brought the egg within 0.10 of the slide entry.
			while (diff.magnitude > 0.10f)
			{
				yield return 0;
				diff = slideEntryTransform.position - egg.transform.position;
			}

			egg.ShowShadow(false);
			egg.rigidbody2D.bodyType = RigidbodyType2D.Dynamic;
			egg.rigidbody2D.velocity = slideEntryTransform.up * suckSpeed;

			movingEgg = null;

			if (selectedLoveEggs.Count == 0)
			{
				MasterAudio.PlaySoundAndForget("loveballs_drumroll");
			}

			yield return new WaitForSeconds(0.25f);

			if (pullingIntoChute)
			{
				selectedLoveEggs.Add(egg);
			}
			else
			{
				reserveLoveEggs.Add(egg);
			}

			// Adds an extra pause after the third chute egg when no reserve egg exists.
			if (selectedLoveEggs.size == 3 && reserveLoveEggs.size == 0)
			{
				yield return new WaitForSeconds(0.5f);
			}
		}

		isSuckingEggIn = false;
	}
	/// <summary>
	/// Returns the egg nearest the slide entry. With priorityEggsOnly set, it returns null unless
	/// that nearest egg is a priority egg.
	/// </summary>
	private BingoBall GetLoveEggClosestToSlide(bool priorityEggsOnly)
	{
		float smallestDistance = float.MaxValue;
		BingoBall closestBingoBall = null;
		BingoBall closestPriorityBingo = null;
		for (int i = 0; i < loveEggs.size; i++)
		{
			float sqrDistance = (loveEggs[i].transform.position - slideEntryTransform.position).sqrMagnitude;
			if (sqrDistance < smallestDistance)
			{
				smallestDistance = sqrDistance;
				closestBingoBall = loveEggs[i];
				if (loveEggs[i].isPriority)
				{
					closestPriorityBingo = loveEggs[i];
				}
			}
		}

		if (priorityEggsOnly && closestBingoBall != closestPriorityBingo)
		{
			// We want to only draw the closest priority ball out of the drum.
			closestBingoBall = null;
		}

		return closestBingoBall;
	}
	/// <summary>
	/// Counts only drum eggs that are both priority and suckable, so unsuckable priority eggs do
	/// not force priority-only drawing.
	/// </summary>
	private int NumberOfPriorityBallsInDrum()
	{
		int count = 0;
		
		for (int i = 0; i < loveEggs.Count; i++)
		{
			if (loveEggs[i].isPriority && loveEggs[i].isSuckable)
			{
				count++;
			}
		}

		return count;
	}

	/// <summary>
	/// Picks an expression from the character's love-score level; any other level leaves the
	/// expression unchanged.
	/// </summary>
	private void SetCharacterExpressionBasedOnMood(UICharacterVisuals visuals)
	{
		CharacterAnimator animator = visuals.GetComponent<CharacterAnimator>();

		switch (visuals.character.Relationships.GetLoveScoreLevel())
		{
			case CharacterLoveLevel.VeryGood:
				animator.ChangeExpression("ecstatic player");
				break;
			case CharacterLoveLevel.Good:
				animator.ChangeExpression("happy player");
				break;
			case CharacterLoveLevel.Normal:
				animator.ChangeExpression("default player");
				break;
			case CharacterLoveLevel.Bad:
				animator.ChangeExpression("sad player");
				break;
			case CharacterLoveLevel.VeryBad:
				animator.ChangeExpression("distraught player");
				break;
		}
	}
	#endregion
}
