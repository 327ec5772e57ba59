/*
 * Turns pointer drags on the wheel into rotation and a final spin. While the pointer stays between
 * the cancel and release radii around the wheel's centre, each drag event rotates pivot by the
 * angle swept. It also records drag speed and angular velocity in five-slot histories. Crossing
 * the outer radius or lifting the pointer calls CheckAndDoSpin, which converts drag speed into a
 * SpinWheel velocity signed by a vote over the angular history. Moving inside the inner radius
 * cancels the drag.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class WheelOfFortuneWheel : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler 
{
    public WheelOfFortune wheel;
    public RectTransform pivot;

    private float angularVelocity;
    private float dragSpeed;
    /// <summary>
    /// Newest value is at index 0.
    /// </summary>
    private float[] dragSpeedPrevFrames = new float[5];
    /// <summary>
    /// Slots holding int.MinValue count as empty.
    /// </summary>
    private float[] angularVelocityPrevFrames = new float[5];
    private int framesWithoutDragging = 0;
    private Vector3 currentTouchPos;
    private Vector3 lastTouchPos;
    private bool isDragging;

    private const int maxDragSpeed = 20;
    private const float minDragSpeed = 8.5f;
    private const float minDragSpeedToRegister = 1.5f;
    private const float dragSpeedToWheelVelocity = 60;
    private const float distanceFromCenterBeforeRelease = 2.0f;
    private const float distanceFromCenterBeforeCancel = 0.4f;

    //=========================================================================================
    
    public bool IsDragging
    {
        get { return isDragging; }
    }

    private void Update()
    {
        // Reset to 0 by each drag step, so the histories are cleared after more than five frames
        // without dragging.
        framesWithoutDragging++;

        if(framesWithoutDragging > 5)
        {
            ResetDragSpeedAndAngularVelPrevFrames();
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        ResetDragSpeedAndAngularVelPrevFrames();
        currentTouchPos = GetTouchPosition(eventData);
        lastTouchPos = currentTouchPos;
    }
    
    public void OnPointerUp(PointerEventData eventData)
    {
        if(isDragging)
        {
            CheckAndDoSpin();
        }
    }
    
    void IDragHandler.OnDrag(PointerEventData pointerData)
    {
        currentTouchPos = GetTouchPosition(pointerData);

        // A drag can only start while the pointer is over this object; once started, it continues
        // even after the pointer leaves.
        if(pointerData.pointerCurrentRaycast.gameObject == gameObject || isDragging)
        {
            if(!isDragging)
            {
                ResetDragSpeedAndAngularVelPrevFrames();
                lastTouchPos = currentTouchPos;
                isDragging = true;
            }

            float distance = Vector3.Distance(currentTouchPos, transform.position);
            if(distance > distanceFromCenterBeforeRelease)
            {
                CheckAndDoSpin();
            }
            else if(distance < distanceFromCenterBeforeCancel)
            {
                isDragging = false;
            }
            else
            {
                // The previous frame's speed is pushed into the history before the new one is
                // computed, so slot 0 lags one frame behind dragSpeed.
                UpdateDragSpeedPrevFrames(dragSpeed);
                dragSpeed = Vector3.Distance(currentTouchPos, lastTouchPos) / Time.deltaTime;

                Vector3 v0 = (currentTouchPos - transform.position).normalized;
                Vector3 v1 = (lastTouchPos - transform.position).normalized;

                // Clamp01 keeps Acos's input valid; a negative dot is treated as 0, so one event
                // can sweep at most 90 degrees.
                float angle = Mathf.Acos(Mathf.Clamp01(Vector3.Dot(v0, v1)));
                // The sign of the cross product along the wheel's forward axis gives the turning
                // direction; a positive value flips the angle negative.
                float sign = Vector3.Dot(transform.rotation * Vector3.forward, Vector3.Cross(v0, v1));
            
                if(sign > 0)
                {
                    angle = -angle;
                }

                // Sweeping 3 degrees in a 0.02 s frame gives 150 deg/s, and rotating by 150 × 0.02
                // turns pivot by exactly the swept 3 degrees.
                angularVelocity = (angle * Mathf.Rad2Deg) / Time.deltaTime;
                UpdateAngularVelocityPrevFrames(angularVelocity);

                pivot.Rotate(0, 0, angularVelocity * Time.deltaTime);

                framesWithoutDragging = 0;

                // Reports Clockwise only when fewer than half of the recorded angular velocities
                // are negative.
                wheel.UpdateNudgeSegmentDirection(GetSignFromPrevAngularVelocity() > 0 ? WheelOfFortune.Direction.Clockwise : WheelOfFortune.Direction.Counter_Clockwise);
            }
        }

        lastTouchPos = currentTouchPos;
    }

    private Vector3 GetTouchPosition(PointerEventData pointerData)
    {
        Vector3 position = pointerData.pointerCurrentRaycast.screenPosition;
        position = pointerData.pressEventCamera.ScreenToWorldPoint(position);
        // z is zeroed so that distances to the wheel centre are measured in the screen plane.
        position.z = 0;
        return position;
    }

    private void CheckAndDoSpin()
    {
        isDragging = false;

        if(dragSpeed > minDragSpeedToRegister) 
        {
            // Examples: a drag speed of 30 clamps to 20, giving a wheel velocity of ±1200; a speed
            // of 3 is raised to 8.5, giving ±510.
            wheel.SpinWheel(Mathf.Clamp(dragSpeed, minDragSpeed, maxDragSpeed) * GetSignFromPrevAngularVelocity() * dragSpeedToWheelVelocity);
        }
        else
        {
            //If user held his finger on the wheel for a while we still want to register it - other we get stuck.
            for(int i = 0; i < dragSpeedPrevFrames.Length; i++) 
            {
                // Scans from the newest slot; if no slot exceeds 1.5, no spin is started.
                if(dragSpeedPrevFrames[i] > minDragSpeedToRegister) 
                {
                    wheel.SpinWheel(Mathf.Clamp(dragSpeedPrevFrames[i], minDragSpeed, maxDragSpeed) * GetSignFromPrevAngularVelocity() * dragSpeedToWheelVelocity);
                    break;
                }
            }
        }
    }

    private void UpdateDragSpeedPrevFrames(float newDragSpeed)
    {
        for(int i = dragSpeedPrevFrames.Length - 1; i >= 1; i--)
        {
            dragSpeedPrevFrames[i] = dragSpeedPrevFrames[i - 1];
        }

        dragSpeedPrevFrames[0] = newDragSpeed;
    }

    private void UpdateAngularVelocityPrevFrames(float newAngularVelocity)
    {
        for(int i = angularVelocityPrevFrames.Length - 1; i >= 1; i--)
        {
            angularVelocityPrevFrames[i] = angularVelocityPrevFrames[i - 1];
        }

        angularVelocityPrevFrames[0] = newAngularVelocity;
    }

    private int GetSignFromPrevAngularVelocity()
    {
        int negativeCount = 0;
        int defaultCount = 0;

        for(int i = 0; i < angularVelocityPrevFrames.Length; i++)
        {
            // Empty slots are skipped, so only frames actually recorded take part in the vote.
            if(angularVelocityPrevFrames[i] > int.MinValue)
            {
                ++defaultCount;
                if(angularVelocityPrevFrames[i] < 0)
                {
                    ++negativeCount;
                }
            }
        }

        // Ties go negative: 2 negatives out of 4 gives -1. An empty history gives 0 >= 0, which
        // also returns -1.
        if(negativeCount >= defaultCount / 2.0f)
        {
            return -1;
        }

        return 1;
    }

    private void ResetDragSpeedAndAngularVelPrevFrames()
    {
        // dragSpeed is cleared too, so a new press cannot reuse the previous gesture's speed.
        dragSpeed = 0;

        for(int i = 0; i < dragSpeedPrevFrames.Length; i++)
        {
            dragSpeedPrevFrames[i] = 0;
        }

        for(int i = 0; i < angularVelocityPrevFrames.Length; i++)
        {
            angularVelocityPrevFrames[i] = int.MinValue;
        }
    }
}
