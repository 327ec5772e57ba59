/*
 * Plans roads on a grid of GameMap.MapNode tiles with a best-first search.
 * FindBestRouteBetweenPoints seeds the open list with the start tile. FindBestRoute then
 * repeatedly moves the cheapest open node to the closed list and expands its four neighbours
 * through ProcessNode, and GetRouteToStart follows parent links back from the destination. Each
 * non-road step costs 2 plus a turning penalty, road steps cost nothing extra, and road nodes are
 * ranked without the Manhattan distance estimate. RoadPlanNode objects are recycled through a pool
 * between searches, and GetPotentialNodesForAdjacentRoad uses the search to choose which sides of
 * a building can take a road that reaches the out-of-town location.
 */
using System.Linq;
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A search record wrapping one map tile, with its parent link, the cost so far, the estimated
/// remaining distance and the step direction that reached it.
/// </summary>
public class RoadPlanNode
{
    public enum RoadDirection
    {
        Unknown = 0,
        Up,
        Down,
        Left,
        Right
    }

    public GameMap.MapNode node;
    public RoadPlanNode parent;
    public float costToGetHere;
    public float costToGetToDestination;
    public RoadDirection directionTakenFromParent;

    /// <summary>
    /// For example, a non-road node with costToGetHere 4 that is 3 tiles from the destination ranks
    /// at 7, while a road node with the same cost so far ranks at 4. Road tiles are therefore
    /// popped earlier.
    /// </summary>
    public float cost
    {
        get
        {
            if (node.isRoad)
            {
                // Prevent road growing up directly adjacent to another road too easily
                return costToGetHere;
            }
            return costToGetHere + costToGetToDestination;
        }
    }

    /// <summary>
    /// Clears every field so a pooled record carries nothing over from an earlier search.
    /// </summary>
    public void Init()
    {
        node = null;
        parent = null;
        costToGetHere = 0;
        costToGetToDestination = 0;
        directionTakenFromParent = RoadDirection.Unknown;
    }
}

#pragma warning disable 0618

public class RoadPlanner
{
    private IntVector2 start;
    /// <summary>
    /// Set at the start of each search; GetCostToDestination measures against this value, so its
    /// result only means something after FindBestRouteBetweenPoints has set it.
    /// </summary>
    private IntVector2 destination;

    /// <summary>
    /// When true, ProcessNode draws a line from each parent to each child it opens or updates.
    /// </summary>
    public static bool debug = false;

    /// <summary>
    /// Non-road nodes are still popped but never expanded, so the search only spreads through
    /// roads. If the start tile is not a road, nothing is expanded, the search fails and the route
    /// holds only the start.
    /// </summary>
    public bool onlyUseRoads = false;

    /// <summary>
    /// Read only by GetPotentialNodesForAdjacentRoad to find the out-of-town building, so it must
    /// be set through the constructor or SetGameState before that call.
    /// </summary>
    private GameState gameState = null;

    private BetterList<RoadPlanNode> closedList = new BetterList<RoadPlanNode>();
    private BetterList<RoadPlanNode> openList = new BetterList<RoadPlanNode>();
    /// <summary>
    /// A pool of spare records; the open and closed lists of the previous search are returned here
    /// at the start of each new search.
    /// </summary>
    private BetterList<RoadPlanNode> roadPlanNodes = new BetterList<RoadPlanNode>();

    public RoadPlanner() { }

    public RoadPlanner(GameState gameState)
    {
        this.gameState = gameState;
    }

    public void SetGameState(GameState gameState)
    {
        this.gameState = gameState;
    }

    /// <summary>
    /// Takes the first pooled record and resets it, or allocates a new one when the pool is empty.
    /// </summary>
    private RoadPlanNode GetRoadPlanNode()
    {
        RoadPlanNode planNode = null;

        if (roadPlanNodes.size > 0)
        {
            planNode = roadPlanNodes[0];
            planNode.Init();
            roadPlanNodes.RemoveAt(0);
        }
        else
        {
            planNode = new RoadPlanNode();
        }

        return planNode;
    }

