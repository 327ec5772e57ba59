/*
 * Shows one stamp per couple slot on a residents permit, coloured by whether the slot is locked,
 * open or filled, and animates a single slot unlocking.
 */
using DarkTonic.MasterAudio;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIResidentsPermit : MonoBehaviour
{
	public Image[] stampImageArray;

	public Image[] lockImageArray;

	public UIResidentsPermit()
	{
	}

	public void Populate()
	{
		this.Populate(GameWorld.GameState.player.progression.maxCouples);
	}

	public void Populate(int couples)
	{
		SceneToolbox.SetActive(base.gameObject, true);
		Color black = Color.black;
		Color lockedColor = black;
		lockedColor.a = 0.5f;
		int maxCouples = couples;
		int coupleCount = GameWorld.GameState.couples.Count;
		// With 5 slots, a limit of 3 and 1 couple, slot 0 is white, slots 1 and 2 are black, and
		// slots 3 and 4 are half-transparent black with locks; lockImageArray needs at least as
		// many entries as stampImageArray.
		for (int i = 0; i < this.stampImageArray.Length; i++)
		{
			SceneToolbox.SetActive(this.lockImageArray[i].gameObject, (i >= maxCouples ? true : false));
			if (i >= maxCouples)
			{
				this.stampImageArray[i].color = lockedColor;
			}
			else if (i >= coupleCount)
			{
				this.stampImageArray[i].color = black;
			}
			else
			{
				this.stampImageArray[i].color = Color.white;
			}
		}
	}

	public IEnumerator UnlockAnimationCoroutine(int index)
	{
		Color black = Color.black;
		Color lockedColor = black;
		lockedColor.a = 0.5f;
		SceneToolbox.SetActive(this.lockImageArray[index].gameObject, true);
		Image stamp = this.stampImageArray[index];
		stamp.color = lockedColor;
		LTDescr tween = LeanTween.scale(stamp.gameObject, new Vector3(1.25f, 1.25f), 0.25f);
		MasterAudio.PlaySoundAndForget("new_unlock_popup_small", 1f, null, 0f, null);
		// After the 0.25 s grow, the locked look is held for 0.5 s more; the open black stamp then
		// shows for 1 s before shrinking back, about 2 s in total.
		yield return new WaitForSeconds(tween.time + 0.5f);
		SceneToolbox.SetActive(this.lockImageArray[index].gameObject, false);
		stamp.color = black;
		MasterAudio.PlaySoundAndForget("gui_attributes_change", 1f, null, 0f, null);
		yield return new WaitForSeconds(1f);
		tween = LeanTween.scale(stamp.gameObject, new Vector3(1f, 1f), 0.25f);
		yield return new WaitForSeconds(tween.time);
	}
}
