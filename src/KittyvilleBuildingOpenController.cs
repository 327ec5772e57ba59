/*
 * Shows or hides a building's extra objects and particle effects depending on whether its location
 * is open at the current game hour. It collects particle systems once in Start, applies the
 * current hour there and in ForceUpdate, and otherwise reacts to the simulation's HourChanged
 * event while enabled.
 */
using UnityEngine;

[RequireComponent(typeof(KittyvilleBuilding))]
public class KittyvilleBuildingOpenController : MonoBehaviour
{
    public GameObject[] objectsToHideWhenClosed;

    public GameObject[] particleSystemsToStopWhenClosed;
    private BetterList<ParticleSystem> storedParticleSystems;

    private KittyvilleBuilding kittyvilleBuilding;

    private void Start()
    {
        storedParticleSystems = new BetterList<ParticleSystem>();

        for (int i = 0; i < particleSystemsToStopWhenClosed.Length; i++)
        {
            // The true argument includes inactive children, so effects under hidden objects are
            // still collected.
            ParticleSystem[] particleSystems = particleSystemsToStopWhenClosed[i].GetComponentsInChildren<ParticleSystem>(true);
            storedParticleSystems.AddRange(particleSystems);
        }

        OnGameTimeHourChanged(GameWorld.GameTime.CurrentHour);
    }

    private void OnEnable()
    {
        if (kittyvilleBuilding == null)
        {
            kittyvilleBuilding = GetComponent<KittyvilleBuilding>();
        }

        // Removing before adding keeps a single subscription if OnEnable runs more than once.
        GameWorld.GameState.gameSimulation.HourChanged -= OnGameTimeHourChanged;
        GameWorld.GameState.gameSimulation.HourChanged += OnGameTimeHourChanged;
    }

    private void OnDisable()
    {
        GameWorld.GameState.gameSimulation.HourChanged -= OnGameTimeHourChanged;
    }

    private void OnDestroy()
    {
        GameWorld.GameState.gameSimulation.HourChanged -= OnGameTimeHourChanged;
    }

    private void OnGameTimeHourChanged(int hour)
    {
        // The building is treated as closed when no Building is linked or its key is empty.
        bool isOpen = false;
        if (kittyvilleBuilding.building != null && !string.IsNullOrEmpty(kittyvilleBuilding.building.spreadsheetKey))
        {
            isOpen = LocationHelper.IsLocationOpen(kittyvilleBuilding.building.spreadsheetKey, hour);
        }

        for (int i = 0; i < objectsToHideWhenClosed.Length; i++)
        {
            SceneToolbox.SetActive(objectsToHideWhenClosed[i], isOpen);
        }

        for (int i = 0; i < storedParticleSystems.size; i++)
        {
            // Play and Stop are called only when the state changes, so running effects are not
            // restarted each hour.
            if (isOpen && !storedParticleSystems[i].isPlaying)
            {
                storedParticleSystems[i].Play();
            }
            else if (!isOpen && storedParticleSystems[i].isPlaying)
            {
                storedParticleSystems[i].Stop();
            }
        }
    }

    public void ForceUpdate()
    {
        OnGameTimeHourChanged(GameWorld.GameTime.CurrentHour);
    }
}
