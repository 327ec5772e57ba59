/*
 * Wraps Unity's active social platform, set up as Google Play Games, along with the Facebook SDK
 * for friend features. Initialise must run first: it activates Play Games, starts authenticating
 * the local user and initialises Facebook when needed. Achievement unlocks and progress updates go
 * through only while the platform user is authenticated. Each game key is translated to the
 * platform ID found in the achievements spreadsheet table. Friend features follow FriendLoginType,
 * which is fixed to Facebook.
 */
using Facebook.Unity;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

static class SocialManager
{
    public enum FriendFeaturesCondition
    {
        UsePlatform,
        UseFacebook,
        NotSupported
    }

    /// <summary>
    /// Always returns UseFacebook, so friend IDs and login state come from the Facebook SDK.
    /// </summary>
    static public FriendFeaturesCondition FriendLoginType
    {
        get 
        {
            return FriendFeaturesCondition.UseFacebook;
        }
    }

    /// <summary>
    /// True from the start of Initialise's sign-in request until OnAuthenticate runs, whatever the
    /// outcome.
    /// </summary>
    static private bool authenticating = false;

    static public bool Authenticating { get { return authenticating; } }
    
    static public void Initialise()
    {
        // Saved games are enabled in the configuration before InitializeInstance. Activate then
        // makes Play Games the platform that Social.Active returns.
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().EnableSavedGames().Build();
        PlayGamesPlatform.InitializeInstance(config);

        // Activate the Google Play Games platform
        PlayGamesPlatform.Activate();

        ISocialPlatform social = GetPlatform();
        Debug.Log(social);

        // The flag is raised before the request so that a callback running before Authenticate
        // returns still clears it.
        authenticating = true;
        social.localUser.Authenticate(OnAuthenticate);

        // The FB.IsInitialized check keeps a repeated Initialise call from initialising the SDK a
        // second time.
        if(FriendLoginType == FriendFeaturesCondition.UseFacebook && FB.IsInitialized == false)
        {
            FB.Init(FacebookInitCallback);
        }
    }

    /// <summary>
    /// An unlock is reported as 100 percent progress under the platform ID. The callback only logs
    /// success; a failure is not retried.
    /// </summary>
    static public void UnlockAchievement(string achievementKey)
    {
        ISocialPlatform social = GetPlatform();
        if (social.localUser.authenticated)
        {
            // The lambda captures this reassigned variable, so the success log prints the platform
            // ID rather than the game key.
            achievementKey = GetAchievementKeyForPlatform(achievementKey);
            social.ReportProgress(achievementKey, 100, (bool success) =>
            {
                if (success)
                {
                    Debug.Log("SOCIAL: Achievement unlocked = " + achievementKey);
                }
            });
        }
        else
        {
            Debug.LogWarning("Social user is not authenticated");
        }
    }

    static public void UpdateAchievement(string achievementKey, int current, int target)
    {
        ISocialPlatform social = GetPlatform();
        if (social.localUser.authenticated)
        {
            achievementKey = GetAchievementKeyForPlatform(achievementKey);
            
            // Example: current 3 of target 4 gives (3.0 / 4) * 100 = 75 percent. The cast to
            // double avoids integer division, which would give 0.
            double percentage = ((double)current / target) * 100f;
            Debug.Log(percentage);
            social.ReportProgress(achievementKey, percentage, null);
        }
        else
        {
            Debug.LogWarning("Social user is not authenticated");
        }
    }

    static public void ShowAchievementUI()
    {
        ISocialPlatform social = GetPlatform();
        if (social.localUser.authenticated)
        {
            social.ShowAchievementsUI();
        }
        else
        {
            Debug.LogWarning("Social user is not authenticated");
        }
    }

    static public void ResetAchievements()
    {
        Debug.LogWarning("Resetting achievements is unsupported on Google Play");        
    }

    static public void RateGame()
    {
        Application.OpenURL("market://details?id=com.example.lovelife");
    }

    /// <summary>
    /// Because FriendLoginType is fixed to UseFacebook, this returns FBLogin.userID, which
    /// FacebookInitCallback fills when a Facebook session already exists.
    /// </summary>
    static public string GetFriendFeaturesID()
    {
        switch (FriendLoginType)
        {
            case FriendFeaturesCondition.UsePlatform:
                return Social.Active.localUser.id;
            case FriendFeaturesCondition.UseFacebook:
                return FBLogin.userID;
            default:
                return string.Empty;
        }
    }

    static public bool IsLoggedInForFriendFeatures()
    {
        switch (FriendLoginType)
        {
            case FriendFeaturesCondition.UsePlatform:
                return GetPlatform().localUser.authenticated;
            case FriendFeaturesCondition.UseFacebook:
                return FB.IsLoggedIn;
            default:
                return false;
        }
    }

    /// <summary>
    /// Returns the "Android ID" cell from the row for the game key in the "achievements" table. The
    /// game key itself is never returned as a fallback.
    /// </summary>
    static string GetAchievementKeyForPlatform(string achievementKey)
    {
        SpreadsheetTable achievements = SpreadsheetDatabase.Instance.GetTable("achievements");
        string keyForPlatform = achievements.GetValue(achievementKey, "Android ID");
        achievementKey = keyForPlatform;

        return achievementKey;
    }

    /// <summary>
    /// Runs for either outcome and always clears the authenticating flag; a failure is only logged.
    /// </summary>
    static private void OnAuthenticate(bool authenticated)
    {
        if (authenticated)
        {
            ISocialPlatform social = GetPlatform();
            Debug.Log("User authenticated = " + social.localUser.userName);
        }
        else
        {
            Debug.LogError("Failed to authenticate social user.");
        }

        authenticating = false;
    }

    static private void OnAchievementsReset(bool success)
    {
        if (success)
        {
            Debug.Log("Achievements reset!");
        }
    }

    /// <summary>
    /// Copies the user ID from the current access token only when a session is already logged in;
    /// otherwise FBLogin.userID is left as it was.
    /// </summary>
    static private void FacebookInitCallback()
    {
        Debug.Log("Facebook init callback");

        if (FB.IsLoggedIn)
        {
            Debug.Log("Facebook logged in");

            FBLogin.userID = AccessToken.CurrentAccessToken.UserId;
        }
    }
    
    /// <summary>
    /// Each call reads Social.Active again, so every method follows whichever platform is active at
    /// that moment.
    /// </summary>
    static private ISocialPlatform GetPlatform()
    {
        return Social.Active;
    }
}
