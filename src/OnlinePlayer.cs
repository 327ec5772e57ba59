/*
 * Holds a player's online identity and stats, and lazily loads an avatar character from a JSON
 * string and a profile picture from a cached file. Each Load method returns true at once when its
 * resource is already held. UnloadPicture releases the texture so that LoadPicture reads the file
 * again.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using FullSerializer;

public class OnlinePlayer
{
    public string id;
    public string onlineName;
    public string playerName;

    public int genderNumber = -1;
    public int sexualityNumber = -1;
    public int gameCompletedCount = 0;

    public string onlineServiceID;

    public Character avatarCharacter;
    public Texture2D pictureTexture;

    public Dictionary<string, int> statsDict = new Dictionary<string, int>();
    public int xpTotal = -1;
    public int repTotal = -1;

    public OnlinePlayer()
    {
    }

    public bool LoadCharacter(string characterStr)
    {
        fsSerializer serializer = new fsSerializer();
        return LoadCharacter(serializer, characterStr);
    }

    /// <summary>
    /// An empty string or a failed deserialization returns false and leaves avatarCharacter null,
    /// so a later call can try again.
    /// </summary>
    public bool LoadCharacter(fsSerializer serializer, string characterStr)
    {
        if (avatarCharacter == null)
        {
            avatarCharacter = new Character();
            fsData data;
            fsJsonParser.Parse(characterStr, out data);
            if (!string.IsNullOrEmpty(characterStr))
            {
                if (serializer.TryDeserialize(data, ref avatarCharacter).Succeeded)
                {
                    avatarCharacter.characterType = CharacterType.OnlineFriend;
                    return true;
                }
            }
        }
        else
        {
            return true;
        }

        avatarCharacter = null;
        return false;
    }

    public bool LoadPicture()
    {
        if (pictureTexture == null)
        {
            if (!string.IsNullOrEmpty(onlineServiceID))
            {
                // The picture is looked up by online service ID under the friendpics folder in
                // persistent storage; with no ID or no file, false is returned.
                string picPath = Application.persistentDataPath + "/friendpics/" + onlineServiceID + ".jpg";
                if (File.Exists(picPath))
                {
                    byte[] imageBytes = File.ReadAllBytes(picPath);
                    Texture2D texture = new Texture2D(64, 64);
                    // LoadImage replaces the 64 by 64 placeholder with the decoded image at its
                    // own size.
                    texture.LoadImage(imageBytes);
                    pictureTexture = texture;
                    return true;
                }
            }
        }
        else
        {
            return true;
        }

        return false;
    }

    public void UnloadPicture()
    {
        if (pictureTexture != null)
        {
            // Textures are native Unity objects that garbage collection does not free, so they are
            // destroyed explicitly.
            GameObject.Destroy(pictureTexture);
            pictureTexture = null;
        }
    }
}
