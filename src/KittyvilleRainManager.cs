/*
 * Starts and stops rain and splash particles to follow the game's raining state, and ties their
 * playback speed to game speed. The rain system is re-anchored through AnchorSpriteToCamera at
 * start, when rain begins and after every zoom change.
 */
using System;
using UnityEngine;

public class KittyvilleRainManager : MonoBehaviour
{
    public ParticleSystem rainPS;
    public ParticleSystem splashPS;
    public ZoomCamera zoomCamera;
    public GameSimulationController gameSimulationController;

    AnchorSpriteToCamera anchor;
  
    DateTime lastUpdateDateTime;
    bool isRaining = false;
    public float psMaxSimSpeed = 2f;

    public void Awake()
    {
        rainPS.Stop();
        rainPS.Clear();
        splashPS.Stop();
        splashPS.Clear();
        anchor = rainPS.GetComponent<AnchorSpriteToCamera>();
        zoomCamera.onZoomChanged += OnCameraZoomChanged;
    }

    private void Start()
    {
        anchor.Anchor();
        lastUpdateDateTime = GameWorld.GameTime.CurrentDateTime;
    }

    public void Update()
    {
        if(isRaining && !GameWorld.GameState.isRaining)
        {
            // The local flag is cleared only once the rain system is found playing.
            if(rainPS.isPlaying)
            {
                rainPS.Stop();
                splashPS.Stop();
                isRaining = false;
            }
        }
        else if(!isRaining && GameWorld.GameState.isRaining)
        {
            anchor.Anchor();           
            rainPS.Play();
            splashPS.Play();
            isRaining = true;
        }

        if(rainPS.isPlaying)
        {
            // Lerp clamps the normalized speed to 0..1; with psMaxSimSpeed 2, a speed of 0.5 gives
            // 1.5, and a pause sets 0, which freezes the particles.
            float newSimSpeed = Mathf.Lerp(1f, psMaxSimSpeed, gameSimulationController.currentNormalizedGameSpeed);

            if(gameSimulationController.IsPaused)
            {
                newSimSpeed = 0f;
            }

            ParticleSystem.MainModule currentSettings = rainPS.main;
            // MainModule is a struct, but setting a property through it writes straight to the
            // particle system.
            currentSettings.simulationSpeed = newSimSpeed;

            currentSettings = splashPS.main;
            currentSettings.simulationSpeed = newSimSpeed;
        }
    }

    private void OnCameraZoomChanged(Vector3 zoomScreenPosition, Vector3 zoomWorldPosition)
    {
        anchor.Anchor();
    }
}
