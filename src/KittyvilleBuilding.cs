/*
 * Holds per-facing art and layout for an isometric building and applies one facing at a time to
 * its sprite renderers, IsoObject, collider and active child objects.
 * KittyvilleBuildingMapDefinition stores one facing's sprites, offsets, size, footprint and child
 * roots. KittyvilleBuilding keeps four of these and resolves a requested facing through
 * GetDefinitionFromFacing, which falls back to south-west when the requested facing has no
 * building sprite. The linked Building receives the resolved facing and footprint both when it is
 * assigned and on each UpdateFacing, so the two stay in step.
 */
using IsoTools;
using UnityEngine;

[System.Serializable]
public class KittyvilleBuildingMapDefinition
{
    public Sprite buildingSprite;
    public Sprite frontWallSprite;
    public Sprite backWallSprite;
    public Sprite leftWallSprite;
    public Sprite rightWallSprite;
    public float offsetX;
    public float offsetY;
    public float sizeX;
    public float sizeY;
    public GameObject nightParent;
    public GameObject objectsParent;
    public int footprintX;
    public int footprintY;
    [HideInInspector]
    public Vector2[] colliderPoints;

    /// <summary>
    /// Copies every field from source; sprites and GameObjects are shared references, while the
    /// collider point array is copied, so later edits to one definition's points leave the other's
    /// unchanged.
    /// </summary>
    public void Clone(KittyvilleBuildingMapDefinition source)
    {
        buildingSprite = source.buildingSprite;
        frontWallSprite = source.frontWallSprite;
        backWallSprite = source.backWallSprite;
        leftWallSprite = source.leftWallSprite;
        rightWallSprite = source.rightWallSprite;
        offsetX = source.offsetX;
        offsetY = source.offsetY;
        sizeX = source.sizeX;
        sizeY = source.sizeY;
        nightParent = source.nightParent;
        objectsParent = source.objectsParent;
        footprintX = source.footprintX;
        footprintY = source.footprintY;
        colliderPoints = source.colliderPoints.Clone() as Vector2[];
    }
}

public class KittyvilleBuilding : MonoBehaviour
{
    public KittyvilleBuildingMapDefinition facingSW;
    public KittyvilleBuildingMapDefinition facingSE;
    public KittyvilleBuildingMapDefinition facingNW;
    public KittyvilleBuildingMapDefinition facingNE;
    public SpriteRenderer buildingSR;
    public SpriteRenderer frontWallSR;
    public SpriteRenderer backWallSR;
    public SpriteRenderer leftWallSR;
    public SpriteRenderer rightWallSR;    
    public Transform uiTransform;

    /// <summary>
    /// Starts as Unknown, which every definition lookup resolves to south-west.
    /// </summary>
    private MapFacing facing = MapFacing.Unknown;
    private Building buildingLink;
    public bool disableObjectsWhenVacant = false;
    private IsoObject cachedIsoObject;
    public Building building
    {
        get { return buildingLink; }
        set
        {
            buildingLink = value;
            // Passing the field by ref means an Unknown facing, or one without a building sprite,
            // is rewritten to SouthWest here, so linking a Building also fixes this object's
            // facing.
            buildingLink.footprintSize.x = GetDefinitionFromFacing(ref facing).footprintX;
            buildingLink.footprintSize.y = GetDefinitionFromFacing(ref facing).footprintY;
            buildingLink.facing = facing;
        }
    }
    public int tweenId { get; set; }

    /// <summary>
    /// Looks up the IsoObject component once and reuses it; the lookup repeats while the cached
    /// value is still null.
    /// </summary>
    public IsoTools.IsoObject IsoObject
    {
        get
        {
            if (cachedIsoObject == null)
            {
                cachedIsoObject = GetComponent<IsoObject>();
            }
            return cachedIsoObject;
        }
    }

    //Useful at edit time
    [ContextMenu("Setup 2x1 Building")]
    public void Setup2x1Building()
    {
        // Makes the north-east definition a copy of south-west, and north-west a copy of
        // south-east.
        facingNE.Clone(facingSW);
        facingNW.Clone(facingSE);
    }

