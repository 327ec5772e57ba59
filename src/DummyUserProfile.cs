/*
 * Supplies a fixed user profile: offline, not a friend, with a constant name and id and no image.
 * DummyLocalUser inherits these values.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class DummyUserProfile : IUserProfile
{
    public string userName { get { return "dummy user"; } }
    public string id { get { return "remote"; } }
    public bool isFriend { get { return false; } }
    public UserState state { get { return UserState.Offline; } }
    public Texture2D image { get { return null; } }
}
