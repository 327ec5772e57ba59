/*
 * The first time the object is enabled, spawns one copy of the effect as a child with identity
 * local position, rotation and scale. Later enables reuse that copy.
 */
using UnityEngine;

public class InstantiateEffect : MonoBehaviour
{
    public GameObject effect;

    private GameObject effectInstance;

	public void OnEnable()
	{
		if(effectInstance == null)
		{
			GameObject instance = GameObject.Instantiate(effect, transform) as GameObject;
			instance.transform.localPosition = Vector3.zero;
			instance.transform.localScale = Vector3.one;
			instance.transform.localRotation = Quaternion.identity;
			effectInstance = instance;
		}
	}
}