    public void UpdateFacing(MapFacing newFacing)
    {
        // The old facing is copied so the lookup's fallback cannot change the field; while facing
        // is still Unknown, the old definition resolves to south-west.
        MapFacing oldFacing = this.facing;
        KittyvilleBuildingMapDefinition oldDefinition = GetDefinitionFromFacing(ref oldFacing);

        KittyvilleBuildingMapDefinition newDefinition = GetDefinitionFromFacing(ref newFacing);
        // The facing is re-derived from the definition actually returned, so a request for a
        // facing with no building sprite is recorded as SouthWest.
        if (newDefinition == facingSW)
        {
            newFacing = MapFacing.SouthWest;
        }
        else if (newDefinition == facingSE)
        {
            newFacing = MapFacing.SouthEast;
        }
        else if (newDefinition == facingNE)
        {
            newFacing = MapFacing.NorthEast;
        }
        else
        {
            newFacing = MapFacing.NorthWest;
        }

        // Each renderer is optional; missing ones are skipped.
        if (buildingSR != null)
        {
            buildingSR.sprite = newDefinition.buildingSprite;
        }
        if (leftWallSR != null)
        {
            leftWallSR.sprite = newDefinition.leftWallSprite;
        }
        if (rightWallSR != null)
        {
            rightWallSR.sprite = newDefinition.rightWallSprite;
        }
        if (frontWallSR != null)
        {
            frontWallSR.sprite = newDefinition.frontWallSprite;
        }
        if (backWallSR != null)
        {
            backWallSR.sprite = newDefinition.backWallSprite;
        }

        if (IsoObject != null)
        {
            // Removes the old definition's offset to recover the base tile position before the
            // new offset is applied. For example, tile 5 with an old offset of 0.5 and a new
            // offset of 1 gives a position of 5 plus the new offset.
            IsoObject.tilePositionX -= oldDefinition.offsetX;
            IsoObject.tilePositionY -= oldDefinition.offsetY;

            float posX = IsoObject.tilePositionX;
            float posY = IsoObject.tilePositionY;
            posX += newDefinition.offsetX;
            posY += newDefinition.offsetY;

            IsoObject.positionX = posX;
            IsoObject.positionY = posY;
            // Depth follows the magnitude of the x offset, so an offsetX of -0.5 gives a positionZ
            // of 0.5.
            IsoObject.positionZ = Mathf.Abs(newDefinition.offsetX);
            IsoObject.sizeX = newDefinition.sizeX;
            IsoObject.sizeY = newDefinition.sizeY;
        }

        // Night lights move to the new facing only if the old facing's lights were on, which
        // carries the lit state across the change; while facing is still Unknown, nothing is
        // moved.
        if (this.facing != MapFacing.Unknown 
            && oldDefinition.nightParent != null
            && oldDefinition.nightParent.activeSelf)
        {
            SceneToolbox.SetActive(oldDefinition.nightParent,false);
            if (newDefinition.nightParent != null)
            {
                SceneToolbox.SetActive(newDefinition.nightParent, true);
            }
        }

        // The old objects root is turned off before the new one is turned on, so when both facings
        // share a definition the root ends up active.
        if (oldDefinition.objectsParent != null)
        {
            SceneToolbox.SetActive(oldDefinition.objectsParent,false);
        }

        if (newDefinition.objectsParent != null)
        {
            SceneToolbox.SetActive(newDefinition.objectsParent, true);
        }

        // An empty or missing point list leaves the collider's current shape in place.
        if (newDefinition.colliderPoints != null && newDefinition.colliderPoints.Length > 0)
        {
            PolygonCollider2D collider = GetComponent<PolygonCollider2D>();
            if (collider != null)
            {
                collider.points = newDefinition.colliderPoints;
            }
        }

        // Keeps the linked Building's footprint and facing in step with the definition now shown.
        if (building != null)
        {
            building.footprintSize.x = newDefinition.footprintX;
            building.footprintSize.y = newDefinition.footprintY;
            building.facing = newFacing;
        }

        this.facing = newFacing;
    }

    /// <summary>
    /// Truncates the IsoObject's tile position, for example 4.5 to 4, and returns 0 when there is
    /// no IsoObject; GetTilePositionY does the same for y.
    /// </summary>
    public int GetTilePositionX()
    {
        if (IsoObject != null)
        {
            return (int) IsoObject.tilePositionX;
        }

        return 0;
    }

    public int GetTilePositionY()
    {
        if (IsoObject != null)
        {
            return (int) IsoObject.tilePositionY;
        }

        return 0;
    }

    /// <summary>
    /// A plain mapping with no sprite fallback, unlike GetDefinitionFromFacing; Unknown gives null.
    /// </summary>
    public KittyvilleBuildingMapDefinition GetFacingDefinition(MapFacing facing)
    {
        switch (facing)
        {
            case MapFacing.NorthEast:
                return facingNE;
            case MapFacing.NorthWest:
                return facingNW;
            case MapFacing.SouthEast:
                return facingSE;
            case MapFacing.SouthWest:
                return facingSW;  
            default:
                return null;
        }
    }

