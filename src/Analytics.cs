using UnityEngine.Analytics;

public static class Analytics {

    /// <summary>
    /// The level is part of the event name, so each level is a separate event.
    /// </summary>
    public static void LevelUp(int level)
    {
        // Only share if sharing is enabled
        if (GameWorld.GameState.player.onlineShareUsageData)
        {
            UnityEngine.Analytics.Analytics.CustomEvent("Level up " + level);
        }
    }
}
