/*
 * Tints a set of shared materials and the cloud renderer between day and night colours from the
 * game clock, and switches building, decoration and traffic night lights. Start works out the
 * phase, applies the tint and sets every light at once; in play mode it then subscribes to the
 * simulation's hourly event. Update re-tints every frame while playing, while in the editor (the
 * class runs in edit mode) it forces the day colours. The hourly handler re-evaluates building,
 * decoration and traffic lights, with the phase kept in one private field.
 */
using UnityEngine;

[ExecuteInEditMode]
public class KittyvilleDayNightManager : MonoBehaviour
{
	public KittyvilleBuilder builder;

	public Material[] dayNightMaterials;
	public Color dayColor;
	public Color nightColor;

	public RenderCloudsCamera cloudsRenderer;
	public Color dayCloudsColor;
	public Color nightCloudsColor;

	public float sunsetStartHour = 18;
	public float sunsetEndHour = 22.5f;

	public float sunriseStartHour = 5.50f;
	public float sunriseEndHour = 7.00f;

	/// <summary>
	/// Phase of the day, written by CheckDayNightState and UpdateDayNight and read only by
	/// UpdateDayNight to choose the tint.
	/// </summary>
	private DayNightState dayNightState;

	public enum DayNightState
	{
		Day,
		Night,
		Sunrise,
		Sunset,
	}

	private KittyvilleController controller;

	void Awake()
	{
		controller = GetComponent<KittyvilleController>();
	}

	void Start()
	{
		CheckDayNightState();

		UpdateDayNight();

		UpdateBuildingsInGameWorld(GameWorld.GameTime.CurrentHour, true);

		if (Application.isPlaying)
		{
			// Only play mode subscribes, which matches the play-mode check in OnDestroy that
			// detaches the handler.
			GameWorld.GameState.gameSimulation.HourChanged += new GameSimulation.HourChangedHandler(OnGameTimeHourChanged);
		}
	}

	void OnDestroy()
	{
		if (Application.isPlaying)
		{
			// A new delegate over the same method and instance compares equal, so this removes the
			// one added in Start.
			GameWorld.GameState.gameSimulation.HourChanged -= new GameSimulation.HourChangedHandler(OnGameTimeHourChanged);
		}
	}

	void Update()
	{
		// In the editor the materials are held at the day colours rather than following the game
		// clock.
		if(!Application.isPlaying)
		{
			this.UpdateMaterial(dayColor);
			this.UpdateCloudsColor(dayCloudsColor);
		}
		else
		{
			UpdateDayNight ();
		}
   	}

	/// <summary>
	/// Lights follow LocationHelper.IsNightTime, except for houses: a house with no couple stays
	/// dark, and when both partners have an activity this hour it is lit only if character1 is not
	/// on HomeTime and character2 is not asleep; if either activity is null the night value stands.
	/// </summary>
	public void SetBuildingNightTime(KittyvilleBuilding kittyvilleBuilding, int currentHour)
	{
		bool buildingTurnOn = LocationHelper.IsNightTime();
		
		if(buildingTurnOn && LocationHelper.IsLocationAHouse(kittyvilleBuilding.building.townKey))
		{
			if(kittyvilleBuilding.building.couple == null)
			{
				buildingTurnOn = false;
			}
			else
			{
				// Each partner's activity is read at the same hour, character1Activity from character1 and
				// character2Activity from character2.
				ScheduleActivity character1Activity = kittyvilleBuilding.building.couple.character1.schedule.Today.GetScheduleActivityForHour(currentHour);
				ScheduleActivity character2Activity = kittyvilleBuilding.building.couple.character2.schedule.Today.GetScheduleActivityForHour(currentHour);
				
				if(character1Activity != null && character2Activity != null)
				{
					buildingTurnOn = character1Activity.scheduleType != ScheduleActivityType.HomeTime && character2Activity.scheduleType != ScheduleActivityType.Sleep;
				}	
			}
		}
		
		kittyvilleBuilding.SetNightLightsOn(buildingTurnOn);
	}

	private void CheckDayNightState()
	{
		// Hour plus minutes as a fraction, e.g. hour 18 and minute 45 give 18.75.
		float currentHour = GameWorld.GameTime.CurrentHour;
		currentHour += GameWorld.GameTime.CurrentDateTime.Minute / 60f;

		if(currentHour >= sunriseEndHour && currentHour < sunsetStartHour)
		{
			dayNightState = DayNightState.Day;
		}
		else if(currentHour >= sunsetStartHour && currentHour < sunsetEndHour)
		{
			dayNightState = DayNightState.Sunset;
		}
		else if((currentHour >= sunsetEndHour && currentHour < 24) || currentHour < sunriseStartHour)
		{
			dayNightState = DayNightState.Night;
		}
		else if(currentHour >= sunriseStartHour && currentHour < sunriseEndHour)
		{
			dayNightState = DayNightState.Sunrise;
		}
	}

