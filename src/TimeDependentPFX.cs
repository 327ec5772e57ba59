/*
 * Keeps a particle system's playback speed in step with the game simulation, setting it each frame
 * to the controller's normalized game speed, or to 0 while the simulation is paused.
 */
using UnityEngine;

public class TimeDependentPFX : MonoBehaviour 
{
	ParticleSystem system;

    private GameSimulationController controller = null;

	void Awake ()
	{
		system = GetComponent<ParticleSystem>();	
	}

	void Update () 
	{
        // The lookup is retried every frame until a Kittyville scene root supplies a controller;
        // until then the particle speed is left unchanged.
        if (controller == null && Top.Instance != null)
        {
            KittyvilleSceneRoot sceneRoot = Top.Instance.sceneRoot as KittyvilleSceneRoot;
            if (sceneRoot != null)
            {
                controller = sceneRoot.gameSimulationController;
            }
        }

        if (controller != null)
        {
            var main = system.main;

            float speed = controller.currentNormalizedGameSpeed;
            if (controller.IsPaused)
            {
                speed = 0;
            }
            main.simulationSpeed = speed;
        }
    }
}
