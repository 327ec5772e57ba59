using UnityEngine;
using System.Collections;
using IsoTools;

/// <summary>
/// Base class for all decorations
/// </summary>
public class KittyvilleDecoration : MonoBehaviour {
	
	[SerializeField] GameObject[] nightTimeParents;
	/// <summary>
	/// Only one lights request runs at a time; other requests are dropped while it waits, not
	/// queued.
	/// </summary>
	bool isChanging = false;
	int runningChanges = 0;
	
	[HideInInspector]
	public IsoObject isoObject;
	
	/// <summary>
	/// The type of decoration stored in MapData
	/// </summary>
	public GameMap.Decoration.DecorationType type;
	
	/// <summary>
	/// Adjacent roads
	/// </summary>
	protected bool nw, ne, sw, se;
	
	/// <summary>
	/// Seed used to control randomization for this decoration
	/// </summary>
	protected int seed;
	
	
	protected virtual void Awake() {
		isoObject = GetComponent<IsoObject>();
	}
	
	public void SetNightLightsOn(bool lightsOn, bool instantlyTurnOff) {
		bool wasChanging = isChanging;
		for (int i = 0; i < nightTimeParents.Length; i++) {
			isChanging = wasChanging;
			SetNightLightsOn(lightsOn, instantlyTurnOff, nightTimeParents[i]);
		}
		isChanging = wasChanging || runningChanges > 0;
	}

	public void SetNightLightsOn(bool lightsOn, bool instantlyTurnOff, GameObject nightTimeParent) {
		// Only acts when the state would change; an instant request always switches off, whatever
		// lightsOn asks for.
		if (nightTimeParent != null && nightTimeParent.activeSelf != lightsOn) {
			if (instantlyTurnOff) {
				SceneToolbox.SetActive(nightTimeParent, false);
			}
			else if (!isChanging) {
				isChanging = true;
				runningChanges++;
				// The delay lies between 0 and 30 game-time seconds, so lights on one street come
				// on at staggered moments.
				StartCoroutine(TurnOnSequence(nightTimeParent, lightsOn, UnityEngine.Random.Range(0f, 0.1f) * 300));
			}
		}
	}
	
	IEnumerator TurnOnSequence(GameObject nightTimeParent, bool lightsOn, float delay) {
		// Waits at least one frame even when the delay is zero.
		yield return 0;
		while (delay > 0) {
			delay -= GameWorld.GameTime.DeltaTime;
			yield return 0;
		}
		
		SceneToolbox.SetActive(nightTimeParent, lightsOn);
		runningChanges--;
		isChanging = runningChanges > 0;
	}
	
	/// <summary>
	/// Initialize the decoration
	/// </summary>
	public virtual void Init(int seed, bool[] adjacentRoads) {
		this.seed = seed;
		
		// A null array keeps the previous road flags. The array order is nw, se, sw, ne, not the
		// declared order.
		if(adjacentRoads != null) {
			nw = adjacentRoads[0];
			se = adjacentRoads[1];
			sw = adjacentRoads[2];
			ne = adjacentRoads[3];
		}
	}
}
