/*
 * Provides a placeholder achievement whose getters return fixed values and whose setters discard
 * their input, so code can use Unity's social interfaces without a working platform behind them.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Implements both the achievement and the description interface, so one object fills either role;
/// DummySocialPlatform.CreateAchievement returns it.
/// </summary>
public class DummyAchievement : IAchievement, IAchievementDescription
{
    public string id { get { return "dummy ach"; } set { } }
    public double percentCompleted { get { return 0; } set { } }
    public bool completed { get { return false; } }
    public bool hidden { get { return false; } }
    public System.DateTime lastReportedDate { get { return System.DateTime.MinValue; } }

    public string title { get { return "Dummy Achievement"; } }
    public Texture2D image { get { return null; } }
    public string achievedDescription { get { return "ach description"; } }
    public string unachievedDescription { get { return "ach description"; } }
    public int points { get { return 0; } }

    /// <summary>
    /// Only logs; the callback is never invoked.
    /// </summary>
    public void ReportProgress(System.Action<bool> callback)
    {
        Debug.Log("Dummy Social Achievement: ReportProgress");
    }
}
