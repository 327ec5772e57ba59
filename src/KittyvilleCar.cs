/*
 * Drives one car sprite along a grid path in the iso world, easing in and out of corners, fading
 * in at the start and fading out at the end. A caller runs Init, then SetMovementPath, then calls
 * UpdatePosition every frame until it returns true. Within each update, a shared countdown in
 * timer holds the car before and after travel. The isTransitioning flag blocks movement while a
 * fade tween runs. The logical position is kept apart from the drawn position, which adds a
 * per-facing sprite offset. SetFacing and SetPosition must stay paired so that this offset follows
 * the current facing.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class KittyvilleCar : MonoBehaviour {

	/// <summary>
	/// The last drive sound started; it is kept so it can be stopped before a new one plays or
	/// faded out on arrival.
	/// </summary>
	PlaySoundResult moveSound;

	public int characterID;

	private IsoTools.IsoObject isoObject;
	public MapFacing facing = MapFacing.Unknown;
	public Vector2 position = Vector2.zero;
	/// <summary>
	/// Ordered grid nodes to visit; currentRouteIndex points at the node being driven towards.
	/// </summary>
	private BetterList<IntVector2> movementPath = new BetterList<IntVector2>();

	public float topMoveSpeed = 3f;
	private float moveSpeed = 2f;
	public float acceleration = 2f;
	private Vector2 moveVec = Vector2.zero;

	public float pauseBeforeAndAfterTravel = 1f;
	private int currentRouteIndex;

	/// <summary>
	/// Drawn offset added to position; it is eased towards targetOffset, which comes from the
	/// current facing's definition.
	/// </summary>
	private Vector2 offset = Vector2.zero;
	private Vector2 targetOffset = Vector2.zero;

	/// <summary>
	/// Countdown that holds the car still; it is set to the pause plus the start delay before
	/// travel and to the pause alone after arrival.
	/// </summary>
	private float timer;
	/// <summary>
	/// Mirrors the last alpha given to the sprites, so 0 means the car is hidden.
	/// </summary>
	private float alpha;
	public float startDelay;

	private float topSpeedVariation;
	/// <summary>
	/// Per-car top speed, for example 3 + 0.4 = 3.4 when Init passes a variation of 0.4.
	/// </summary>
	public float actualTopMoveSpeed {
		get { 
			return topMoveSpeed + topSpeedVariation; 
		}
	}

	private float timeRunning;

	public bool debug;

	[SerializeField]
	private KittyvilleCarDefinition facingSW;
	[SerializeField]
	private KittyvilleCarDefinition facingSE;
	[SerializeField]
	private KittyvilleCarDefinition facingNW;
	[SerializeField]
	private KittyvilleCarDefinition facingNE;
	public SpriteRenderer colorSR;
	public SpriteRenderer shadowSR;
	public SpriteRenderer lightsSR;
	public SpriteRenderer wheelsSR;
	public SpriteRenderer windowsSR;
	public SpriteRenderer[] beams;
	public Transform spriteParent;

	private bool isTransitioning;

	public GameObject carBodyObject;

	/// <summary>
	/// Throws if the path is empty, since it indexes the list directly.
	/// </summary>
	public IntVector2 nextTargetPosition {
		get {
			return movementPath [currentRouteIndex];
		}
	}

	/// <summary>
	/// At the first node it uses the current position towards node 1; later it uses the segment
	/// that ends at the current target. With no path it keeps the current facing.
	/// </summary>
	public MapFacing nextFacingDirection {
		get {
			var nextDir = facing;
			if (movementPath.size > 0) {
				if (currentRouteIndex > 0) {
					nextDir = GetFacingForMovement (movementPath [currentRouteIndex - 1], movementPath [currentRouteIndex]);
				} else {
					nextDir = GetFacingForMovement (position, movementPath [currentRouteIndex + 1]);
				}
			}
			return nextDir;
		}
	}

	/// <summary>
	/// Only changes with more than two nodes. It gives the direction of the segment leaving the
	/// current target, or the last segment once the index sits on the final node.
	/// </summary>
	public MapFacing upcomingFacingDirection {
		get {
			var nextDir = facing;
			if (movementPath.size > 2) {
				if (currentRouteIndex + 1 <= movementPath.size - 1) {
					nextDir = GetFacingForMovement (movementPath [currentRouteIndex], movementPath [currentRouteIndex + 1]);
				} else {
					nextDir = GetFacingForMovement (movementPath [currentRouteIndex - 1], movementPath [currentRouteIndex]);
				}
			}
			return nextDir;
		}
	}

	/// <summary>
	/// True only after arrival, once the path has been cleared and the fade-out has brought alpha
	/// back to 0.
	/// </summary>
	public bool hasFinished {
		get {
			if (movementPath.size == 0 && Mathf.Approximately (alpha, 0)) {
				return true;
			} else {
				return false;
			}
		}
	}

	/// <summary>
	/// timeRunning grows from the first update, even during the start delay, so this becomes true
	/// before the car moves.
	/// </summary>
	public bool hasStarted {
		get {
			return (timeRunning > 0);
		}
	}

	public GameObject smokePFXPrefab;
	public GameObject disappearSpritePFXPrefab;

	private bool lightsOn;
	private float lightsTimer;

	// Use this for initialization
	void Awake () {
		isoObject = GetComponent<IsoTools.IsoObject>();
		// Seeds the logical position from where the iso object was placed in the scene.
		position = isoObject.position;
	}

	// Use this for initialization
	void Start () {
		// A car never given a facing still needs sprites assigned, so it defaults to south-east.
		if(facing == MapFacing.Unknown) SetFacing(MapFacing.SouthEast);
	}

	public void Init (int characterID, float startDelay, float topSpeedVariation) {
		var character = GameWorld.GameState.GetCharacterByID(characterID);
		if (character != null) {
			// The car body takes the character's favourite colour; an unknown id only logs and
			// leaves the colour as it was.
			colorSR.color = CharacterPersonalityHelper.GetFavouriteColor (character);
		} else {
			Debug.LogError ("Unable to find character with id " + characterID);
		}
		this.characterID = characterID;
		this.startDelay = startDelay;
		this.topSpeedVariation = topSpeedVariation;
	}

	/// <summary>
	/// Needs at least two nodes, because node 1 is read to pick the facing and the start offset. It
	/// snaps the car onto node 0 and leaves it hidden with zero speed. The countdown is armed so
	/// that the first updates only wait.
	/// </summary>
	public void SetMovementPath(BetterList<IntVector2> path) {
		movementPath = path;
		currentRouteIndex = 0;

		SetPosition (movementPath [currentRouteIndex], true);
		// Facing must be set before the second SetPosition, because snapping takes targetOffset
		// from the facing's definition.
		SetFacing(nextFacingDirection);

		Vector2 startOffset = GetPointOffsetForFacing (facing, GetFacingForMovement (movementPath [0], movementPath [1]));
		offset = startOffset;
		SetPosition (movementPath [currentRouteIndex], true);

		for (var i = 1; i < movementPath.size; i++) {
			GameMap.DrawLine (movementPath [i - 1], movementPath [i], Color.yellow);
		}

		// For example, a pause of 1 and a start delay of 0.5 hold the car for 1.5 seconds of
		// scaled time.
		timer = pauseBeforeAndAfterTravel + startDelay;
		moveSpeed = 0;

		alpha = 0;
		SetAlpha (alpha);

		timeRunning = 0f;
	}

	void TransitionComplete() {
		isTransitioning = false;
	}

	/// <summary>
	/// Picks the facing from the larger axis of the move. For example, (0,0) to (3,1) has x
	/// dominant and positive, so it gives NorthEast. Equal axes, including no movement, fall to the
	/// y branch, and a non-negative y gives NorthWest.
	/// </summary>
	MapFacing GetFacingForMovement(Vector2 pos1, Vector2 pos2) {
		var facing = MapFacing.NorthWest;
		Vector2 diff = pos2 - pos1;
		if(Mathf.Abs (diff.x) > Mathf.Abs(diff.y)) {
			if(diff.x < 0) { 
				facing = MapFacing.SouthWest;
			} else {
				facing = MapFacing.NorthEast;
			}
		} else {
			if(diff.y < 0) { 
				facing = MapFacing.SouthEast;
			} else {
				facing = MapFacing.NorthWest;
			}
		}
		return facing;
	}

	/// <summary>
	/// Returns a 0.15 nudge along one axis for each of the eight quarter turns, so the car cuts the
	/// corner slightly. Going straight or reversing matches no case and returns zero.
	/// </summary>
	Vector2 GetPointOffsetForFacing(MapFacing facing, MapFacing nextFacing) {
		Vector2 offset = Vector2.zero;

		float offsetDistance = 0.15f;

		if (facing == MapFacing.NorthWest && nextFacing == MapFacing.NorthEast) {
			offset.y = offsetDistance;
		} else if (facing == MapFacing.NorthEast && nextFacing == MapFacing.SouthEast) {
			offset.x = offsetDistance;
		} else if (facing == MapFacing.SouthEast && nextFacing == MapFacing.SouthWest) {
			offset.y = -offsetDistance;
		} else if (facing == MapFacing.SouthWest && nextFacing == MapFacing.NorthWest) {
			offset.x = -offsetDistance;
		} else if (facing == MapFacing.SouthWest && nextFacing == MapFacing.SouthEast) {
			offset.x = offsetDistance;
		} else if (facing == MapFacing.SouthEast && nextFacing == MapFacing.NorthEast) {
			offset.y = offsetDistance;
		} else if (facing == MapFacing.NorthEast && nextFacing == MapFacing.NorthWest) {
			offset.x = -offsetDistance;
		} else if (facing == MapFacing.NorthWest && nextFacing == MapFacing.SouthWest) {
			offset.y = -offsetDistance;
		}

		return offset;
	}

	/// <summary>
	/// Straight-line guess of where the car will be, using the current heading and speed without
	/// corners.
	/// </summary>
	public Vector2 GetAppoximateNextPosition(float timeDelta) {
		return position + moveVec * moveSpeed * timeDelta;
	}

	/// <summary>
	/// Fades in over 1/factor seconds, with isTransitioning held until that tween completes. The
	/// body starts 0.5 up and at zero scale, then bounces down and grows. For example, factor 2
	/// gives a 0.5 s fade and a 0.25 s drop that starts after 0.125 s.
	/// </summary>
	void ShowCar(float factor) {
		isTransitioning = true;
		var t = LeanTween.value (this.gameObject, 0f, 1f, 1f / factor).setOnUpdate (SetAlpha).setOnComplete(TransitionComplete);

		carBodyObject.transform.localPosition = new Vector3 (0f, 0.5f, 0f);
		var t2 = LeanTween.moveLocalY (carBodyObject, 0f, 0.5f / factor).setEase(LeanTweenType.easeOutBounce).setDelay(0.25f / factor);

		carBodyObject.transform.localScale = Vector3.zero;
		LeanTween.scale (carBodyObject, Vector3.one, 0.5f / factor).setEase (LeanTweenType.easeOutBack);
	}

	/// <summary>
	/// Fades out four times faster than ShowCar. A particle effect is spawned at the body's centre,
	/// with playback speed scaled by the same factor.
	/// </summary>
	void HideCar(float factor) {
		isTransitioning = true;
		var t = LeanTween.value (this.gameObject, 1f, 0f, 0.25f / factor).setOnUpdate (SetAlpha).setOnComplete(TransitionComplete);

		// create tween sprite
		Vector3 position;
		position = colorSR.bounds.center;
		GameObject disappearObject = ObjectPool.Instantiate (disappearSpritePFXPrefab, position);
		var spriteParticleSystem = disappearObject.GetComponent<SpriteParticleSystem>();
		spriteParticleSystem.Stop();

		spriteParticleSystem.playbackSpeed = factor;
		spriteParticleSystem.Play();
	}

	/// <summary>
	/// Updates the position.
	/// </summary>
	/// <returns><c>true</c>, if there is no movement path left, <c>false</c> otherwise.</returns>
	/// <param name="timeDelta">Time delta.</param>
	public bool UpdatePosition (float timeDelta, float proximityFactor, float timeFactor) {
		// proximityFactor scales all simulated time, so the car's clock, countdown and movement
		// slow or speed up together.
		timeRunning += timeDelta * proximityFactor;

		lightsTimer -= timeDelta;
		lightsTimer = Mathf.Clamp (lightsTimer, 0f, 10f);

		// SetNightLightsOn zeroes lightsTimer, so the next update applies the lights state to
		// every beam.
		if (lightsTimer <= 0f) {
			for (var i = 0; i < beams.Length; i++) {
				if (lightsOn) {
					beams [i].enabled = true;
				} else {
					beams [i].enabled = false;
				}
			}
		}

		// While the countdown is non-zero nothing moves. It is clamped so it cannot exceed its
		// initial length or go negative.
		timer = Mathf.Clamp(timer - timeDelta * proximityFactor, 0f, pauseBeforeAndAfterTravel + startDelay);
		if (timer != 0) {
			return false;
		}

		timeDelta *= proximityFactor;

		if (isTransitioning) {
			return false;
		}

		// Returns true only once the countdown has expired, no fade is running and the path has
		// been cleared.
		if (movementPath.size == 0) {
			return true;
		} else {
			// A hidden car starts its fade-in here. isTransitioning was checked earlier, so this
			// frame still moves, and later frames wait for the fade.
			if (Mathf.Approximately (alpha, 0)) {
				ShowCar (timeFactor);
			}

			Vector2 offsetAtDestination = Vector2.zero;

			var nextFacing = facing;
			// A corner offset is only needed when another node follows; at the last node the car
			// aims at the node itself.
			if (currentRouteIndex < movementPath.size - 1) {
				nextFacing = GetFacingForMovement (movementPath [currentRouteIndex], movementPath [currentRouteIndex + 1]);
				offsetAtDestination = GetPointOffsetForFacing (facing, nextFacing);
			}

			var finish = false;
			Vector2 destination = movementPath [currentRouteIndex] + offsetAtDestination;
			Vector2 direction = destination - position;
			var distance = direction.magnitude;
			// Road length left to the end: the distance to the current node plus every later
			// segment, with corner offsets ignored.
			float remainingDistance = (movementPath [currentRouteIndex] - position).magnitude;
			for (var i = currentRouteIndex; i < movementPath.size - 1; i++) {
				remainingDistance += (movementPath [i + 1] - movementPath [i]).magnitude;
			}

			var curAcceleration = acceleration;
			var minMoveSpeed = 0f;
			// When the next segment turns, the car brakes at ten times its acceleration, but not
			// below half its top speed. For example, with acceleration 2 and top speed 3 it loses
			// 20 per second down to 1.5.
			if (facing != nextFacing) {
				curAcceleration = -acceleration * 10;
				minMoveSpeed = actualTopMoveSpeed * 0.5f;
			}

			var previousMoveSpeed = moveSpeed;
			if (remainingDistance > 1.5f) {
				moveSpeed = Mathf.Clamp (moveSpeed + curAcceleration * timeDelta, minMoveSpeed, actualTopMoveSpeed);
			} else {
				var ratio = remainingDistance / 1.5f;
				moveSpeed = Mathf.Clamp (actualTopMoveSpeed * ratio, actualTopMoveSpeed * 0.3f, actualTopMoveSpeed);
			}

			// Crossing a speed of 1 upwards counts as pulling away. This spawns exhaust smoke at
			// the facing's smoke point and restarts the drive sound, whose third argument is half
			// of timeFactor.
			if (previousMoveSpeed < 1 && moveSpeed > 1) {
				var facingDetails = GetFacingDefinition (facing);
				var smoke = facingDetails.smoke;
				GameObject smokeObject = ObjectPool.Instantiate (smokePFXPrefab, smoke.position, smoke.rotation, smoke);
				smokeObject.transform.localScale = Vector3.one;
				smokeObject.transform.localRotation = Quaternion.Euler (-90f, 0f, 0f);
				smokeObject.GetComponent<ParticleSystem> ().playbackSpeed = timeFactor;

				if (moveSound != null) {
					moveSound.ActingVariation.Stop ();
				}

				moveSound = MasterAudio.PlaySound ("car_drive", 1f, timeFactor / 2f);
			}

			Vector2 curPosition = position;

			// The step would pass the current destination. The unused length carries onto the
			// following segments, so corners are taken without losing distance in that frame.
			if (distance < moveSpeed * timeDelta) {
				Vector2 previousOffset = offsetAtDestination;

				if (currentRouteIndex < movementPath.size - 1) {
					// reduce time left to move
					var timeLeft = moveSpeed * timeDelta;
					timeLeft -= distance;

					currentRouteIndex++;

					var targetFacing = GetFacingForMovement (movementPath [currentRouteIndex - 1], movementPath [currentRouteIndex]);
					facing = targetFacing;
					if (currentRouteIndex < movementPath.size - 1) {
						targetFacing = GetFacingForMovement (movementPath [currentRouteIndex], movementPath [currentRouteIndex + 1]);
					}

					previousOffset = offsetAtDestination;
					offsetAtDestination = GetPointOffsetForFacing (facing, targetFacing);

					Vector2 segment = movementPath [currentRouteIndex] + offsetAtDestination - destination;

					var noRouteLeft = false;

					// Whole segments shorter than the leftover are consumed one after another.
					// Running past the last node ends the trip.
					while (segment.sqrMagnitude < timeLeft * timeLeft && !noRouteLeft) {
						timeLeft -= segment.magnitude;

						currentRouteIndex++;
						if (currentRouteIndex > movementPath.size - 1) {
							noRouteLeft = true;
						} else {
							targetFacing = GetFacingForMovement (movementPath [currentRouteIndex - 1], movementPath [currentRouteIndex]);
							facing = targetFacing;
							if (currentRouteIndex < movementPath.size - 1) {
								targetFacing = GetFacingForMovement (movementPath [currentRouteIndex], movementPath [currentRouteIndex + 1]);
							}

							previousOffset = offsetAtDestination;
							offsetAtDestination = GetPointOffsetForFacing (facing, targetFacing);

							segment = movementPath [currentRouteIndex] + offsetAtDestination - (movementPath [currentRouteIndex - 1] + offsetAtDestination);
						}
					}

					if (!noRouteLeft) {
						segment.Normalize ();
						moveVec = segment;
						segment *= timeLeft;

						// The car is placed on the new segment, measured from the previous node
						// plus that node's corner offset.
						curPosition = movementPath [currentRouteIndex - 1] + previousOffset + segment;
					} else {
						finish = true;

						// The leftover went past the end, so the car snaps to the final node and
						// the after-travel pause begins.
						currentRouteIndex = movementPath.size - 1;
						curPosition = movementPath [currentRouteIndex];

						timer = pauseBeforeAndAfterTravel;

						moveVec = Vector2.zero;
					}
				} else {
					curPosition = destination;
					finish = true;

					timer = pauseBeforeAndAfterTravel;

					moveVec = Vector2.zero;
				}
			} else {
				direction.Normalize ();
				moveVec = direction;

				direction *= moveSpeed * timeDelta;
				curPosition = position + direction;
			}

			// The drawn offset eases towards the current facing's offset faster at higher speed,
			// so the sprite does not jump on turns.
			offset = Vector2.Lerp (offset, targetOffset, timeDelta * moveSpeed);

			// Facing follows the segment being driven: previous node to target, or position to
			// node 1 while still at index 0.
			var prevRouteIndex = position;
			var nextRouteIndex = movementPath [currentRouteIndex];
			if (currentRouteIndex > 0) {
				prevRouteIndex = movementPath [currentRouteIndex - 1];
			} else {
				nextRouteIndex = movementPath [currentRouteIndex + 1];
			}
			SetFacing(GetFacingForMovement (prevRouteIndex, nextRouteIndex));

			SetPosition (curPosition);

			if (finish) {
				// Clearing the path makes a later update return true once the pause and the
				// fade-out have finished.
				movementPath.Clear ();
				HideCar (timeFactor);

				if (moveSound != null && moveSound.ActingVariation.IsPlaying) {
					moveSound.ActingVariation.FadeOutNow(0.5f);
				}
			}
		}

		return false;
	}

	void SetAlpha(SpriteRenderer sprite, float alpha) {
		Color spriteColor = sprite.color;
		spriteColor.a = alpha;
		sprite.color = spriteColor;
	}

	void SetAlpha(float alpha) {
		this.alpha = alpha;

		SetAlpha (colorSR, alpha);
		SetAlpha (shadowSR, alpha);
		SetAlpha (lightsSR, alpha);
		SetAlpha (wheelsSR, alpha);
		SetAlpha (windowsSR, alpha);

		// Beams are faded together with the body so that headlight cones never stay visible on a
		// hidden car.
		for (var i = 0; i < beams.Length; i++) {
			SetAlpha (beams [i], alpha);
		}
	}

	/// <summary>
	/// position stores the undisplaced grid point, while the iso object gets it plus the drawn
	/// offset. snapToOffset skips the easing and jumps straight to the facing's offset.
	/// </summary>
	public void SetPosition(Vector2 pos, bool snapToOffset = false) {
		var details = GetFacingDefinition (facing);
		targetOffset = details.offset;
		if (snapToOffset) {
			offset = targetOffset;
		}

		position = pos;
		isoObject.position = new Vector3 (pos.x + offset.x, pos.y + offset.y);
	}

	public void SetFacing(MapFacing facing) {
		this.facing = facing;

		var details = GetFacingDefinition (facing);
		colorSR.sprite = details.color;
		shadowSR.sprite = details.shadow;
		lightsSR.sprite = details.lights;
		wheelsSR.sprite = details.wheels;
		windowsSR.sprite = details.windows;

		for (var i = 0; i < beams.Length; i++) {
			// Only the beam object named by this facing's definition stays active; all others are
			// switched off.
			SceneToolbox.SetActive (beams [i].gameObject, beams [i].gameObject == details.beams);
		}

		// The parent's x scale comes from the definition, which lets a facing flip the sprites
		// horizontally.
		spriteParent.localScale = new Vector3(details.parentScale, 1f, 1f);

		isoObject.sizeX = details.size.x;
		isoObject.sizeY = details.size.y;

		// Re-applies the stored position so targetOffset is refreshed for the new facing.
		SetPosition (position);
	}

	KittyvilleCarDefinition GetFacingDefinition(MapFacing facing) {
		// Any facing not listed, such as Unknown, falls back to the south-west definition.
		KittyvilleCarDefinition details = facingSW;
		switch (facing) {
		case MapFacing.NorthEast:
			details = facingNE;
			break;
		case MapFacing.NorthWest:
			details = facingNW;
			break;
		case MapFacing.SouthEast:
			details = facingSE;
			break;
		case MapFacing.SouthWest:
			details = facingSW;
			break;
		}
		return details;
	}

	public void SetNightLightsOn (bool lightsOn) {
		this.lightsOn = lightsOn;
		lightsTimer = 0f;
	}
}
