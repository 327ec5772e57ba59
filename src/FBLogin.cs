using System;
using System.Collections.Generic;
using Facebook.Unity;

/// <summary>
/// The player's Facebook sign-in for the friend features. userID holds the signed-in user's ID,
/// and is empty while nobody is signed in.
/// </summary>
public static class FBLogin
{
    public static string userID = string.Empty;

    private static readonly List<string> readPermissions = new List<string> { "public_profile", "user_friends" };

    /// <summary>
    /// Asks the player to sign in; the callback gets true only when a sign-in was made.
    /// </summary>
    public static void PromptForLogin(Action<bool> callback)
    {
        FB.LogInWithReadPermissions(readPermissions, (ILoginResult result) =>
        {
            bool success = result != null && !result.Cancelled && string.IsNullOrEmpty(result.Error) && FB.IsLoggedIn;

            if (success && AccessToken.CurrentAccessToken != null)
            {
                userID = AccessToken.CurrentAccessToken.UserId;
            }

            if (callback != null)
            {
                callback(success);
            }
        });
    }

    public static void Logout()
    {
        FB.LogOut();
        userID = string.Empty;
    }
}
