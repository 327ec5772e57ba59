/*
 * Drives a drag-down lever on a fixed vertical track. Dragging moves it and grows its scale, and
 * pulling it past minPositionY starts the fruit machine's spin and plays the hide animation.
 * OnPress marks the lever as held, OnDrag moves it only while canControl is set, and SpinWheels
 * clears both flags so one pull spins only once. While the lever is not held, Update springs it
 * back toward maxPositionY. ShowLever or Reset make it usable again.
 */
using UnityEngine;
using System.Collections;

public class FruitMachineLever : MonoBehaviour
{
	#region Fields

	public SceneInput sceneInput = null;
	public GameObject headObject = null;
	public FruitMachine fruitMachine = null;
	public AnimationPlayer animPlayer = null;

	public float maxScale = 1.25f;
	public float minScale = 1.0f;
	public float maxPositionY = 170.0f;
	public float minPositionY = 50.0f;
	public float springBackSpeed = 15.0f;

	private Vector3 pressedScaleChange = new Vector3(0.1f, 0.1f, 0.0f);
	private Vector3 currentTouchPos;
	private Vector3 lastTouchPos;
	/// <summary>
	/// True between OnPress(true) and OnPress(false); while it is set, Update skips the
	/// spring-back.
	/// </summary>
	private bool controllingHead = false;
	/// <summary>
	/// Cleared by SpinWheels and restored by Reset, or 0.75 seconds after ShowLever; OnDrag ignores
	/// input while it is false.
	/// </summary>
	private bool canControl = true;

	private bool pcSpin;

	#endregion // Fields

	#region Unity

	private void Update()
	{
		if (!controllingHead)
		{
			Vector3 headPos = headObject.transform.localPosition;
			if (headPos.y < maxPositionY)
			{
				// At the default 15 units per second, a lever left at minPositionY (50) takes
				// about eight seconds to climb back to 170.
				Vector3 springAdjust = new Vector3(0.0f, springBackSpeed * Time.deltaTime, 0.0f);
				transform.localPosition += springAdjust;

				// Scale follows height: y 170 gives 1.0, y 50 gives maxScale 1.25, and y 110 gives
				// 1.125.
				float posLerp = Mathf.InverseLerp(maxPositionY, minPositionY, transform.localPosition.y);
				float newScale = Mathf.Lerp(1.0f, maxScale, posLerp);
				transform.localScale = new Vector3(newScale, newScale, 1.0f);
			}
		}

		var curPos = transform.localPosition;
		// Caps the height if the spring-back step or a drag overshoots the top.
		if (curPos.y > maxPositionY)
		{
			transform.localPosition = new Vector3(transform.localPosition.x,
													maxPositionY,
													0.0f);
		}
	}

	#endregion // Unity

	#region Public Methods

	public void Reset()
	{
		transform.localScale = Vector3.one;
        transform.parent.localScale = Vector3.one;
		transform.localPosition = new Vector3(15.0f, maxPositionY, 1.0f);
        canControl = true;
        pcSpin = false;
        this.GetComponent<Collider>().enabled = true;
    }

	public void OnPress(bool down)
	{
		controllingHead = down;

		// Added on press and removed on release, so the grab enlargement never accumulates.
		if (down)
			transform.localScale += pressedScaleChange;
		else
			transform.localScale -= pressedScaleChange;
	}

	public void ShowLever()
	{
        pcSpin = false;
        animPlayer.Play ("gameshowFruitMachineLever", AnimationDirection.Reverse);
        StartCoroutine(ReenableInputAfterDelayCoroutine(0.75f));
    }
    #endregion // Public Methods

    #region Drag

    public void OnDrag()
    {
        if (canControl)
        {
            currentTouchPos = new Vector3(sceneInput.lastMousePosition.x, sceneInput.lastMousePosition.y, 0.0f);
            currentTouchPos = sceneInput.Camera.ScreenToWorldPoint(currentTouchPos);
            transform.position = currentTouchPos;

            // x is pinned to 15 and z to 0, so only y follows the touch.
            float posX = 15.0f;
            float posY = transform.localPosition.y;
            if (posY < minPositionY)
            {
                posY = minPositionY;

                // SpinWheels disables input, so later drag events in the same gesture cannot spin
                // again.
                SpinWheels();
                HideLever();
            }
            transform.localPosition = new Vector3(posX, posY, 0.0f);

            float posLerp = Mathf.InverseLerp(maxPositionY, minPositionY, transform.localPosition.y);
            float newScale = Mathf.Lerp(1.0f, maxScale, posLerp);
			// pressedScaleChange is added back because the lever is still held while dragging.
			transform.localScale = new Vector3(newScale, newScale, 1.0f) + pressedScaleChange;
        }
    }

    IEnumerator HideLeverAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);

        HideLever();
    }

    IEnumerator ReenableInputAfterDelayCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);

        SetInputEnabled(true);
    }
    public void HideLever()
    {
        animPlayer.Play("gameshowFruitMachineLever");
    }

    #endregion Drag

    void SpinWheels()
    {
        SetInputEnabled(false);
        fruitMachine.SpinWheels ();
		// Clears the held flag so Update's spring-back can run again.
		controllingHead = false;
	}

	void SetInputEnabled(bool enabled)
	{
		this.GetComponent<Collider>().enabled = enabled;
		canControl = enabled;
    }
}
