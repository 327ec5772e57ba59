/*
 * Image that swaps its sprite by name, looking it up in its SpriteCollection.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIImage : Image
{
    public SpriteCollection collection;

    public void ChangeSprite(string spriteName)
    {
        sprite = collection.GetSpriteByName(spriteName);
    }
}
