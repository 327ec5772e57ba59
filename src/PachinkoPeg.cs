/*
 * A peg the ball bounces off: a golden peg gives a bonus on its first hit, a normal peg loses its
 * collider on its second hit, and a wontDisappear peg never loses it.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class PachinkoPeg : MonoBehaviour 
{
	[HideInInspector]
	public PachinkoGame game;
	[HideInInspector]
	public bool isGoldenPeg;
	public bool wontDisappear;

	CircleCollider2D circleCollider;
	UIImage image;
	/// <summary>
	/// Counts hits since the last Populate and chooses the normal peg's sprite.
	/// </summary>
	int hitNumber;

	#region Public Methods
	/// <summary>
	/// Called by the game for every peg in each new game, which restores pegs that were switched
	/// off in the previous game.
	/// </summary>
	public void Populate()
	{
		SceneToolbox.SetActive(gameObject, true);
		hitNumber = 0;

		circleCollider = GetComponent<CircleCollider2D>();
		circleCollider.enabled = true;

		image = GetComponent<UIImage>();
		// The golden look takes priority over the static one.
		if (isGoldenPeg)
		{
			image.ChangeSprite("peg_gold");
		}
		else if (wontDisappear)
		{
			image.ChangeSprite("peg_static");
		}
		else
		{
			image.ChangeSprite("peg_rings_2");
		}
		image.SetNativeSize();
	}
	#endregion
	
	#region Collisions
	void OnCollisionEnter2D(Collision2D collision)
	{
		bool hitWasGolden = false;
		// The golden mark is used up on the first hit, so the bonus is paid once per golden peg.
		if (isGoldenPeg)
		{
			isGoldenPeg = false;
			hitWasGolden = true;

			game.HitBonusPeg(this);
			MasterAudio.PlaySound("event_bonus_pin");
		}

		// A peg with wontDisappear set never counts hits; its sprite changes only when it stops
		// being golden.
		if (wontDisappear)
		{
			if (hitWasGolden)
			{
				image.ChangeSprite("peg_static");
				image.SetNativeSize();
			}
		}
		else
		{
			// The first hit shows peg_rings_1, and the second or any later hit shows peg_rings_0
			// and turns off the collider so the ball passes through.
			hitNumber++;

			switch(hitNumber)
			{
				case 0:
					image.ChangeSprite("peg_rings_2");
					break;
				case 1:
					image.ChangeSprite("peg_rings_1");
					break;
				default:
					image.ChangeSprite("peg_rings_0");
					circleCollider.enabled = false;
					break;
			}

			image.SetNativeSize();
		}

        // Spawns a pooled hit flash on the peg, tinted with the peg image's color at full alpha.
        GameObject newObject = ObjectPool.Instantiate(game.hitObjectPrefab);
        SceneToolbox.SetActive(newObject, true);
		SceneToolbox.SetParent(newObject, game.hitObjectParent, false);
		newObject.transform.position = transform.position;

		RectTransform rt = newObject.GetComponent<RectTransform>();

		newObject.transform.localScale = new Vector3(.3f, .3f, 1);

		// The flash grows from 0.3 to 1.25 scale over 0.25 seconds while it fades out over 0.2
		// seconds after a 0.05-second delay, and it goes back to the pool once the fade has
		// finished.
		LTDescr tw = LeanTween.scale(newObject, new Vector3(1.25f, 1.25f, 1f), 0.25f);
		tw.setEase(LeanTweenType.easeOutCubic);

		UnityEngine.UI.Image hitImage = newObject.GetComponent<UnityEngine.UI.Image>();
		hitImage.color = ToolBox.ColorAlpha(image.color, 1f);

		tw = LeanTween.alpha(rt, 0f, 0.2f);
		tw.setDelay(0.05f);
		tw.setEase(LeanTweenType.easeInCubic);
		tw.setOnComplete(OnHitObjectAnimationComplete, newObject);

		// A golden hit has already played the bonus sound, so the bounce sound is skipped.
		if (!hitWasGolden)
		{
			MasterAudio.PlaySound("event_bounce");
		}
	}

	void OnHitObjectAnimationComplete(object hitObject)
	{
		GameObject hitGameObject = hitObject as GameObject;
		ObjectPool.Destroy(hitGameObject);
	}
	#endregion
}