	private void UpdateDayNight()
	{
		float currentHour = GameWorld.GameTime.CurrentHour;
		currentHour += GameWorld.GameTime.CurrentDateTime.Minute / 60f;
		
		// Thresholds are tested from latest to earliest; with the defaults 23.0 is Night, 19.0
		// Sunset, 12.0 Day, 6.0 Sunrise and 3.0 Night again.
		if(currentHour >= sunsetEndHour)
		{
			dayNightState = DayNightState.Night;
		}
		else if(currentHour >= sunsetStartHour)
		{	
			dayNightState = DayNightState.Sunset;
		}
		else if(currentHour >= sunriseEndHour)
		{	
			dayNightState = DayNightState.Day;
		}
		else if(currentHour >= sunriseStartHour)
		{
			dayNightState = DayNightState.Sunrise;
		}
		else
		{
			dayNightState = DayNightState.Night;
		}

		if(dayNightState == DayNightState.Sunset)
		{
			// Fraction of the way through sunset, e.g. 20.25 with the defaults gives (20.25 - 18)
			// / 4.5 = 0.5, a colour halfway between day and night.
			float lerpVal = (currentHour - sunsetStartHour) / (sunsetEndHour - sunsetStartHour);

			if(currentHour >= sunsetEndHour)
			{
				lerpVal = 1;
			}

			Color color = Color.Lerp(dayColor, nightColor, Mathf.Clamp(lerpVal, 0, 1));
			Color cloudsColor = Color.Lerp(dayCloudsColor, nightCloudsColor, Mathf.Clamp(lerpVal, 0, 1));
			
			this.UpdateMaterial(color);
			this.UpdateCloudsColor(cloudsColor);
		}
		else if(dayNightState == DayNightState.Sunrise)
		{
			// Same idea in reverse for sunrise, e.g. 6.25 gives 0.75 / 1.5 = 0.5 between night and
			// day.
			float lerpVal = (currentHour - sunriseStartHour) / (sunriseEndHour - sunriseStartHour);

			if(currentHour >= sunriseEndHour)
			{
				lerpVal = 1;
			}

			Color color = Color.Lerp(nightColor, dayColor, Mathf.Clamp(lerpVal, 0, 1));
			Color cloudsColor = Color.Lerp(nightCloudsColor, dayCloudsColor, Mathf.Clamp(lerpVal, 0, 1));

			this.UpdateMaterial(color);
			this.UpdateCloudsColor(cloudsColor);
		}
		else if(dayNightState == DayNightState.Day)
		{
			this.UpdateMaterial(dayColor);
			this.UpdateCloudsColor(dayCloudsColor);
		}
		else if(dayNightState == DayNightState.Night)
		{
			this.UpdateMaterial(nightColor);
			this.UpdateCloudsColor(nightCloudsColor);
		}
	}

	/// <summary>
	/// Writes "_Color" on every non-null material in the array; because a material is shared, every
	/// renderer using it changes together.
	/// </summary>
	private void UpdateMaterial(Color color)
	{
		for(int i =0; i < this.dayNightMaterials.Length; i++)
		{
			if(this.dayNightMaterials[i] != null)
			{
				dayNightMaterials[i].SetColor("_Color", color);
			}
		}
	}

	private void UpdateCloudsColor(Color color)
	{
		cloudsRenderer.cloudsColor = color;
	}

	/// <summary>
	/// Runs once per game hour; building lights are updated without the instant switch-off used at
	/// start, and traffic lights follow the global night flag.
	/// </summary>
	private void OnGameTimeHourChanged(int hour)
	{
		UpdateBuildingsInGameWorld(hour, false);
		bool isNight = LocationHelper.IsNightTime();
		controller.traffic.SetNightLightsOn(isNight);
	}

	/// <summary>
	/// Does nothing outside play mode; instantlyTurnDecorationsOff is passed straight to each
	/// decoration, and Start passes true.
	/// </summary>
	public void UpdateBuildingsInGameWorld(int currentHour, bool instantlyTurnDecorationsOff)
	{
		if(Application.isPlaying)
		{
			
			for(int i = 0; i < GameWorld.GameState.kittyvilleBuildings.size; i++)
			{
				// Game-state buildings with no scene counterpart come back null and are skipped.
				KittyvilleBuilding kittyvilleBuilding = builder.FindKittyvilleBuildingForBuilding(GameWorld.GameState.kittyvilleBuildings[i]);
				
				if(kittyvilleBuilding != null)
				{
					SetBuildingNightTime(kittyvilleBuilding, currentHour);
				}
			}

			bool isNightTime = LocationHelper.IsNightTime();

			for(int i = 0; i < builder.kittyvilleDecorationList.size; i++)
			{
				builder.kittyvilleDecorationList[i].SetNightLightsOn(isNightTime, instantlyTurnDecorationsOff);		
			}
		}
	}
}
