/*
 * Moves its object left each frame by speed times deltaTime in world space once Scroll enables it.
 * When world x drops below endPos, it returns its children and itself to the pool, unregisters
 * from the parent CreditsController and disables itself.
 */
using UnityEngine;

public class CreditsScrollItem : MonoBehaviour
{
	private float endPos;
	private float speed = 1f;
	
	public void Scroll (float speed, float endPos)
	{
		this.speed = speed;
		this.endPos = endPos;
		
		enabled = true;
	}
	
	public void Update ()
	{
		transform.position -= new Vector3 (speed * Time.deltaTime, 0f, 0f);
		
		if (transform.position.x < endPos) {
			for (int i = transform.childCount - 1; i >= 0; i--) {
				ObjectPool.Destroy (transform.GetChild (i).gameObject);
			}
			CreditsController controller = GetComponentInParent<CreditsController> ();
			controller.RemoveActiveItem (gameObject);
			ObjectPool.Destroy (gameObject);
			
			enabled = false;
		}
	}
}
