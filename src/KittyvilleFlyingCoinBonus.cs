/*
 * A tappable flying bonus that crosses the map on a LeanTween move. StartMove resets the visuals,
 * starts the travel tween and picks the reward and effects from the shared flyingBonusStreak. A
 * press leads to MoveComplete(true), which pays coins and advances the streak. Reaching the end,
 * or the simulation pausing or advancing mid-flight, leads to MoveComplete(false), which resets
 * the streak and plays a destroy effect. Either path deactivates the object afterwards.
 */
using System;
using System.Collections;
using UnityEngine;

public class KittyvilleFlyingCoinBonus : MonoBehaviour
{
	public GameSimulationController controller;
	public GameObject movingParentGO;
	public GameObject selectedParentGO;
	public SpriteRenderer coinSprite;
	public ParticleSystem collectPFX;
	public ParticleSystem[] destroyPFXArray;
	public ParticleSystem flyPFX;
	public float moveSpeed = 20f;

	private Animator spriteAnimator;
	private Collider2D coll2D;
	/// <summary>
	/// The amount paid on a press, reset from the streak on every StartMove.
	/// </summary>
	private int coinBonus = 10;
	private LTDescr moveTween;
	private LTDescr alphaTween;
	private ParticleSystem destroyPFX;
	private bool paused;
	/// <summary>
	/// Reward tiers read once from the rewards table. A zero level1 value means they are not loaded
	/// yet.
	/// </summary>
	private int level1CoinBonus;
	private int level2CoinBonus;
	private int level3CoinBonus;

	private void Awake ()
	{
		SceneButton sceneButton = GetComponent<SceneButton> ();
		sceneButton.OnPress += new SceneButton.SceneButtonHandler (OnPressed);
		spriteAnimator = GetComponentInChildren<Animator> ();
		coll2D = GetComponent<Collider2D> ();
	}

	private void Start ()
	{
		SetRewardValues ();
	}

	/// <summary>
	/// Also called from StartMove, because StartMove activates the object and runs on before Start
	/// has had a chance to. The zero check makes repeat calls a no-op.
	/// </summary>
	private void SetRewardValues ()
	{
		// Get coin bonus values
		if (level1CoinBonus == 0) {
			SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable ("rewards");
			string bonus = table.GetValue ("#mapFlyingCoinBonus", "Value");
			level1CoinBonus = System.Convert.ToInt32 (bonus);
			
			bonus = table.GetValue ("#mapFlyingCoinBonus2", "Value");
			level2CoinBonus = System.Convert.ToInt32 (bonus);

			bonus = table.GetValue ("#mapFlyingCoinBonus3", "Value");
			level3CoinBonus = System.Convert.ToInt32 (bonus);
		}
	}

	/// <summary>
	/// While the bonus is flying and tappable, a simulation pause or time advance ends the flight
	/// as a miss, which resets the streak.
	/// </summary>
	private void Update ()
	{
		if (moveTween != null && coll2D.enabled) {
			if (controller.IsPaused || controller.isAdvancing) {
				if (!paused) {
					Destroy ();
				}
			}
		}
	}

