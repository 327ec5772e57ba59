using UnityEngine;
using IsoTools;

/// <summary>
/// Decoration object for postboxes
/// </summary>
public class KittyvillePostboxes : KittyvilleDecoration {
	
	/// <summary>
	/// The postbox sprites to show when the decoration is in an N-S orientation
	/// </summary>
	public GameObject[] spriteWE;

	/// <summary>
	/// The postbox sprites to show when the decoration is in a W-E orientation
	/// </summary>
	public GameObject[] spriteNS;
	
	protected override void Awake() {
		base.Awake();
		type = GameMap.Decoration.DecorationType.Postbox;
	}
	
	public override void Init(int seed, bool[] adjacentRoads) {
		base.Init(seed, adjacentRoads);
		
		UnityEngine.Random.State oldState = UnityEngine.Random.state;
		
		UnityEngine.Random.InitState(seed);
		int whichPostbox = 0;
		// The same seed always picks the same postbox: index 1 with about a 40% chance, otherwise
		// index 0.
		if(UnityEngine.Random.value > 0.6f){
			whichPostbox = 1;
		}
		
		// spriteWE must be at least as long as spriteNS.
		for (int i = 0; i < spriteNS.Length; i++) {
			bool isActive = i == whichPostbox && nw && se && !sw && !ne;
			SceneToolbox.SetActive(spriteNS[i], isActive);
			
			isActive = i == whichPostbox && !nw && !se && sw && ne;
			SceneToolbox.SetActive(spriteWE[i], isActive);
		}
		
		UnityEngine.Random.state = oldState;
	}
}
