/*
 * Previews extra map tiles around the current map as pooled iso objects. Start hides the prefab,
 * sets up the pool and draws once. Update redraws whenever the north count, south count or corner
 * flag differs from the values last drawn. Each redraw returns every tile to the pool, places four
 * bands of tiles outside the map's half-size bounds, and then records the settings it drew.
 */
using IsoTools;
using UnityEngine;

public class MapBonusTesting : MonoBehaviour
{
    public GameObject testingTilePrefab;

    public int tilesToAddNorth = 2;

    public int tilesToAddSouth = 2;

    public bool cutCorners;

    /// <summary>
    /// Last drawn values; Update compares them with the inspector fields to detect changes.
    /// </summary>
    private int currentTilesToAddNorth;

    private int currentTilesToAddSouth;

    private bool currentCutCorners;

    private ItemPool<IsoObject> isoObjectPool = new ItemPool<IsoObject>();

    private void Start()
    {
        SceneToolbox.SetActive(testingTilePrefab.gameObject, false);
        isoObjectPool.Setup(testingTilePrefab);

        UpdateBonusPreviewRegion();
    }

    private void Update()
    {
        if (tilesToAddNorth != currentTilesToAddNorth || tilesToAddSouth != currentTilesToAddSouth || cutCorners != currentCutCorners)
            UpdateBonusPreviewRegion();
    }

    void UpdateBonusPreviewRegion()
    {
        isoObjectPool.ResetPool();
        // Half the map size. For an odd size, ceil and floor differ, e.g. size 9 gives 4.5, so
        // maxX = 5 and minX = 4.
        Vector2 halfMapSize = (Vector2)GameWorld.GameState.map.size / 2;

        int maxX = Mathf.CeilToInt(halfMapSize.x);
        int minX = Mathf.FloorToInt(halfMapSize.x);
        int minY = Mathf.FloorToInt(halfMapSize.y);
        int maxY = Mathf.CeilToInt(halfMapSize.y);
        // A quarter of the north count rounded up, e.g. 2 gives 1. Both corner checks use this
        // value.
        int cornerSize = Mathf.CeilToInt(tilesToAddNorth * 0.25f);

        print("north east = " + tilesToAddNorth);
        // A band of tilesToAddNorth columns past maxX, spanning y from -minY - tilesToAddSouth to
        // maxY + tilesToAddNorth.
        for (int x = maxX+1; x < maxX + 1 + tilesToAddNorth; x++)
        {
            for (int i = -minY - tilesToAddSouth; i <= maxY + tilesToAddNorth; i++)
            {
                // With cutCorners set, skips the outermost cornerSize columns at the low-y end of
                // this band.
                if (cutCorners && x > maxX + tilesToAddNorth - cornerSize && i < -minY - tilesToAddSouth + cornerSize)
                    continue;

                Vector3 position = new Vector3(x, i);
                IsoObject isoObject = isoObjectPool.GetItemFromPool();
                SceneToolbox.SetActive(isoObject.gameObject, true);
                isoObject.transform.parent = testingTilePrefab.transform.parent;
                isoObject.position = position;
            }
        }

        print("north west = " + tilesToAddNorth);
        for (int i = -minX; i <= maxX; i++)
        {
            // Rows above maxY for every x from -minX to maxX.
            for (int y = maxY + 1; y < maxY + 1 + tilesToAddNorth; y++)
            {
                Vector3 position = new Vector3(i, y);
                IsoObject isoObject = isoObjectPool.GetItemFromPool();
                SceneToolbox.SetActive(isoObject.gameObject, true);
                isoObject.transform.parent = testingTilePrefab.transform.parent;
                isoObject.position = position;
            }
        }

        print("south east = " + tilesToAddSouth);
        for (int i = -minX; i <= maxX; i++)
        {
            for (int y = minY + 1; y < minY + 1 + tilesToAddSouth; y++)
            {
                // y is negated, so these rows run downward from -(minY + 1).
                Vector3 position = new Vector3(i, -y);
                IsoObject isoObject = isoObjectPool.GetItemFromPool();
                SceneToolbox.SetActive(isoObject.gameObject, true);
                isoObject.transform.parent = testingTilePrefab.transform.parent;
                isoObject.position = position;
            }
        }

        print("south west = " + tilesToAddSouth);
        for (int x = minX+1; x < minX +1 + tilesToAddSouth; x++)
        {
            for (int i = -minY-tilesToAddSouth; i <= maxY + tilesToAddNorth; i++)
            {
                // Skips the outer columns at the high-y end of this band, the opposite end from
                // the north-east cut.
                if (cutCorners && x > minX + tilesToAddSouth - cornerSize && i > maxY + tilesToAddNorth - cornerSize)
                    continue;

                // x is negated, which places this band left of -minX.
                Vector3 position = new Vector3(-x, i);
                IsoObject isoObject = isoObjectPool.GetItemFromPool();
                SceneToolbox.SetActive(isoObject.gameObject, true);
                isoObject.transform.parent = testingTilePrefab.transform.parent;
                isoObject.position = position;
            }
        }

        // Recorded after drawing, so Update stops redrawing until a value changes again.
        currentTilesToAddNorth = tilesToAddNorth;
        currentTilesToAddSouth = tilesToAddSouth;
        currentCutCorners = cutCorners;
    }
}
