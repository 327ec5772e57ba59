/*
 * Holds a building flag, a facing and two keys, empty by default.
 */
using UnityEngine;

public class KittyvilleObstacle : MonoBehaviour
{
    public bool isBuilding = false;
    public MapFacing facing;
    public string POIKey = string.Empty;
    public string houseKey = string.Empty;
}
