using UnityEngine;

/// <summary>
/// Switchable error output for the game's own code. GameState.Init turns it off while a town is
/// set up, and PoolCreator turns it back on when the pools are torn down.
/// </summary>
public static class DebugUtils
{
    public static bool enableLogging = true;

    public static void LogError(string message)
    {
        if (enableLogging)
        {
            Debug.LogError(message);
        }
    }
}
