/*
 * Moves one pooled car per character along road paths between map positions and slows cars that
 * are closing in on one another. MoveCharacterCarBetweenPoints reuses the character's car or
 * creates one with a start delay, gives it a road path and re-sorts the list by delay. Each frame,
 * Update steps every car one or more times depending on game speed, scales each car's speed by a
 * factor from GetTrafficControlFactor, and returns finished cars to the pool. The light state is
 * stored so that new cars match existing ones.
 */
using UnityEngine;

public class KittyvilleTraffic : MonoBehaviour
{
    public KittyvilleCar carPrefab;
    public GameObject carsParent;

    public float normalTimeFactor = 1;
    public float timeFactorWhenAdvancing = 4;

    /// <summary>
    /// Kept sorted by startDelay in MoveCharacterCarBetweenPoints; Update walks it from the end.
    /// </summary>
    private BetterList<KittyvilleCar> cars = new BetterList<KittyvilleCar>();
    /// <summary>
    /// Cars that finish during a step are collected here and removed after the step, so the list is
    /// not changed while it is being walked.
    /// </summary>
    private BetterList<KittyvilleCar> carsToRemove = new BetterList<KittyvilleCar>();

    private bool lightsShouldBeOn;
    private KittyvilleSceneRoot sceneRoot;

    private int counter;

    public void MoveCharacterCarBetweenPoints(int characterID, IntVector2 pos1, IntVector2 pos2, bool forceStartPoint = false, bool forceEndPoint = false)
    {
        var characterCar = GetCharacterCar(characterID);

        if (characterCar == null)
        {
            characterCar = ObjectPool.Instantiate(carPrefab.gameObject).GetComponent<KittyvilleCar>();
            SceneToolbox.SetParent(characterCar.gameObject, carsParent, true);

            // A new car gets a random delay in [0, 1) only if a waiting car with zero delay
            // already exists and no waiting car sits within about 0.45 of pos1; otherwise it
            // starts at once.
            float startDelay = Random.value * 1;
            bool foundNonStartedCarInSameSpot = false;
            bool foundNonStartedCar = false;
            for (int i = 0; i < cars.size; i++)
            {
                if (cars[i].hasStarted == false)
                {
                    var diff = cars[i].position - new Vector2(pos1.x, pos1.y);
                    if (diff.sqrMagnitude < 0.2f)
                    {
                        foundNonStartedCarInSameSpot = true;
                    }

                    if (Mathf.Approximately(cars[i].startDelay, 0f))
                    {
                        foundNonStartedCar = true;
                        // The scan stops at the first waiting car with zero delay, so cars after
                        // it are not checked for the same spot.
                        break;
                    }
                }
            }

            if (foundNonStartedCar == false)
            {
                startDelay = 0;
            }

            if (foundNonStartedCarInSameSpot == true)
            {
                startDelay = 0;
            }

            var randomYOffset = UnityEngine.Random.Range(-0.5f, 0.5f);
            characterCar.Init(characterID, startDelay, randomYOffset);
            this.cars.Add(characterCar);
        }

        // Applied to reused cars too, so every car follows the current light state.
        characterCar.SetNightLightsOn(lightsShouldBeOn);

        var posArray = GameWorld.GameState.map.GetRoadPathBetweenPositions(pos1, pos2);
        // The road path may not begin or end exactly at the given points; the force flags insert
        // or append them when they differ.
        if (forceStartPoint == true)
        {
            if (pos1 != posArray[0])
            {
                posArray.Insert(0, pos1);
            }
        }

        if (forceEndPoint == true)
        {
            if (pos2 != posArray[posArray.size - 1])
            {
                posArray.Add(pos2);
            }
        }

        characterCar.SetMovementPath(posArray);

        // Orders cars by ascending start delay, with ties compared as equal.
        cars.Sort((car1, car2) =>
        {
            if (car1.startDelay < car2.startDelay)
            {
                return -1;
            }
            else if (car2.startDelay < car1.startDelay)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        });
    }

