using UnityEngine;
using IsoTools;

/// <summary>
/// A Key and a Prefab
/// </summary>
[System.Serializable]
public class KittyvilleBuildingPrefabPair {
	/// <summary>
	/// The key for the prefab
	/// </summary>
	public string key;
	
	/// <summary>
	/// The Prefab
	/// </summary>
	public KittyvilleBuilding prefab;
}
