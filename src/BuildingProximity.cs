/*
 * Pairs a building with a road distance and classifies that distance whenever it is assigned: at
 * or below the neighbour threshold it is Neighbour, at or below the short threshold it is
 * ShortDistance, and otherwise it is LongDistance.
 */
using UnityEngine;

public class BuildingProximity
{
    public Building building;

    private float dist;

    /// <summary>
    /// int.MaxValue marks thresholds not yet read; the first distance assignment loads both from
    /// Thresholds and caches them for all instances.
    /// </summary>
    private static float mapNeighbourDistance = int.MaxValue;
    private static float mapShortDistance = int.MaxValue;

    public BuildingProximityType proximityType
    {
        get;
        private set;
    }

    public float distance
    {
        get
        {
            return dist;
        }
        set
        {
            if (Mathf.Approximately(mapNeighbourDistance, int.MaxValue))
            {
                mapNeighbourDistance = Thresholds.MapNeighbourDistance();
                mapShortDistance = Thresholds.MapShortDistance();
            }

            dist = value;

            if (dist <= mapNeighbourDistance)
            {
                proximityType = BuildingProximityType.Neighbour;
            }
            else if (dist <= mapShortDistance)
            {
                proximityType = BuildingProximityType.ShortDistance;
            }
            else
            {
                proximityType = BuildingProximityType.LongDistance;
            }
        }
    }
}
