/*
 * Assembles a full kitty from a body sprite and a head sprite taken from one sprite collection.
 * Changing the body moves the head to the offset listed for that body name. It also shows only the
 * props whose body name matches.
 */
using UnityEngine;
using UnityEngine.Events;

public class FullKitty : MonoBehaviour
{
    [System.Serializable]
    public class BodyHeadPositionData
    {
        public string bodyName;

        public Vector2 pos;
    }

    [System.Serializable]
    public class BodyPropData
    {
        public string bodyName;

        public GameObject propObject;
    }

    public SpriteCollection fullKittySpriteCollection;

    public SpriteRenderer bodySR;

    public SpriteRenderer headSR;

    public BodyHeadPositionData[] headPositionDataArray;

    public BodyPropData[] propDataArray;

    /// <summary>
    /// Applies head position and props for whatever body sprite is assigned in the scene. It relies
    /// on that sprite's name also existing in the collection.
    /// </summary>
    private void Awake()
    {
        ChangeBody(bodySR.sprite.name);
    }

    public void ChangeBody(string name)
    {
        bodySR.sprite = fullKittySpriteCollection.GetSpriteByName(name);
        
        // The head is moved only when the body sprite resolved. Among the entries that match, the
        // first one wins.
        if(bodySR.sprite != null)
        {
            BodyHeadPositionData data = null;

            for (int i = 0; i < headPositionDataArray.Length; ++i)
            {
                if (ToolBox.StringCompare(headPositionDataArray[i].bodyName, name))
                {
                    data = headPositionDataArray[i];
                    break;
                }
            }

            if (data != null)
            {
                // Only x and y come from the data; the head keeps its current z.
                headSR.transform.localPosition = new Vector3(data.pos.x, data.pos.y, headSR.transform.localPosition.z);
            }
        }
        
        // This runs even when the body sprite lookup failed. Every prop matching the name is
        // shown, and every other prop is hidden.
        for (int i = 0; i < propDataArray.Length; ++i)
        {
            if (ToolBox.StringCompare(propDataArray[i].bodyName, name))
            {
                SceneToolbox.SetActive(propDataArray[i].propObject, true);
            }
            else
            {
                SceneToolbox.SetActive(propDataArray[i].propObject, false);
            }
        }
    }

    public void ChangeHead(string name)
    {
        headSR.sprite = fullKittySpriteCollection.GetSpriteByName(name);
    }
}
