/*
 * Makes an arrow pointer follow a peg it touches while the wheel spins, then swing back to its
 * rest angle. OnTriggerEnter2D records the peg and reads the spin direction from
 * wheel.SpinVelocity. Update makes that peg active once it has crossed the arrow's x position in
 * the spin direction, then tilts the arrow toward it. It lets go once the peg is farther than
 * maxAttachDistance from the base point captured in Reset. After release, MoveBackToCenter rotates
 * the arrow until it crosses its zero angle. colliderStartBottom is set only in Reset, so it stays
 * at the origin until Reset has run.
 */
using UnityEngine;

public class WheelOfFortuneArrow : MonoBehaviour 
{	
    public enum MoveDirection
    {
        Left = 0,
        Right
    }

    /// <summary>
    /// Invoked at the moment the arrow releases a peg, once for each peg released.
    /// </summary>
    public System.Action onMovedPastPeg;
    
    private float acceleration = startAcceleration;
    private const float startAcceleration = 2.0f;
    private const float friction = 0.25f;
    /// <summary>
    /// World-space distance from the active peg to colliderStartBottom beyond which the arrow lets
    /// go of the peg.
    /// </summary>
    private const float maxAttachDistance = 0.3f;

    public WheelOfFortune wheel;
    
    private bool collidingWithPeg = false;
    private GameObject lastPegCollided = null;
    private GameObject activePegCollided = null;
    private bool moving = false;
    private float velocity = 0.0f;
    private MoveDirection moveDirection = MoveDirection.Right;
    /// <summary>
    /// Counts how many times the swing-back has crossed the zero angle; one crossing ends the
    /// motion.
    /// </summary>
    private int timesPastCenterPoint = 0;
    private Vector3 colliderStartBottom = Vector3.zero;
    private WheelOfFortune.Direction spinDirection = WheelOfFortune.Direction.Unknown;

    public bool IsMoving
    {
        get { return moving; }
    }

    public void Reset()
    {
        transform.eulerAngles = new Vector3(0, 0, 0);
        moving = false;
        spinDirection = WheelOfFortune.Direction.Unknown;

        lastPegCollided = null;
        activePegCollided = null;
        
		velocity = 0.0f;
        acceleration = startAcceleration;
        timesPastCenterPoint = 0;

        // The rotation is zeroed just above, so the bottom point is taken with the arrow untilted
        // and serves as the fixed reference for release distance.
        colliderStartBottom = new Vector3(transform.position.x, GetComponent<Collider2D>().bounds.min.y, transform.position.z);
    }

    private void Update()
    {
        // A touched peg is only recorded at first; it becomes active, and the click plays, once
        // its x has passed the arrow's x. For a clockwise spin the peg must be to the right, for
        // counter-clockwise to the left. With an Unknown direction no peg is ever activated.
        if(lastPegCollided != null && activePegCollided == null)
        {
            if(spinDirection == WheelOfFortune.Direction.Clockwise)
            {
                if(lastPegCollided.transform.position.x > transform.position.x)
                {
                    activePegCollided = lastPegCollided;
                    PlayPegCollideAudio();
                }
            }
            else if(spinDirection == WheelOfFortune.Direction.Counter_Clockwise)
            {
                if(lastPegCollided.transform.position.x < transform.position.x)
                {
                    activePegCollided = lastPegCollided;
                    PlayPegCollideAudio();
                }
            }
        }
		
        if(activePegCollided != null)
        {
            float distance = Vector3.Distance(activePegCollided.transform.position, colliderStartBottom);

            // Release clears both peg fields so the next trigger starts fresh. The swing-back
            // direction and acceleration sign are set against the spin, so a clockwise spin swings
            // Left with negative acceleration.
            if(distance > maxAttachDistance)
            {
                activePegCollided = null;
                lastPegCollided = null;
                moving = true;
                
                if(spinDirection == WheelOfFortune.Direction.Clockwise)
                {
                    moveDirection = MoveDirection.Left;
                    acceleration = -startAcceleration;
                }
                else if(spinDirection == WheelOfFortune.Direction.Counter_Clockwise)
                {
                    moveDirection = MoveDirection.Right;
                    acceleration = startAcceleration;
                }
				
                if(onMovedPastPeg != null)
                {
                    onMovedPastPeg();
                }
            }
            else
            {
                // Atan2(dx, -dy) is zero when the peg lies straight below the arrow's pivot. A peg
                // level with the pivot and to its right (dx > 0, dy = 0) gives 90 degrees, tilting
                // the arrow toward it.
                float angle = Mathf.Atan2(activePegCollided.transform.position.x - transform.position.x, -(activePegCollided.transform.position.y - transform.position.y));
                transform.eulerAngles = new Vector3(0, 0, angle * Mathf.Rad2Deg);
            }
        }
        else
        {
            if(moving)
            {
                MoveBackToCenter();
            }
        }

        // Mirrors whether a peg is active this frame, for IsCollingWithPeg.
        collidingWithPeg = (activePegCollided != null);
    }

    private void MoveBackToCenter()
    {
        if(moveDirection == MoveDirection.Left)
        {
            // eulerAngles.z is reported in [0, 360). Rotating Left, which is negative, wraps past
            // zero into (180, 360), so landing there marks crossing the centre. An angle of
            // exactly 0 does not count.
            if(transform.eulerAngles.z > 180.0f && transform.eulerAngles.z < 360.0f)
            {
                velocity *= friction;
                acceleration *= -1;
                ++timesPastCenterPoint;
                moveDirection = MoveDirection.Right;
            }
        }
        else if(moveDirection == MoveDirection.Right)
        {
            if(transform.eulerAngles.z > 0.0f && transform.eulerAngles.z < 180.0f)
            {
                velocity *= friction;
                acceleration *= -1;
                ++timesPastCenterPoint;
                moveDirection = MoveDirection.Left;
            }
        }
		
        // With a threshold of one, the first crossing ends the swing: velocity is cleared, the
        // angle is snapped to 0 and the counter is reset for the next release.
        if(timesPastCenterPoint >= 1)
        {
            moving = false;
            velocity = 0.0f;
            transform.eulerAngles = new Vector3(0, 0, 0);
            timesPastCenterPoint = 0;
        }
        else
        {
            // Velocity grows by acceleration each frame without deltaTime scaling, while rotation
            // is scaled. Starting from 0 with acceleration 2, velocity is 2, 4, 6 deg/s over three
            // frames.
            velocity += acceleration;
            transform.Rotate(0, 0, velocity * Time.deltaTime);
        }
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        // A SpinVelocity of exactly zero leaves spinDirection as it was, which is Unknown after
        // Reset.
        if (wheel.SpinVelocity < 0) {
            spinDirection = WheelOfFortune.Direction.Clockwise;
        }
        else if (wheel.SpinVelocity > 0) {
            spinDirection = WheelOfFortune.Direction.Counter_Clockwise;
        }

        lastPegCollided = collider.gameObject;
        // Stops any swing-back in progress so the arrow can follow the new peg.
        moving = false;
    }

    public bool IsCollingWithPeg()
    {
        return collidingWithPeg;
    }

    private void PlayPegCollideAudio()
    {
        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("gui_wheel_misfortune_rotate_click");
    }
}