	public void StartMove (Vector3 startPos, Vector3 endPos)
	{
		SceneToolbox.SetActive (gameObject, true);
		SceneToolbox.SetActive (movingParentGO, true);
		SceneToolbox.SetActive (selectedParentGO, false);

		for (int i = 0; i < destroyPFXArray.Length; i++) {
			SceneToolbox.SetActive (destroyPFXArray [i].gameObject, false);
		}
		SceneToolbox.SetActive (collectPFX.gameObject, false);
		coll2D.enabled = true;

		startPos.z = transform.position.z;
		endPos.z = transform.position.z;

		// Mirrored through x scale when flying right.
		if (endPos.x > startPos.x) {
			transform.localScale = new Vector3 (-1f, 1f, 1f);
		} else {
			transform.localScale = Vector3.one;
		}

		// Duration is distance over moveSpeed, so the speed is constant; for example, 60 units at
		// 20 per second takes 3 s.
		float distanceToNextItem = Vector3.Distance (startPos, endPos);
		float duration = distanceToNextItem / moveSpeed;

		transform.position = startPos;
		moveTween = LeanTween.move (gameObject, endPos, duration);
		moveTween.setOnComplete (OnMoveComplete);

		paused = false;
		
		// Streak 0, 1 or 2 picks the bird animation, the reward tier, the flying effect (tier 3
		// only) and the destroyPFXArray index, so that array needs at least three entries.
		int coinStreak = GameWorld.GameState.flyingBonusStreak;
		spriteAnimator.SetTrigger ("changeBird");

		spriteAnimator.SetInteger ("birdIndex", coinStreak);
		
		SetRewardValues ();
		if (coinStreak == 2) {
			coinBonus = level3CoinBonus;
		} else if (coinStreak == 1) {
			coinBonus = level2CoinBonus;
		} else {
			coinBonus = level1CoinBonus;
		}

		SceneToolbox.SetActive (flyPFX.gameObject, coinStreak == 2);
		destroyPFX = destroyPFXArray [coinStreak];
	}

	public void Destroy ()
	{
		MoveComplete (false);
	}

	private void OnPressed ()
	{
		MoveComplete (true);
	}

	private void Pause ()
	{
		moveTween.pause ();
		alphaTween.pause ();
		
		spriteAnimator.speed = 0f;
		paused = true;
	}

	private void Resume ()
	{
		moveTween.resume ();
		alphaTween.resume ();
		
		spriteAnimator.speed = 1f;
		paused = false;
	}

	private void OnMoveComplete ()
	{
		MoveComplete (false);
	}

	/// <summary>
	/// Consecutive presses cycle the streak 0, 1, 2, 0: the third press pays level3 and wraps to 0.
	/// Any miss resets it to 0.
	/// </summary>
	private void MoveComplete (bool wasClicked)
	{
		SceneToolbox.SetActive (movingParentGO, false);
		moveTween = null;

		if (wasClicked) {
			GameWorld.GameState.AddCoins (coinBonus, true);
			Top.Instance.UpdateCoins (true);

			coll2D.enabled = false;
			SceneToolbox.SetActive (selectedParentGO, true);

			GameWorld.GameState.flyingBonusStreak++;
			if (GameWorld.GameState.flyingBonusStreak > 2) {
				GameWorld.GameState.flyingBonusStreak = 0;
			}

			StartCoroutine (AfterClickedCoroutine ());
		} else {
			GameWorld.GameState.flyingBonusStreak = 0;
			StartCoroutine (DestroyCoroutine ());
		}
		
		LeanTween.cancel (gameObject);
	}

	/// <summary>
	/// The coin rises 1 unit over 0.75 s. Its 0.2 s alpha fade is delayed 0.55 s so both finish
	/// together, and the object hides once the rise ends.
	/// </summary>
	private IEnumerator AfterClickedCoroutine ()
	{
		coinSprite.transform.localPosition = Vector3.zero;
		coinSprite.color = new Color (coinSprite.color.r, coinSprite.color.g, coinSprite.color.b, 1f);
		
		moveTween = LeanTween.moveLocal (coinSprite.gameObject, new Vector3 (0f, 1f, 0f), .75f);
		moveTween.setEase (LeanTweenType.easeOutQuad);
		alphaTween = LeanTween.alpha (coinSprite.gameObject, 0f, 0.2f);
		alphaTween.setDelay (0.75f - alphaTween.time);
		SceneToolbox.SetActive (collectPFX.gameObject, true);
		collectPFX.Play ();
		
		yield return new WaitForSeconds (moveTween.time);
		SceneToolbox.SetActive (gameObject, false);
	}

	/// <summary>
	/// Hides after the destroy effect's main duration.
	/// </summary>
	private IEnumerator DestroyCoroutine ()
	{
		SceneToolbox.SetActive (destroyPFX.gameObject, true);
		destroyPFX.Play (true);

		yield return new WaitForSeconds (destroyPFX.main.duration);
		SceneToolbox.SetActive (gameObject, false);
	}
}
