/*
 * Stands in for the signed-in user. It reuses DummyUserProfile's fixed identity, returns an empty
 * friends list, and answers authentication and friend loading by logging and reporting success
 * straight away.
 */
using System;
using UnityEngine.SocialPlatforms;

public class DummyLocalUser : DummyUserProfile, ILocalUser
{
    public IUserProfile[] friends { get { return new DummyUserProfile[0]; } }
    /// <summary>
    /// This stays false even after Authenticate reports success, so any code that checks
    /// authenticated treats this user as signed out.
    /// </summary>
    public bool authenticated { get { return false; } }
    public bool underage { get { return false; } }

    /// <summary>
    /// The callback runs before Authenticate returns; a null callback is skipped.
    /// </summary>
    public void Authenticate(Action<bool> callback)
    {
        UnityEngine.Debug.Log("Dummy Social LocalUser: Auth");
        if (callback != null)
        {
            callback(true);
        }
    }

    public void Authenticate(Action<bool, string> callback)
    {
        UnityEngine.Debug.Log("Dummy Social LocalUser: Auth");
        if (callback != null)
        {
            callback(true, string.Empty);
        }
    }

    public void LoadFriends(Action<bool> callback)
    {
        UnityEngine.Debug.Log ("Dummy Social LocalUser: Load Friends");
        if (callback != null)
        {
            callback(true);
        }
    }
}
