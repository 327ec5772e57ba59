/*
 * Marks a scene object as belonging to day or night through a serialized enum.
 */
using UnityEngine;

public class DayNightObject : MonoBehaviour
{
    public enum DayOrNight
    {
        Day, Night
    }

    public DayOrNight dayOrNight;
}