    private void Update()
    {
        if (sceneRoot == null)
        {
            sceneRoot = Top.Instance.sceneRoot as KittyvilleSceneRoot;
        }

        float consideredTimeFactor = normalTimeFactor;
        if (sceneRoot != null)
        {
            // Game speed maps linearly onto the step factor: at 300 or below it is
            // normalTimeFactor, and at 2000 or above it is timeFactorWhenAdvancing. For example, a
            // speed of 1150 gives 0.5, which with the defaults makes the factor 2.5.
            float lerpVal = Mathf.InverseLerp(300, 2000, sceneRoot.gameSimulationController.currentGameSpeed);
            consideredTimeFactor = Mathf.Lerp(normalTimeFactor, timeFactorWhenAdvancing, lerpVal);
        }

        // The loop runs while i is below the factor, so 2.5 gives three steps per frame and the
        // default 1 gives one.
        for (int i = 0; i < consideredTimeFactor; i++)
        {
            carsToRemove.Clear();

            float maxTrafficFactor = 0;
            // maxTrafficFactor holds the highest factor among cars already stepped in this pass,
            // walking from the last index down.
            for (int c = cars.size - 1; c >= 0; c--)
            {
                // The factor is worked out with the frame's delta even while paused; only the
                // movement delta is zeroed.
                float currentTrafficFactor = GetTrafficControlFactor(cars[c], Time.deltaTime);
                maxTrafficFactor = Mathf.Max(currentTrafficFactor, maxTrafficFactor);

                float timeDelta = Time.deltaTime;
                if (sceneRoot != null && sceneRoot.gameSimulationController.IsPaused == true)
                {
                    timeDelta = 0;
                }

                // If every car stepped so far was fully stopped, car 0 moves at full speed, so a
                // queue in which all cars block each other can still clear.
                if (c == 0 && maxTrafficFactor == 0)
                {
                    //simulate first car disappearing
                    currentTrafficFactor = 1;
                }

                // A true result from UpdatePosition marks the car as finished.
                if (cars[c].UpdatePosition(timeDelta, currentTrafficFactor, consideredTimeFactor))
                {
                    carsToRemove.Add(cars[c]);
                }
            }

            bool hadCarsToRemove = false;
            for (int i1 = 0; i1 < carsToRemove.size; i1++)
            {
                cars.Remove(carsToRemove[i1]);
                ObjectPool.Destroy(carsToRemove[i1].gameObject);
                hadCarsToRemove = true;
            }

            //have to show house indicator again since someone might have moved out in timelapse
            if (hadCarsToRemove == true)
            {
                if (sceneRoot != null)
                {
                    sceneRoot.kittyvilleController.ShowHouseIndicators();
                    sceneRoot.mapOverlay.uiLocationPopup.Refresh();
                }
            }
        }
    }

    /// <summary>
    /// Returns 1 unless a started car within one tile is being approached, where either the two
    /// nextFacingDirection values match or this car's upcomingFacingDirection matches the other's
    /// nextFacingDirection. With d the distance from this car's next position to that car, the
    /// factor is (clamp01(d) - 0.35) / 0.65, floored at zero: d of 0.35 or less gives 0, 0.675
    /// gives 0.5 and 1 gives 1. The smallest factor over all such cars is returned.
    /// </summary>
    private float GetTrafficControlFactor(KittyvilleCar car, float timeDelta)
    {
        var nextPos = car.GetAppoximateNextPosition(timeDelta);
        float currentFactor = 1;
        bool foundStartedCar = false;

        for (int i = 0; i < cars.size; i++)
        {
            var otherCar = cars[i];
            if (car == otherCar)
            {
                continue;
            }

            //check for distance so we don't do the more complex comparison for every car
            var dist = car.position - otherCar.position;
            if (dist.sqrMagnitude < 1 && otherCar.hasStarted == true)
            {
                //check other path direction
                if (car.nextFacingDirection == otherCar.nextFacingDirection || car.upcomingFacingDirection == otherCar.nextFacingDirection)
                {
                    var startDist = otherCar.position - car.position;
                    var nextDist = otherCar.position - nextPos;
                    const float fullBrakeThreshold = 0.1f;
                    if (nextDist.sqrMagnitude < startDist.sqrMagnitude)
                    {
                        var otherPos = (otherCar.position - nextPos).magnitude;

                        const float slowPaceThreshold = 0.35f;
                        const float blockSize = 1f;

                        float trafficDecelFactor = Mathf.Clamp01(Mathf.Clamp01(otherPos) - slowPaceThreshold);
                        trafficDecelFactor = trafficDecelFactor / (blockSize - slowPaceThreshold);
                        currentFactor = Mathf.Min(trafficDecelFactor, currentFactor);

                        if (otherCar.hasStarted == true)
                        {
                            foundStartedCar = true;
                        }
                    }
                    else if (nextDist.sqrMagnitude == startDist.sqrMagnitude && nextDist.magnitude < fullBrakeThreshold)
                    {
                        //when cars are exactly one tile apart and there is an overflow in the distance calculation, both cars get slowed down
                        currentFactor = 0;
                        if (otherCar.hasStarted == true)
                        {
                            foundStartedCar = true;
                        }
                    }
                }
            }
        }

        if (foundStartedCar == false)
        {
            currentFactor = 1;
        }

        return currentFactor;
    }

    private KittyvilleCar GetCharacterCar(int characterID)
    {
        for (int i = 0; i < cars.size; i++)
        {
            if (cars[i].characterID == characterID)
            {
                return cars[i];
            }
        }

        return null;
    }

    /// <summary>
    /// True while any car is in the list, including cars still waiting on their start delay.
    /// </summary>
    public bool areCarsMoving { get { return cars.size > 0; } }

    /// <summary>
    /// A car that has not started yet still counts as travelling.
    /// </summary>
    public bool IsCharacterTravelling(Character character)
    {
        for (int i = 0; i < cars.size; i++)
        {
            if (cars[i].characterID == character.GetCharacterID())
            {
                return true;
            }
        }

        return false;
    }

    public void SetNightLightsOn(bool lightsOn)
    {
        // Stored so that cars created later get the same state in MoveCharacterCarBetweenPoints.
        lightsShouldBeOn = lightsOn;
        for (int i = 0; i < cars.size; i++)
        {
            cars[i].SetNightLightsOn(lightsOn);
        }
    }

    // kill all traffic in the process of getting out of Dodge for some reason.
    public void ResetTraffic()
    {
        // Walks backward so that RemoveAt skips no entries, returning each car to the pool.
        for (int i = cars.size - 1; i >= 0; i--)
        {
            ObjectPool.Destroy(cars[i].gameObject);
            cars.RemoveAt(i);
        }
    }
}
