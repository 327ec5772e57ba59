using UnityEngine;
using IsoTools;

/// <summary>
/// Decoration for road grate
/// </summary>
public class KittyvilleGrate : KittyvilleDecoration {
	
	
	/// <summary>
	/// The sprite when the grate is between sw and ne
	/// </summary>
	public GameObject spriteWE;
	
	/// <summary>
	/// The sprite when the grate is between nw and se
	/// </summary>
	public GameObject spriteNS;
	
	
	protected override void Awake() {
		base.Awake();
		type = GameMap.Decoration.DecorationType.Grate;
	}
	
	public override void Init(int seed, bool[] adjacentRoads) {
		base.Init(seed, adjacentRoads);
		
		// Only a straight road through the tile shows a sprite; corners, ends and crossings show
		// neither.
		SceneToolbox.SetActive(spriteNS, nw && se && !sw && !ne);
		SceneToolbox.SetActive(spriteWE, !nw && !se && sw && ne);
	}
}
