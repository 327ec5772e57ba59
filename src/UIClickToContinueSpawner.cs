/*
 * Creates one instance of the continue prompt prefab as a child of this object when it wakes.
 */
using UnityEngine;

public class UIClickToContinueSpawner : MonoBehaviour
{
	public UIClickToContinue clickToContinuePrefab;

	void Awake()
	{
		GameObject uiContinue = Object.Instantiate(clickToContinuePrefab.gameObject, transform);
	}
}
