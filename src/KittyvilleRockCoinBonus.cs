/*
 * Shows a cat at the map's rock bonus position, and tapping either the bonus object or the cat
 * pays the daily coin bonus once. After payment it raises and fades a coin sprite, plays particles
 * and may show a one-time tutorial. Each game-hour tick shows the cat at a new position if it is
 * hidden, or hides it once four game hours have passed since it was shown. Update hides it while
 * the controller is paused or advancing, or once it has stayed on screen past a random limit. The
 * shared hasMapRockBonusToday flag blocks both showing the cat and paying.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class KittyvilleRockCoinBonus : MonoBehaviour {
	
	public GameSimulationController controller;
	public GameObject catGO;
	
	public ParticleSystem collectPFX;

	public GameObject coinParentGO;
	public SpriteRenderer coinSprite;
	
	public SpriteRenderer catRenderer;
	public Sprite sitSprite;
	public Sprite jumpSprite;

	IsoTools.IsoObject isoObject;
	KittyvilleSceneRoot sceneRoot;

	/// <summary>
	/// This default is overwritten in Start by the "rewards" table value.
	/// </summary>
	int coinBonus = 10;

	/// <summary>
	/// Game time, not real time, of the last show; only ShowCat paths reset it.
	/// </summary>
	DateTime lastDateTimeCatMoved;

	public float maxTimeCatShouldBeOnScreenFor = 3;	// lets see how things play with a default max of 3
	/// <summary>
	/// Counts seconds only while the renderer is visible; it is reset when the cat goes off screen
	/// or is hidden.
	/// </summary>
	float timeCatIsOnScreen;

	Vector3 startCatPosition;
															  
	void Awake () {
		isoObject = GetComponent<IsoTools.IsoObject>();
		
		SceneButton bonusSceneButton = GetComponent<SceneButton>();
		bonusSceneButton.OnClick += OnRockBonusButtonClick;
		
		SceneButton catSceneButton = catGO.GetComponent<SceneButton>();
		catSceneButton.OnClick += OnRockBonusButtonClick;
		
		sceneRoot = GetComponentInParent<KittyvilleSceneRoot>();
		
		SceneToolbox.SetActive(coinParentGO, false);
		SceneToolbox.SetActive(collectPFX.gameObject, true);
		
		SceneToolbox.SetActive(catGO, ToolBox.RandomBool());
		
		lastDateTimeCatMoved = GameWorld.GameTime.CurrentDateTime;
		
		// Applies the hour logic at load, so a cat left inactive above is shown at once unless
		// today's bonus is taken or the controller is paused or advancing.
		OnGameTimeHourChanged(GameWorld.GameTime.CurrentHour);
		
		startCatPosition = catGO.transform.localPosition;
	}
	
	void Start() {
		GameWorld.GameState.gameSimulation.HourChanged += OnGameTimeHourChanged;
		GameWorld.GameState.map.onMapChanged += OnMapChanged;

		UpdateCoinBonusPosition();
		
		SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("rewards");
		
		string bonus = table.GetValue("#mapRockCoinBonus", "Value");
		// Convert.ToInt32 throws FormatException on non-numeric text.
		coinBonus = Convert.ToInt32(bonus);

		// shorten this time so its a 2 step random
		maxTimeCatShouldBeOnScreenFor = UnityEngine.Random.Range(1.5f, maxTimeCatShouldBeOnScreenFor);
	}

	void OnDestroy() {
		GameWorld.GameState.gameSimulation.HourChanged -= OnGameTimeHourChanged;
		GameWorld.GameState.map.onMapChanged -= OnMapChanged;
	}
	
	void OnGameTimeHourChanged(int hour) {
		// disable if has seen today
		if(GameWorld.GameState.hasMapRockBonusToday || controller.IsPaused || controller.isAdvancing) {
			HideCat();
			return;
		}
		
		TimeSpan timePassed = GameWorld.GameTime.CurrentDateTime - lastDateTimeCatMoved;
		
		if(!catGO.activeSelf) {
			// Moves the stored position first; UpdateCoinBonusPosition below then places the
			// object there.
			GameWorld.GameState.map.NewRockCoinBonusPosition();
			
			ShowCat();
			
			lastDateTimeCatMoved = GameWorld.GameTime.CurrentDateTime;
		} else if(timePassed.TotalHours >= 4) {
			HideCat();
		}
			
		UpdateCoinBonusPosition();
	}
	
	void Update() {
		// disable bonus when inet is off or player is watching an advance animation
		if(controller.IsPaused || controller.isAdvancing) {
			if(catGO.activeSelf) {
				HideCat();
			}
		} else if(catGO.activeSelf) {		
			bool isVisible = catGO.GetComponent<SpriteRenderer>().isVisible;
			
			if(isVisible) {
				timeCatIsOnScreen += Time.deltaTime;
				
				// this condition is a failsafe
				if(timeCatIsOnScreen > maxTimeCatShouldBeOnScreenFor) {
					HideCat();
				}
			} else {
				timeCatIsOnScreen = 0;
			}
		}
	}
	
	void OnMapChanged() {
		UpdateCoinBonusPosition();
	}
	
	void UpdateCoinBonusPosition() {
		isoObject.position = GameWorld.GameState.map.rockCoinBonusPosition;
		
		// force correct depth
		Vector3 position = transform.position;
		// Only z is overwritten after the iso placement, which keeps the bonus at depth -5.
		position.z = -5f;
		transform.position = position;
	}
	
	void OnRockBonusButtonClick() {
		// A tap while the cat is hidden, or once today's bonus is paid, is ignored; HideCat only
		// deactivates the cat when its tween completes.
		if(catGO.activeSelf && !GameWorld.GameState.hasMapRockBonusToday) {
			GameWorld.GameState.map.RockCoinBonusCollected();
			StatHelper.UpdateTownStat(GameWorld.GameState, StatStrings.strokedTheCat);
			StartCoroutine(AfterClickedCoroutine());
		}
	}
	
	IEnumerator AfterClickedCoroutine() {
		HideCat();
		
		// The flag is set before any yield, so further taps and hour ticks are refused while the
		// coin animates.
		GameWorld.GameState.hasMapRockBonusToday = true;
		
		Collider2D col = GetComponent<Collider2D>();
		
		col.enabled = false;
		
		MasterAudio.PlaySoundAndForget("cat_meow");
		GameWorld.GameState.AddCoins(coinBonus, true);
		Top.Instance.UpdateCoins(true);
		
		SceneToolbox.SetActive(coinParentGO, true);
		coinSprite.transform.localPosition = Vector3.zero;
		coinSprite.color = new Color(coinSprite.color.r, coinSprite.color.g, coinSprite.color.b, 1);

		LTDescr moveTween = LeanTween.moveLocal(coinSprite.gameObject, new Vector3(0, 1 , 0), 0.75f);
		moveTween.setEase(LeanTweenType.easeOutQuad);
		
		LTDescr alphaTween = LeanTween.alpha(coinSprite.gameObject, 0, 0.2f);
		// A delay of 0.75 - 0.2 = 0.55 seconds makes the fade end together with the move.
		alphaTween.setDelay(moveTween.time - alphaTween.time);
		
		SceneToolbox.SetActive(collectPFX.gameObject, true);
		collectPFX.Play();
		
		// dont wait for animation to finish, just wait for the move tween
		yield return new WaitForSeconds(moveTween.time);
		
		col.enabled = true;

		UpdateCoinBonusPosition();
		
		// show tutorial
		if(!GameWorld.GameState.player.tutorial.HasSeenMessage("#tutorialRockBonus1") && !Top.Instance.IsKittyMessageOpen()) {
			// this changes the string to include the bonus number of coins
			Top.Instance.Kitty.ProcessString = ProcessKittyString;
			
			sceneRoot.ShowTutorialThenEnableInput("#tutorialRockBonus1", OnKittyMessageFinished);
		}
	}
	
	void ShowCat() {		
		if(!catGO.activeSelf) {
			SceneToolbox.SetActive(catGO, true);

			catGO.transform.localScale = Vector3.zero;
			
			// if its default go with current position
			if(startCatPosition.x == 0 && startCatPosition.y == 0) {
				startCatPosition = catGO.transform.localPosition;
			}
			
			catGO.transform.localPosition = startCatPosition;
			
			LTDescr tween = LeanTween.scale(catGO, Vector3.one, 0.2f);
			tween.setEase(LeanTweenType.easeOutBack);
			
			catRenderer.sprite = sitSprite;
		}
	}
	
	void HideCat() {
		timeCatIsOnScreen = 0;
		
		if(catGO.activeSelf) {
			catRenderer.sprite = jumpSprite;
			
			LeanTween.moveLocalX(catGO, startCatPosition.x + 1, 0.25f);
			// A ping-pong loop of 1 runs the tween up and back once, which makes the hop.
			LeanTween.moveLocalY(catGO, startCatPosition.y + 0.5f, 0.15f).setLoopPingPong(1).setEase(LeanTweenType.easeOutQuad);
			
			LTDescr tween = LeanTween.scale(catGO, Vector3.zero, 0.3f);
			tween.setEase(LeanTweenType.easeInBack);
			// The cat stays active for the 0.3-second shrink, so activeSelf checks still see it
			// until this callback runs.
			tween.setOnComplete(()=> {
				SceneToolbox.SetActive(catGO, false);
			});
		}
	}
	
	void OnKittyMessageFinished() {
		Top.Instance.Kitty.ProcessString = null;
	}
	
	string ProcessKittyString(string text) {		
		// Replaces the "@numberOfCoins" placeholder with the table-driven bonus.
		text = text.Replace("@numberOfCoins", coinBonus.ToString());
		
		return text;
	}
}
