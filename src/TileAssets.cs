/*
 * Holds a sprite with three rows of three flags named for adjacent tiles, and a road tile
 * component carrying one plus a match count.
 */
using UnityEngine;

[System.Serializable]
public class TileSprite
{
    public Sprite sprite;

    public bool[] adjacentTilesTop        = new bool[3];
    public bool[] adjacentTilesCenter     = new bool[3];
    public bool[] adjacentTilesBottom     = new bool[3];
}

public class RoadTile : MonoBehaviour
{
    public int matches;
    public TileSprite tileSprite = new TileSprite();
}
