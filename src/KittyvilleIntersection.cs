using UnityEngine;
using IsoTools;

/// <summary>
/// Decoration object for an intersection
/// </summary>
public class KittyvilleIntersection : KittyvilleDecoration {
	
	/// <summary>
	/// SW traffic signal
	/// </summary>
	public GameObject signalSW;
	
	/// <summary>
	/// SE traffic signal
	/// </summary>
	public GameObject signalSE;
	
	/// <summary>
	/// NW traffic signal
	/// </summary>
	public GameObject signalNW;
	
	/// <summary>
	/// NE traffic signal
	/// </summary>
	public GameObject signalNE;
	
	/// <summary>
	/// SW crosswalk
	/// </summary>
	public GameObject crosswalkSW;
	
	/// <summary>
	/// SE crosswalk
	/// </summary>
	public GameObject crosswalkSE;
	
	/// <summary>
	/// NW crosswalk
	/// </summary>
	public GameObject crosswalkNW;
	
	/// <summary>
	/// NE crosswalk
	/// </summary>
	public GameObject crosswalkNE;
	
	/// <summary>
	/// Whether this intersection is showing traffic signals
	/// </summary>
	public bool showingSignals;
	
	
	protected override void Awake() {
		base.Awake();
		type = GameMap.Decoration.DecorationType.Intersection;
	}
	
	public override void Init (int seed, bool[] adjacentRoads)
	{
		base.Init (seed, adjacentRoads);
		
		// The global random state is saved and restored, so seeding here does not disturb other
		// random code.
		UnityEngine.Random.State oldState = UnityEngine.Random.state;
		
		UnityEngine.Random.InitState(seed);
			
		// A single roll drives both flags: above 0.5 gives signals and crosswalks, 0.3 to 0.5
		// gives crosswalks only, and 0.3 or below gives neither.
		float percent = UnityEngine.Random.value;
		
		showingSignals = percent > 0.5f;
		bool showingCrosswalk = percent > 0.3f;
		
		// showingSignals already implies showingCrosswalk, so that second check has no effect.
		SceneToolbox.SetActive(signalSW, sw && showingSignals && showingCrosswalk);
		SceneToolbox.SetActive(crosswalkSW, sw && showingCrosswalk);
		
		SceneToolbox.SetActive(signalSE, se && showingSignals && showingCrosswalk);
		SceneToolbox.SetActive(crosswalkSE, se && showingCrosswalk);
		
		SceneToolbox.SetActive(signalNW, nw && showingSignals && showingCrosswalk);
		SceneToolbox.SetActive(crosswalkNW, nw && showingCrosswalk);
		
		SceneToolbox.SetActive(signalNE, ne && showingSignals && showingCrosswalk);
		SceneToolbox.SetActive(crosswalkNE, ne && showingCrosswalk);
		
		UnityEngine.Random.state = oldState;
	}
}
