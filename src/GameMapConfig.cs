/*
 * Holds one public list of IntVector2 positions for callers to fill.
 */
using UnityEngine;

public class GameMapConfig {
    /// <summary>
    /// Created per instance, so it starts empty rather than null.
    /// </summary>
    public BetterList<IntVector2> validGroundPositionsList = new BetterList<IntVector2>();
}
