using DarkTonic.MasterAudio;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Displays the player's love juice count and pulses it when the count changes.
/// </summary>
public class UILoveJuiceOfficeInfo : MonoBehaviour
{
	public TextMeshProUGUI amountText;

	public Image animateItem;

	private Transform animateItemParent;

	private int count;

	public UILoveJuiceOfficeInfo()
	{
	}

	public void Hide()
	{
		LTDescr lTDescr = LeanTween.scale(base.gameObject, SceneToolbox.UIVec3Zero(), 0.2f);
		lTDescr.setEase(LeanTweenType.easeInBack);
	}

	public void Populate()
	{
		SceneToolbox.SetActive(base.gameObject, true);
		count = GameWorld.GameState.player.loveJuiceCount;
		this.amountText.text = count.ToString();
		// Starts at zero scale so the show tween grows it into view.
		base.transform.localScale = SceneToolbox.UIVec3Zero();
		LTDescr lTDescr = LeanTween.scale(base.gameObject, Vector3.one, 0.25f);
		lTDescr.setEase(LeanTweenType.easeOutBack);
		SceneToolbox.SetActive(this.animateItem.gameObject, false);
		// Records the original parent so ResetAnimateItem can return the item after it has been
		// moved elsewhere.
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
		bool flag = true;
		Vector3 one = Vector3.one;
		int num = loveJuiceCount;
		int num1 = num;
		// A rise bulges to 1.15 and a fall shrinks to 0.85. No change skips the animation.
		if (num > count)
		{
			one = new Vector3(1.15f, 1.15f, 1f);
		}
		else if (num1 < count)
		{
			one = new Vector3(0.85f, 0.85f, 1f);
		}
		else
		{
			flag = false;
		}
		if (flag)
		{
			GameObject gameObject = amountText.transform.parent.gameObject;
			// Resets scale before cancelling, so an interrupted pulse doesn't leave the counter
			// mid-size.
			gameObject.transform.localScale = Vector3.one;
			LeanTween.cancel(gameObject);
			LTDescr lTDescr = LeanTween.scale(gameObject, one, 0.2f);
			lTDescr.setLoopPingPong();
			lTDescr.setRepeat(2);
			lTDescr.setEase(LeanTweenType.easeOutCubic);
			MasterAudio.PlaySoundAndForget("rewards_reward_bulge", 1f, null, 0f, null);
		}
		// Stored after comparison so the next call compares against this value.
		count = loveJuiceCount;
	}
}
