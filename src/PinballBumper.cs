/*
 * On each hit the bumper jumps to 1.15 scale, tweens back over 0.05 s and shows its lit sprite for
 * 0.2 s; a new hit restarts both.
 */
using UnityEngine;
using System.Collections;

public class PinballBumper : MonoBehaviour {
	private UIImage image;

	public void Hit() {
		StopAllCoroutines();
		LeanTween.cancel(gameObject);
		transform.localScale = new Vector3(1.15f, 1.15f, 1.0f);
		LeanTween.scale(gameObject, Vector3.one, 0.05f);

		if(image == null) {
			image = GetComponent<UIImage>();
		}
		StartCoroutine(HitCoroutine());
	}

	IEnumerator HitCoroutine() {
		image.ChangeSprite("bumper_lit");
		image.SetNativeSize();
		yield return new WaitForSeconds(0.2f);
		image.ChangeSprite("bumper");
		image.SetNativeSize();
	}
}
