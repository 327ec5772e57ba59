/*
 * Empty component that RainVisualsController finds among children to hide rain when it is dry.
 */
using UnityEngine;

public class RainParticleSystem : MonoBehaviour {
	void Start () {
	
	}
	
	void Update () {
	
	}
}