    public MapFacing GetFacing()
    {
        return facing;
    }

    public void SetNightLightsOn(bool lightsOn)
    {
        if (building != null)
        {
            // Passing building.facing by ref rewrites the Building's facing to SouthWest when that
            // facing has no building sprite.
            KittyvilleBuildingMapDefinition definition = GetDefinitionFromFacing(ref building.facing);
            if (definition.nightParent != null)
            {
                SceneToolbox.SetActive(definition.nightParent,lightsOn);
            }
        }
        else
        {
            Debug.Log("Kittyville building exists without building data. " + name);
        }
    }

    public void SetCharactersAtLocation(bool atLocation)
    {
        // Only buildings flagged disableObjectsWhenVacant show or hide the current facing's
        // objects root according to occupancy.
        if (disableObjectsWhenVacant)
        {
            KittyvilleBuildingMapDefinition definition = GetDefinitionFromFacing(ref facing);
            SceneToolbox.SetActive(definition.objectsParent,atLocation);
        }
    }

    /// <summary>
    /// A facing counts as present only when its definition has a building sprite, the same test the
    /// fallback lookup uses.
    /// </summary>
    public bool DoesBuildingContainFacingDefinition(MapFacing facing)
    {
        switch (facing)
        {
            case MapFacing.SouthWest:
                return facingSW.buildingSprite != null;
            case MapFacing.SouthEast:
                return facingSE.buildingSprite != null;
            case MapFacing.NorthWest:
                return facingNW.buildingSprite != null;
            case MapFacing.NorthEast:
                return facingNE.buildingSprite != null;
            default:
                return false;
        }
    }

    /// <summary>
    /// Checks facings in the order SE, SW, NE, NW. For example, a NorthEast request when facingNE
    /// has no building sprite returns facingSW and sets the caller's variable to SouthWest.
    /// </summary>
    private KittyvilleBuildingMapDefinition GetDefinitionFromFacing(ref MapFacing facing)
    {
        if (facing == MapFacing.SouthEast && facingSE.buildingSprite != null)
        {
            return facingSE;
        }
        if (facing == MapFacing.SouthWest && facingSW.buildingSprite != null)
        {
            return facingSW;
        }
        if (facing == MapFacing.NorthEast && facingNE.buildingSprite != null)
        {
            return facingNE;
        }
        if (facing == MapFacing.NorthWest && facingNW.buildingSprite != null)
        {
            return facingNW;
        }
        else
        {
            facing = MapFacing.SouthWest;
            return facingSW;
        }
    }

    /// <summary>
    /// Unknown and south-west both read from facingSW, and no sprite check is made here.
    /// </summary>
    public Vector2 GetBuildingSizeFromFacing(MapFacing facing)
    {
        switch (facing)
        {
            case MapFacing.NorthEast:
                return new Vector2(facingNE.sizeX, facingNE.sizeY);
            case MapFacing.NorthWest:
                return new Vector2(facingNW.sizeX, facingNW.sizeY);
            case MapFacing.SouthEast:
                return new Vector2(facingSE.sizeX, facingSE.sizeY);
            default:
                return new Vector2(facingSW.sizeX, facingSW.sizeY);
        }
    }

    /// <summary>
    /// Uses the same mapping as GetBuildingSizeFromFacing but returns footprint counts.
    /// </summary>
    public Vector2 GetBuildingFootprintFromFacing(MapFacing facing)
    {
        switch (facing)
        {
            case MapFacing.NorthEast:
                return new Vector2(facingNE.footprintX, facingNE.footprintY);
            case MapFacing.NorthWest:
                return new Vector2(facingNW.footprintX, facingNW.footprintY);
            case MapFacing.SouthEast:
                return new Vector2(facingSE.footprintX, facingSE.footprintY);
            default:
                return new Vector2(facingSW.footprintX, facingSW.footprintY);
        }
    }

    private float GetMinDistanceBetweenBuildings(KittyvilleBuilding buildingOne, KittyvilleBuilding buildingTwo)
    {
        // Distance is measured along roads by the map.
        return GameWorld.GameState.map.GetRoadDistanceBetweenBuildings(buildingOne.building, buildingTwo.building);
    }

    public void UpdateBuildingProximityList(BetterList<KittyvilleBuilding> buildings)
    {
        // Only flags the linked Building's proximity list as dirty.
        building.proximityListIsDirty = true;
    }
}
