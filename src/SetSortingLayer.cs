using UnityEngine;


/// <summary>
/// This can go on the top of a scene gameobject, used for staging purposes,
/// and will adjust all sprites OR particle systems in the hierarchy to the specified layer.
/// </summary>
[ExecuteInEditMode]
public class SetSortingLayer : MonoBehaviour
{
	/// <summary>
	/// Under ExecuteInEditMode this also runs in the editor, so the layer is applied while staging
	/// as well as at runtime.
	/// </summary>
	public string layer = "Default";

	void Start()
	{
		Refresh();
	}

	public void SetNewLayer(string newLayer)
	{
		layer = newLayer;

		// Passing true includes inactive children, so objects enabled later still get the layer.
		SpriteRenderer[] srArray = GetComponentsInChildren<SpriteRenderer>(true);

		foreach(SpriteRenderer sr in srArray)
		{
			sr.sortingLayerName = newLayer;
		}

		ParticleSystem[] psArray = GetComponentsInChildren<ParticleSystem>(true);

		foreach(ParticleSystem ps in psArray)
		{
			// Each ParticleSystem is expected to have a ParticleSystemRenderer on the same object.
			ParticleSystemRenderer pr = ps.GetComponent<ParticleSystemRenderer>();

			pr.sortingLayerName = newLayer;
		}
	}

	public void Refresh()
	{
		SetNewLayer(layer);
	}
	
}
