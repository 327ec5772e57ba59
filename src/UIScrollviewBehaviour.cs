/*
 * On non-mobile platforms, clamps the required ScrollRect's movement at Start and raises its
 * scroll sensitivity to 80.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class UIScrollviewBehaviour : MonoBehaviour {

	// Use this for initialization
	void Start () 
	{
		if(!Application.isMobilePlatform) 
		{
			ScrollRect r = GetComponent<ScrollRect>();

			r.movementType = ScrollRect.MovementType.Clamped;
			r.scrollSensitivity = 80;
		}
	}

}
