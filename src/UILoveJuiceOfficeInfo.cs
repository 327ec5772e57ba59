/*
 * Shows the player's love juice count in a small panel that pops in on Populate and shrinks away
 * on Hide. UpdateCount compares the current count with the one last shown, and when it changed it
 * pulses the counter up or down with a sound. The panel also holds an item image that other code
 * can move and tint. ResetAnimateItem puts it back under the parent recorded by Populate, so
 * Populate must run first.
 */
using DarkTonic.MasterAudio;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UILoveJuiceOfficeInfo : MonoBehaviour
{
	public TextMeshProUGUI amountText;

	public Image animateItem;

	private Transform animateItemParent;

	/// <summary>
	/// Count last displayed; UpdateCount uses it as the baseline for choosing the pulse direction.
	/// </summary>
	private int count;

	public UILoveJuiceOfficeInfo()
	{
	}

	public void Hide()
	{
		// Only scales to zero; the object stays active.
		LTDescr tween = LeanTween.scale(base.gameObject, SceneToolbox.UIVec3Zero(), 0.2f);
		tween.setEase(LeanTweenType.easeInBack);
	}

	public void Populate()
	{
		SceneToolbox.SetActive(base.gameObject, true);
		count = GameWorld.GameState.player.loveJuiceCount;
		this.amountText.text = count.ToString();
		base.transform.localScale = SceneToolbox.UIVec3Zero();
		LTDescr tween = LeanTween.scale(base.gameObject, Vector3.one, 0.25f);
		tween.setEase(LeanTweenType.easeOutBack);
		SceneToolbox.SetActive(this.animateItem.gameObject, false);
		this.animateItemParent = this.animateItem.transform.parent;
	}

	public void ResetAnimateItem()
	{
		SceneToolbox.SetParent(this.animateItem.gameObject, this.animateItemParent.gameObject, false);
		this.animateItem.color = Color.white;
		this.animateItem.transform.localPosition = Vector3.zero;
		this.animateItem.transform.localScale = Vector3.one;
		this.animateItem.transform.rotation = Quaternion.identity;
		SceneToolbox.SetActive(this.animateItem.gameObject, false);
	}

	public void UpdateCount()
	{
		int loveJuiceCount = GameWorld.GameState.player.loveJuiceCount;
		amountText.text = loveJuiceCount.ToString();
		bool countChanged = true;
		Vector3 pulseScale = Vector3.one;
		// A rise grows the counter to 1.15, a drop shrinks it to 0.85, and an unchanged count
		// skips the pulse and sound.
		if (loveJuiceCount > count)
		{
			pulseScale = new Vector3(1.15f, 1.15f, 1f);
		}
		else if (loveJuiceCount < count)
		{
			pulseScale = new Vector3(0.85f, 0.85f, 1f);
		}
		else
		{
			countChanged = false;
		}
		if (countChanged)
		{
			GameObject counterObject = amountText.transform.parent.gameObject;
			// Resetting scale and cancelling running tweens first keeps quick repeated updates
			// from stacking pulses.
			counterObject.transform.localScale = Vector3.one;
			LeanTween.cancel(counterObject);
			LTDescr tween = LeanTween.scale(counterObject, pulseScale, 0.2f);
			tween.setLoopPingPong();
			tween.setRepeat(2);
			tween.setEase(LeanTweenType.easeOutCubic);
			MasterAudio.PlaySoundAndForget("rewards_reward_bulge", 1f, null, 0f, null);
		}
		count = loveJuiceCount;
	}
}
