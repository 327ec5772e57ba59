/*
 * Holds a map building's grid position, type, ownership and database ids, plus a lazily built list
 * of road distances to every other building on the map. The list entries are pooled: a static free
 * list shared by all buildings hands out BuildingProximity objects and takes them back when a list
 * is cleared. Setting proximityListIsDirty makes the next GetProximityList or GetProxmityData call
 * rebuild the list from the current map.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using FullSerializer;

[System.Serializable]
public class Building
{
    /// <summary>
    /// Free pool shared across all buildings and excluded from serialization; ClearProximityLists
    /// moves entries here, and they are taken back from index 0.
    /// </summary>
    [fsIgnore]
    public static BetterList<BuildingProximity> unusedProximityList = new BetterList<BuildingProximity>();

    public int gridPositionX;

    public int gridPositionY;

    public BuildingType buildingType;

    public MapFacing facing;

    public System.DateTime buildDate;

    public System.DateTime lastNPCChatEventDateTime;

    public CharacterCouple couple;

    public string spreadsheetKey;

    public string townKey;

    /// <summary>
    /// Defaults to a single grid cell.
    /// </summary>
    public IntVector2 footprintSize = new IntVector2(1, 1);

    [fsIgnore]
    private BetterList<BuildingProximity> proximityList = new BetterList<BuildingProximity>();

    /// <summary>
    /// -1 means no database id has been set, and GetDatabaseID warns while it is still -1.
    /// </summary>
    [fsProperty]
    private int databaseId = -1;

    public int locationId = -1;

    [fsIgnore]
    public bool proximityListIsDirty = true;

    public IntVector2 position
    {
        get
        {
            return new IntVector2(gridPositionX, gridPositionY);
        }
        set
        {
            gridPositionX = value.x;
            gridPositionY = value.y;
        }
    }

    /// <summary>
    /// Seeds the shared pool with 100 entries only when it is empty, so creating many buildings
    /// does not keep growing it.
    /// </summary>
    public Building()
    {
        if (unusedProximityList.size == 0)
        {
            for (int n = 0; n < 100; n++)
            {
                unusedProximityList.Add(new BuildingProximity());
            }
        }
    }

    public void ClearProximityLists()
    {
        unusedProximityList.AddRange(proximityList);
        proximityList.Clear();
    }

    /// <summary>
    /// Takes an entry from the pool when one is available and allocates otherwise; either way, the
    /// entry belongs to this building's list until the list is cleared.
    /// </summary>
    private BuildingProximity GetNewBuildingProximity()
    {
        BuildingProximity proximity = null;

        if (unusedProximityList.size > 0)
        {
            proximity = unusedProximityList[0];
            unusedProximityList.RemoveAt(0);
        }
        else
        {
            proximity = new BuildingProximity();
        }

        proximityList.Add(proximity);

        return proximity;
    }

    public void AddBuildingToProximityLists(Building building, float dist)
    {
        BuildingProximity proximity = GetNewBuildingProximity();
        proximity.building = building;
        proximity.distance = dist;
    }

    /// <summary>
    /// Refreshes the list if it is dirty, then returns the entry for the given building by
    /// reference comparison, or null when there is none, as for the building itself.
    /// </summary>
    public BuildingProximity GetProxmityData(Building building)
    {
        UpdateProximityData();

        for (int a = 0; a < proximityList.size; a++)
        {
            if (proximityList[a].building == building)
            {
                return proximityList[a];
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the live list rather than a copy; the next rebuild refills it in place.
    /// </summary>
    public BetterList<BuildingProximity> GetProximityList()
    {
        UpdateProximityData();

        return proximityList;
    }

    private void UpdateProximityData()
    {
        if (proximityListIsDirty)
        {
            ClearProximityLists();

            // Every other building gets one entry holding its road distance; the building itself
            // is skipped.
            for (int a = 0; a < GameWorld.GameState.map.buildings.size; a++)
            {
                Building building = GameWorld.GameState.map.buildings[a];
                if (building != this)
                {
                    float roadDistanceBetweenBuildings = GameWorld.GameState.map.GetRoadDistanceBetweenBuildings(this, building);

                    AddBuildingToProximityLists(building, roadDistanceBetweenBuildings);
                }
            }

            proximityListIsDirty = false;
        }
    }

    public void SetDatabaseID(int id)
    {
        databaseId = id;
    }

    public int GetDatabaseID()
    {
        if (databaseId == -1)
        {
            Debug.LogWarning(string.Format("Location database id is -1 which means it either isn't in the database or has not been setup for this game ({0})", townKey));
        }
        return databaseId;
    }
}
