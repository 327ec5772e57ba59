using UnityEngine;
using IsoTools;

/// <summary>
/// Decoration object for street lights
/// </summary>
public class KittyvilleStreetLights : KittyvilleDecoration {
	
	/// <summary>
	/// The light to show when there is a road to the north
	/// </summary>
	public GameObject topLight;
	
	/// <summary>
	/// The light to show when there is a road to the south
	/// </summary>
	public GameObject bottomLight;
	
	/// <summary>
	/// The light to show when there is a road to the east
	/// </summary>
	public GameObject leftLight;
	
	/// <summary>
	/// The light to show when there is a road to the west
	/// </summary>
	public GameObject rightLight;
	
	protected override void Awake() {
		base.Awake();
		type = GameMap.Decoration.DecorationType.StreetLights;
	}
	
	public override void Init(int seed, bool[] adjacentRoads) {
		base.Init(seed, adjacentRoads);
		
		int numConnections = 0;
		
		// This loop reads adjacentRoads even when it is null, unlike the base Init.
		for (int i = 0; i < adjacentRoads.Length; i++) {
			if (adjacentRoads[i]) {
				numConnections++;
			}
		}
		
		// With two roads the lights face the opposite way from every other count. For example, se
		// and ne lit give leftLight with two roads but rightLight with three.
		if(numConnections == 2) {
			SceneToolbox.SetActive(leftLight, se && ne);
		
			SceneToolbox.SetActive(rightLight, sw && nw);
		
			SceneToolbox.SetActive(topLight, sw && se);
			
			SceneToolbox.SetActive(bottomLight, nw && ne);
		}
		else {
			SceneToolbox.SetActive(rightLight, se && ne);
			
			SceneToolbox.SetActive(leftLight, sw && nw);
			
			SceneToolbox.SetActive(bottomLight, sw && se);
			
			SceneToolbox.SetActive(topLight, nw && ne);
		}
	}
}