    /// <summary>
    /// Returns the tiles from pos1 to pos2, both included, reusing and clearing the caller's list
    /// when one is given. If pos1 is not in mapNodes or no path exists, the list holds only pos1
    /// and costToGetToEnd is left untouched, so callers treat a size of 1 or less as failure. A
    /// search where pos1 equals pos2 also returns one element.
    /// </summary>
    public BetterList<IntVector2> FindBestRouteBetweenPoints(IntVector2 pos1, IntVector2 pos2, Dictionary<IntVector2, GameMap.MapNode> mapNodes, ref float costToGetToEnd, BetterList<IntVector2> route = null)
    {
        this.start = pos1;
        this.destination = pos2;

        // The previous search's records must be pooled before the lists are cleared, or they would
        // be lost to the pool.
        roadPlanNodes.AddRange(this.closedList);
        roadPlanNodes.AddRange(this.openList);

        this.closedList.Clear();
        this.openList.Clear();

        if (route == null)
        {
            route = new BetterList<IntVector2>();
        }

        route.Clear();

        if (!mapNodes.ContainsKey(pos1))
        {
            route.Add(pos1);
            return route;
        }

        RoadPlanNode newRoadPlanNode = GetRoadPlanNode();
        newRoadPlanNode.node = mapNodes[pos1];
        // The start record keeps costToGetHere 0 and direction Unknown, so the first step pays no
        // turning penalty.
        newRoadPlanNode.costToGetToDestination = GetCostToDestination(start);
        openList.Add(newRoadPlanNode);

        RoadPlanNode endNode = FindBestRoute();

        if (endNode != null)
        {
            // This is the summed step cost; for example, three straight non-road steps give 6.
            costToGetToEnd = endNode.costToGetHere;

            return GetRouteToStart(endNode, route);
        }

        route.Add(pos1);
        return route;
    }

    private BetterList<IntVector2> GetRouteToStart(RoadPlanNode endNode, BetterList<IntVector2> route)
    {
        // Walks the parent chain from the destination back to the start, then reverses it so the
        // route begins at the start.
        RoadPlanNode currentNode = endNode;
        while (currentNode != null)
        {
            route.Add(currentNode.node.position);
            currentNode = currentNode.parent;
        }
        route.Reverse();
        return route;
    }

    /// <summary>
    /// Stops either when the destination is popped, returning its record, or when the open list
    /// runs dry, returning null. Popped nodes that are unavailable are closed but not expanded.
    /// </summary>
    private RoadPlanNode FindBestRoute()
    {
        RoadPlanNode nextNode = GetNextNodeFromOpenList();
        while (nextNode != null && nextNode.node.position != destination)
        {
            if (nextNode != null && nextNode.node.isAvailable)
            {
                if (!onlyUseRoads || nextNode.node.isRoad)
                {
                    GameMap.DrawLine(new Vector3(nextNode.node.position.x + 0.25f, nextNode.node.position.y + 0.25f), new Vector3(nextNode.node.position.x + 0.75f, nextNode.node.position.y + 0.75f), Color.magenta, 10f);

                    // Neighbours are opened in the order left, right, up, down. Since
                    // GetNextNodeFromOpenList keeps the first node with a strictly lower cost,
                    // this order breaks ties.
                    ProcessNode(nextNode.node.left, nextNode, RoadPlanNode.RoadDirection.Left);
                    ProcessNode(nextNode.node.right, nextNode, RoadPlanNode.RoadDirection.Right);
                    ProcessNode(nextNode.node.up, nextNode, RoadPlanNode.RoadDirection.Up);
                    ProcessNode(nextNode.node.down, nextNode, RoadPlanNode.RoadDirection.Down);
                }
            }
            nextNode = GetNextNodeFromOpenList();
        }

        return nextNode;
    }

