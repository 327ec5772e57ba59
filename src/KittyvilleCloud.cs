/*
 * Keeps a cloud particle system pinned to a viewport position, runs its simulation at the game's
 * pace and switches its colour gradient when rain starts or stops. Awake caches the original
 * colour-over-lifetime keys and builds a flat rain gradient. LateUpdate, which also runs in edit
 * mode, repositions the cloud, finds the simulation controller through the scene root and swaps
 * gradients on rain transitions.
 */
using UnityEngine;

[ExecuteInEditMode]
public class KittyvilleCloud : MonoBehaviour
{
    public Vector2 viewportPos;
    public ZoomCamera zoomCamera;
    public Color rainCloudColor = Color.white;

    private ParticleSystem system;
    private ParticleSystem.Particle[] particles;
    private Transform trans;
    private Color startColor;
    private Color middleColor;
    private bool isRaining;
    private GameSimulationController controller;
    private GradientColorKey[] regularColorKeyArray;
    private GradientColorKey[] rainingColorKeyArray;

    private void Awake()
    {
        system = GetComponent<ParticleSystem>();
        trans = transform;

        startColor = system.main.startColor.color;

        middleColor = startColor;
        middleColor.a = 0;

        ParticleSystem.ColorOverLifetimeModule coloring = system.colorOverLifetime;
        // The original colour keys are kept so the regular gradient can be restored when rain
        // stops.
        regularColorKeyArray = coloring.color.gradient.colorKeys;
        // Two keys of the same colour at both ends give a constant rain colour over a particle's
        // lifetime.
        rainingColorKeyArray = new GradientColorKey[] {new GradientColorKey(rainCloudColor,0f), new GradientColorKey(rainCloudColor,1f)};
    }

    private void LateUpdate()
    {
        //Viewport stuff
        Vector3 worldPosition = zoomCamera.GetWorldPositionAtZoomLevel(viewportPos, zoomCamera.maxZoomSize);
        // The position comes from viewportPos at the maximum zoom size rather than the current
        // zoom, and depth is cleared first in world space and then in local space.
        worldPosition.z = 0;
        trans.position = worldPosition;
        trans.localPosition = new Vector3(trans.localPosition.x, trans.localPosition.y, 0);

        // The controller is looked up each frame until the scene root provides one.
        if (controller == null && Top.Instance != null)
        {
            KittyvilleSceneRoot root = Top.Instance.sceneRoot as KittyvilleSceneRoot;
            if (root != null)
            {
                controller = root.gameSimulationController;
            }
        }

        if (controller != null)
        {
            ParticleSystem.MainModule mainModule = system.main;

            // Particles follow the normalized game speed and freeze at 0 while the game is paused.
            float pace = controller.currentNormalizedGameSpeed;
            if (controller.IsPaused)
            {
                pace = 0;
            }

            mainModule.simulationSpeed = pace;
            //Rain particle stuff
            if (GameWorld.GameState.isRaining && !isRaining)
            {
                // In the editor, the rain keys are refreshed from rainCloudColor at each rain
                // start, so inspector changes take effect.
                if (Application.isEditor)
                {
                    for (int i = 0; i < rainingColorKeyArray.Length; i++)
                    {
                        rainingColorKeyArray[i].color = rainCloudColor;
                    }
                }
                // The local flag limits gradient swaps to changes in rain state.
                isRaining = true;
                ChangeParticleSystemColor(rainingColorKeyArray);
            }
            else if (!GameWorld.GameState.isRaining && isRaining)
            {
                isRaining = false;
                ChangeParticleSystemColor(regularColorKeyArray);
            }
        }
    }

    private void InitializeIfNeeded()
    {
        if (system == null)
        {
            system = GetComponent<ParticleSystem>();
        }

        if (particles == null || particles.Length < system.main.maxParticles)
        {
            particles = new ParticleSystem.Particle[system.main.maxParticles];
        }
    }

    private void ChangeParticleSystemColor(GradientColorKey[] colorKeyArray)
    {
        ParticleSystem.ColorOverLifetimeModule colorModule = system.colorOverLifetime;
        ParticleSystem.MinMaxGradient colorGradient = colorModule.color;
        // The alpha keys are kept, and the gradient struct is assigned back so the module picks up
        // the change.
        colorGradient.gradient.SetKeys(colorKeyArray, colorGradient.gradient.alphaKeys);
        colorModule.color = colorGradient;
    }
}
