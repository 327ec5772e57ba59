/*
 * Serializable set of sprites, a beams object, a smoke transform, and scale, offset and size
 * values describing one car's look.
 */
using UnityEngine;

[System.Serializable]
public class KittyvilleCarDefinition
{
    public Sprite color;
    public Sprite shadow;
    public Sprite lights;
    public Sprite wheels;
    public Sprite windows;
    public GameObject beams;
    public Transform smoke;

    public float parentScale = 1.0f;
    public Vector2 offset = Vector2.zero;
    public Vector2 size;
}
