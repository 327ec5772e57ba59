/*
 * Implements Unity's social platform interface with logging stubs. It hands out a single
 * DummyLocalUser and new DummyAchievement objects, while most other requests only write a log
 * line. None of the callbacks passed to the platform's own methods are called, so code waiting for
 * results from it gets none.
 */
using System;
using UnityEngine.SocialPlatforms;

public class DummySocialPlatform : ISocialPlatform
{
    /// <summary>
    /// One user is created with the platform and returned by every localUser read, so all callers
    /// share the same instance.
    /// </summary>
    private DummyLocalUser dummyLocalUser = new DummyLocalUser();
    public ILocalUser localUser { get { return dummyLocalUser; } }

    /// <summary>
    /// Unlike DummyLocalUser.Authenticate, this overload ignores both the user and the callback.
    /// </summary>
    public void Authenticate(ILocalUser user, Action<bool> callback)
    {
        UnityEngine.Debug.Log ("Dummy Social: Auth");
    }

    public void Authenticate(ILocalUser user, Action<bool, string> callback)
    {
        UnityEngine.Debug.Log ("Dummy Social: Auth");
    }

    /// <summary>
    /// Each call returns a new DummyAchievement, and all of them carry the same fixed id.
    /// </summary>
    public IAchievement CreateAchievement()
    {
        UnityEngine.Debug.Log("Dummy Social: Create Achievement");

        return new DummyAchievement();
    }

    public ILeaderboard CreateLeaderboard()
    {
        UnityEngine.Debug.Log ("Dummy Social: Create Leaderboard");
        throw new NotImplementedException();
    }

    /// <summary>
    /// Always reports that no leaderboard is loading.
    /// </summary>
    public bool GetLoading(ILeaderboard board)
    {
        UnityEngine.Debug.Log ("Dummy Social: Get Loading");
        return false;
    }

    public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback)
    {
        UnityEngine.Debug.Log ("Dummy Social: Load Ach Descriptions");
    }

    /// <summary>
    /// The callback is never invoked, so no achievement array is delivered.
    /// </summary>
    public void LoadAchievements(Action<IAchievement[]> callback)
    {
        UnityEngine.Debug.Log ("Dummy Social: Load Achievements");
    }

    public void LoadFriends(ILocalUser user, Action<bool> callback)
    {
        UnityEngine.Debug.Log ("Dummy Social: Load Friends");
    }

    public void LoadScores(string leaderboardID, Action<IScore[]> callback)
    {
        UnityEngine.Debug.Log ("Dummy Social: Load Scores");
    }

    public void LoadScores(ILeaderboard board, Action<bool> callback)
    {
        UnityEngine.Debug.Log ("Dummy Social: Load Scores");
    }

    public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
    {
        UnityEngine.Debug.Log ("Dummy Social: Load Users");
    }

    /// <summary>
    /// The progress is discarded and no callback runs, so a lambda such as the one
    /// SocialManager.UnlockAchievement passes never executes.
    /// </summary>
    public void ReportProgress(string achievementID, double progress, Action<bool> callback)
    {
        UnityEngine.Debug.Log ("Dummy Social: Report Progress");
    }

    public void ReportScore(long score, string board, Action<bool> callback)
    {
        UnityEngine.Debug.Log ("Dummy Social: Report Score");
    }

    public void ShowAchievementsUI()
    {
        UnityEngine.Debug.Log ("Dummy Social: Show Achievements UI");
    }

    public void ShowLeaderboardUI()
    {
        UnityEngine.Debug.Log ("Dummy Social: Show Leaderboard UI");
    }
}
