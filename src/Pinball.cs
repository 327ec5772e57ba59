/*
 * Passes the other collider of every trigger entry and collision to onBallEnteredTrigger, and
 * resets the ball image's rotation each frame so it stays upright.
 */
using UnityEngine;

public class Pinball : MonoBehaviour {
	public Rigidbody2D rigidbody;
	public System.Action<Collider2D> onBallEnteredTrigger;
	public Transform imageTrans;
	private float previousSpeed;

	void Awake() {
		rigidbody = GetComponent<Rigidbody2D>();
	}
	
	void Update() {
		imageTrans.rotation = Quaternion.identity;
	}

	public void OnTriggerEnter2D(Collider2D other) {
		if(onBallEnteredTrigger != null) {
			onBallEnteredTrigger(other);
		}
	}

	public void OnCollisionEnter2D(Collision2D col) {
		if(onBallEnteredTrigger != null) {
			onBallEnteredTrigger(col.collider);
		}
	}
}
