/*
 * Wraps two Facebook Graph API requests and hands their results to callbacks the caller supplies.
 * GetFriends keeps its callback in a static field that GetFriendsCallback reads when the reply
 * arrives. GetPlayerPicture captures its callback in a lambda, so each picture request keeps its
 * own callback.
 */
using Facebook.Unity;
using UnityEngine;

using System.Collections.Generic;

public static class FBGraph {

    /// <summary>
    /// Holds one pending callback only, so a second GetFriends call before the first reply replaces
    /// it, and both replies then go to the newer caller.
    /// </summary>
    private static System.Action<bool, List<object>> getFriendsCallback;

    public static void GetFriends(System.Action<bool, List<object>> callback)
    {
        getFriendsCallback = callback;
        string query = "/me/friends?fields=id,first_name,last_name,picture.width(64).height(64)&limit=100";
        FB.API(query, HttpMethod.GET, GetFriendsCallback);
    }

    private static void GetFriendsCallback(IGraphResult result)
    {
        Debug.Log("GetFriendsCallback");
        if (result.Error != null)
        {
            Debug.LogError(result.Error);
            if (getFriendsCallback != null)
            {
                getFriendsCallback(false, null);
            }
            return;
        }

        Debug.Log(result.RawResult);

        object friends;
        // The friend entries are read from the data key of the parsed reply and passed on as a
        // list of JSON objects.
        if (result.ResultDictionary.TryGetValue("data", out friends))
        {
            var friendsList = (List<object>)friends;
            if (getFriendsCallback != null)
            {
                getFriendsCallback(true, friendsList);
            }
        }
    }

    public static void GetPlayerPicture(int width, int height, System.Action<Texture2D> callback)
    {
        string picQuery = string.Format("/me/picture?g&width={0}&height={1}", width, height);

        FB.API(picQuery, HttpMethod.GET, (IGraphResult result) =>
        {
            if (result.Error != null)
            {
                Debug.LogError(result.Error);
            }
            if (result.Texture == null)
            {
                Debug.Log("PlayerPictureCallback: No Texture returned");
            }
            // The callback runs even after an error, and receives null when no texture came back.
            if (callback != null)
            {
                callback(result.Texture);
            }
        });
    }
}
