/*
 * Holds inspector references to a builder, scene root, picture maker, game clock and smoke prefab.
 */
using UnityEngine;

public class KittyvilleTesting : MonoBehaviour
{
    private static bool debugKeysOn;

    public KittyvilleBuilder builder;

    public KittyvilleSceneRoot sceneRoot;

    public CharacterPictureMaker characterPictureMaker;

    public UIGameClock gameClock;

    public GameObject smokePrefab;
}
