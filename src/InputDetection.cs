/*
 * Tracks pointer input on this UI graphic: a press sets the down flag and a release clears it, and
 * press, release and drag each record the screen position. The required Image lets the event
 * system hit this object.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class InputDetection : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler {

	private bool down;
	private Vector3 position = new Vector3(0.0f, 0.0f, 0.0f);
	
	public void OnPointerDown(PointerEventData eventData)
	{
		down = true;
		position = new Vector3(eventData.position.x, eventData.position.y, 0.0f);
	}
	
	public void OnPointerUp(PointerEventData eventData)
	{
		down = false;
		position = new Vector3(eventData.position.x, eventData.position.y, 0.0f);
	}

	public void OnDrag(PointerEventData eventData)
	{
		position = new Vector3(eventData.position.x, eventData.position.y, 0.0f);
	}
	
	public bool GetDownState()
	{
		return down;
	}

	public Vector3 GetPosition()
	{
		return position;
	}

}