    private void ProcessNode(GameMap.MapNode mapNode, RoadPlanNode parent, RoadPlanNode.RoadDirection direction)
    {
        // A null neighbour at the map edge or an unavailable tile is skipped. Closed nodes are
        // never reopened.
        if (mapNode == null || !mapNode.isAvailable)
        {
            return;
        }

        if (GetNodeFromList(mapNode, closedList) == null)
        {
            // If was already processed, we need to update its costCurrent if this is a shorter route
            // Otherwise add to the open list
            RoadPlanNode alreadyOpedRoadPlanNode = GetNodeFromList(mapNode, openList);
            if (alreadyOpedRoadPlanNode != null)
            {
                // The cost is recomputed as if the tile were reached from this parent, then
                // compared using the same formula as RoadPlanNode.cost.
                float costToGetToNode = GetCostToGetToNode(alreadyOpedRoadPlanNode, parent, direction);
                float costToGetToDestination = GetCostToDestination(mapNode.position);

                float newCost = mapNode.isRoad ? costToGetToNode : costToGetToNode + costToGetToDestination;

                // Only a strictly cheaper route re-parents the open node, along with its new
                // direction.
                if (newCost < alreadyOpedRoadPlanNode.cost)
                {
                    alreadyOpedRoadPlanNode.costToGetHere = costToGetToNode;
                    alreadyOpedRoadPlanNode.costToGetToDestination = costToGetToDestination;
                    alreadyOpedRoadPlanNode.parent = parent;
                    alreadyOpedRoadPlanNode.directionTakenFromParent = direction;
                }
            }
            else
            {
                RoadPlanNode newRoadPlanNode = GetRoadPlanNode();
                newRoadPlanNode.node = mapNode;
                newRoadPlanNode.parent = parent;
                newRoadPlanNode.costToGetToDestination = GetCostToDestination(mapNode.position);
                newRoadPlanNode.directionTakenFromParent = direction;
                newRoadPlanNode.costToGetHere = GetCostToGetToNode(newRoadPlanNode, parent, direction);

                openList.Add(newRoadPlanNode);
                alreadyOpedRoadPlanNode = newRoadPlanNode;
            }

            if (debug)
            {
                // Draws the parent-to-child link in red shaded by the cost so far, reaching full
                // red at a cost of 10.
                GameMap.DrawLine(new Vector3(alreadyOpedRoadPlanNode.parent.node.x + 0.5f, alreadyOpedRoadPlanNode.parent.node.y + 0.5f, 0), new Vector3(alreadyOpedRoadPlanNode.node.x + 0.5f, alreadyOpedRoadPlanNode.node.y + 0.5f, 0), new Color(alreadyOpedRoadPlanNode.costToGetHere * 0.1f, 0, 0), 10000);
            }
        }
    }

    /// <summary>
    /// If the parent was reached moving Right with costToGetHere 4, a non-road step Up costs 4 + 2
    /// + 0.5 = 6.5, a step Left or Down costs 7 or 6.5, and continuing Right costs 6. Stepping onto
    /// a road costs 4 whatever the direction.
    /// </summary>
    private float GetCostToGetToNode(RoadPlanNode target, RoadPlanNode parent, RoadPlanNode.RoadDirection direction)
    {
        float costToGetToNode = parent.costToGetHere;

        if (!target.node.isRoad)
        {
            costToGetToNode += 2;

            if (parent.directionTakenFromParent != direction && parent.directionTakenFromParent != RoadPlanNode.RoadDirection.Unknown)
            {
                // Prevents the road/path from snaking too quickly
                if (direction == RoadPlanNode.RoadDirection.Down || direction == RoadPlanNode.RoadDirection.Up)
                {
                    // Prefers going vertical over horizontal
                    costToGetToNode += 0.5f;
                }
                else
                {
                    costToGetToNode += 1;
                }
            }
        }
        return costToGetToNode;
    }

    /// <summary>
    /// A linear scan matching tiles by position, returning null when the tile is absent.
    /// </summary>
    private RoadPlanNode GetNodeFromList(GameMap.MapNode mapNode, BetterList<RoadPlanNode> list)
    {
        for (int i = 0; i < list.size; ++i)
        {
            if (list[i].node.position == mapNode.position)
            {
                return list[i];
            }
        }
        return null;
    }

    /// <summary>
    /// A linear scan for the lowest cost; strict comparison keeps the earliest entry on ties. The
    /// chosen node moves to the closed list, and the method returns null once the open list is
    /// empty.
    /// </summary>
    private RoadPlanNode GetNextNodeFromOpenList()
    {
        float minCost = Single.PositiveInfinity;
        RoadPlanNode bestNode = null;
        for (int i = 0; i < openList.size; ++i)
        {
            if (openList[i].cost < minCost)
            {
                bestNode = openList[i];
                minCost = openList[i].cost;
            }
        }
        if (bestNode != null)
        {
            openList.Remove(bestNode);
            closedList.Add(bestNode);
        }
        return bestNode;
    }

    /// <summary>
    /// Manhattan distance to the destination; from (2,3) to (5,1) it is 3 + 2 = 5.
    /// </summary>
    public float GetCostToDestination(IntVector2 pos)
    {
        IntVector2 distance = destination - pos;
        return Mathf.Abs(distance.x) + Mathf.Abs(distance.y);
    }

