/*
 * Exposes inspector-set parent objects for a loaded scene's background, foreground and kept
 * objects.
 */
using UnityEngine;

public class LoadedSceneRoot : MonoBehaviour {

	public GameObject backgroundParentGO;
	public GameObject foregroundParentGO;
	public GameObject objectsToKeep;
}