    /// <summary>
    /// Adds an existing, available tile to the list once, and returns true even if the tile was
    /// already present.
    /// </summary>
    private bool TryToAddPotentialAdjacentNodes(BetterList<GameMap.MapNode> potentialNodes, IntVector2 pos, IntVector2 adjacentDirection, Dictionary<IntVector2, GameMap.MapNode> mapNodes)
    {
        if (mapNodes.ContainsKey(pos) && mapNodes[pos].isAvailable)
        {
            if (!potentialNodes.Contains(mapNodes[pos]))
            {
                potentialNodes.Add(mapNodes[pos]);
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Collects the available tiles bordering a building into four side lists: index 0 is the row
    /// at gridPositionY - 1, index 1 the row just past the footprint, and indexes 2 and 3 the
    /// columns to the left and right. It then drops sides that cannot reach the out-of-town
    /// location, trims sides that run along continuous road, and keeps only road-touching sides
    /// when any exist. Finally it removes lists that are empty or made entirely of road.
    /// </summary>
    public BetterList<BetterList<GameMap.MapNode>> GetPotentialNodesForAdjacentRoad(Building building, Dictionary<IntVector2, GameMap.MapNode> mapNodes)
    {
        BetterList<BetterList<GameMap.MapNode>> potentialNodes = new BetterList<BetterList<GameMap.MapNode>>
        {
            new BetterList<GameMap.MapNode>(), // Top
            new BetterList<GameMap.MapNode>(), // Bottom
            new BetterList<GameMap.MapNode>(), // Left
            new BetterList<GameMap.MapNode>() // Right
        };

        bool existingRoadAdjacent = false;
        BetterList<BetterList<GameMap.MapNode>> roadAdjacentPotentialNodes = new BetterList<BetterList<GameMap.MapNode>>();

        // Counts the tiles added to each side, indexed like potentialNodes.
        int[] potentialNodeCount = new int[4];

        for (int i = 0; i < building.footprintSize.x; ++i)
        {
            //  Check top first
            IntVector2 pos = new IntVector2(building.gridPositionX + i, building.gridPositionY);
            pos.y = building.gridPositionY - 1;

            if (TryToAddPotentialAdjacentNodes(potentialNodes[0], pos, new IntVector2(1, 0), mapNodes))
            {
                potentialNodeCount[0]++;
                // A road tile on a side records that side's list in roadAdjacentPotentialNodes.
                // The same list may be added once per road tile, which is harmless for the
                // Contains check later.
                if (mapNodes[pos].isRoad)
                {
                    existingRoadAdjacent = true;
                    roadAdjacentPotentialNodes.Add(potentialNodes[0]);
                }
            }

            pos.y = building.gridPositionY + building.footprintSize.y;
            if (TryToAddPotentialAdjacentNodes(potentialNodes[1], pos, new IntVector2(1, 0), mapNodes))
            {
                potentialNodeCount[1]++;
                if (mapNodes[pos].isRoad)
                {
                    existingRoadAdjacent = true;
                    roadAdjacentPotentialNodes.Add(potentialNodes[1]);
                }
            }
        }

        for (int i = 0; i < building.footprintSize.y; ++i)
        {
            IntVector2 pos = new IntVector2(building.gridPositionX, building.gridPositionY + i);
            pos.x = building.gridPositionX - 1;

            if (TryToAddPotentialAdjacentNodes(potentialNodes[2], pos, new IntVector2(0, 1), mapNodes))
            {
                potentialNodeCount[2]++;
                if (mapNodes[pos].isRoad)
                {
                    existingRoadAdjacent = true;
                    roadAdjacentPotentialNodes.Add(potentialNodes[2]);
                }
            }

            pos.x = building.gridPositionX + building.footprintSize.x;
            if (TryToAddPotentialAdjacentNodes(potentialNodes[3], pos, new IntVector2(0, 1), mapNodes))
            {
                potentialNodeCount[3]++;
                if (mapNodes[pos].isRoad)
                {
                    existingRoadAdjacent = true;
                    roadAdjacentPotentialNodes.Add(potentialNodes[3]);
                }
            }
        }

        Building outOfTown = gameState.GetBuilding(LocationHelper.outOfTownLocationKey);
        BetterList<IntVector2> route = new BetterList<IntVector2>();

        // Every candidate tile is searched toward the out-of-town building's position, and the
        // route list is reused across these searches.
        for (int i = potentialNodes.size - 1; i >= 0; --i)
        {
            if(potentialNodes[i].size > 0)
            {
                for(int j = 0; j < potentialNodes[i].size; j++)
                {
                    float costToGetToEnd = 0;
                    route = FindBestRouteBetweenPoints(potentialNodes[i][j].position, outOfTown.position, mapNodes, ref costToGetToEnd, route);

                    // A single unreachable tile discards its whole side. A candidate standing on
                    // the out-of-town position also yields a one-element route and is treated the
                    // same way.
                    if(route.size <= 1)
                    {
                        //  Route to outOfTown not found.  Discard potential nodes in this direction.
                        potentialNodes[i].Clear();
                        break;
                    }
                }
            }
        }

        // Counter variable used to store the maximum number of potential node found in any direction
        int maxNumPotentialNodes = 0;
        for (int i = potentialNodes.size - 1; i >= 0; --i)
        {
            BetterList<GameMap.MapNode> potentialNodesForSingleDirection = potentialNodes[i];
            bool containsContinuousRoads = false;

            // Prefer to build directly on roads that make up a continuous road for building adjacent entry
            // Search the adjacent nodes to find continuous road path.
            for (int j = 1; j < potentialNodesForSingleDirection.Count; ++j)
            {
                // Draws a red line between each pair of consecutive candidates, whether or not
                // debug is set.
                GameMap.DrawLine(potentialNodesForSingleDirection[j - 1].position, potentialNodesForSingleDirection[j].position, Color.red, 10000f);

                // If the current node or the previous node is a road, then no need to do continuous road check here
                // We can safely assume that any adjacent roads to an existing road is contiguous
                if (potentialNodesForSingleDirection[j].isRoad || potentialNodesForSingleDirection[j - 1].isRoad)
                {
                    continue;
                }

                // Up adjacent roads
                if (potentialNodesForSingleDirection[j].up != null && potentialNodesForSingleDirection[j].up.isRoad && potentialNodesForSingleDirection[j - 1].up != null && potentialNodesForSingleDirection[j - 1].up.isRoad)
                {
                    containsContinuousRoads = true;
                }

                // Down adjacent road.
                if (potentialNodesForSingleDirection[j].down != null && potentialNodesForSingleDirection[j].down.isRoad && potentialNodesForSingleDirection[j - 1].down != null && potentialNodesForSingleDirection[j - 1].down.isRoad)
                {
                    containsContinuousRoads = true;
                }

                // Left adjacent roads.
                if (potentialNodesForSingleDirection[j].left != null && potentialNodesForSingleDirection[j].left.isRoad && potentialNodesForSingleDirection[j - 1].left != null && potentialNodesForSingleDirection[j - 1].left.isRoad)
                {
                    containsContinuousRoads = true;
                }

                // Right adjacent roads.
                if (potentialNodesForSingleDirection[j].right != null && potentialNodesForSingleDirection[j].right.isRoad && potentialNodesForSingleDirection[j - 1].right != null && potentialNodesForSingleDirection[j - 1].right.isRoad)
                {
                    containsContinuousRoads = true;
                }
            }

            if (containsContinuousRoads)
            {
                // Remove all non-road potential nodes so that the edge will align to roads when building is placed.
                while (potentialNodesForSingleDirection.Count > 1)
                {
                    // Removes tiles from the front until one remains, so only the last candidate
                    // on that side survives and its count becomes 1.
                    potentialNodesForSingleDirection.RemoveAt(0);
                }
                potentialNodeCount[i] = 1;
            }
            else
            {
                maxNumPotentialNodes = Mathf.Max(potentialNodeCount[i], maxNumPotentialNodes);
            }
        }

        // When adjacent roads exists, we prefer to connect the buildings to the existing road network.
        if (existingRoadAdjacent)
        {
            //  Clear any potential adjacent road nodes that don't connect to an existing road
            maxNumPotentialNodes = 0;
            // The loop runs backwards over the sides. A side cleared earlier by the route check
            // stays empty even if it is still listed as road-adjacent.
            for (int i = potentialNodes.size - 1; i >= 0; --i)
            {
                // Check if current adjacent road type has an adjacent road, if not, remove it
                if (!roadAdjacentPotentialNodes.Contains(potentialNodes[i]))
                {
                    potentialNodes[i].Clear();
                    potentialNodeCount[i] = 0;
                }
                else
                {
                    maxNumPotentialNodes = Mathf.Max(maxNumPotentialNodes, potentialNodeCount[i]);
                }
            }
        }

        // No adjacent nodes at all, nothing to dispatch in this direction.
        for (int i = potentialNodes.size - 1; i >= 0; --i)
        {
            // An empty side counts as all road because the inner loop never runs, so empty sides
            // are removed here too.
            bool allPotentialNodesAreRoads = true;
            for (int j = 0; j < potentialNodes[i].Count; ++j)
            {
                if (!potentialNodes[i][j].isRoad)
                {
                    allPotentialNodesAreRoads = false;
                }
            }

            // The backwards loop keeps indexes valid across RemoveAt, and the size check always
            // leaves at least one list. For example, [empty, all road, mixed, empty] reduces to
            // just the mixed list. Once a list is removed, indexes no longer correspond to sides.
            if (allPotentialNodesAreRoads && potentialNodes.size > 1)
            {
                potentialNodes.RemoveAt(i);
            }
        }

        return potentialNodes;
    }
}
