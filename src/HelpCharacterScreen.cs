/*
 * Builds a list of help choices from the planned and player events available at the current
 * building and shows one button row per choice. When a row is clicked, it turns that event into
 * game state and leaves for another scene. Populate gathers the events into the events list,
 * ShowChoices fills the entryArray rows from it, and each row's buttonIndex is the list index that
 * EventButtonClicked reads back. EventButtonClicked sets client, otherCharacter, innerFlow and
 * sometimes currentEvent, and may render a building snapshot for the loading screen. It then zooms
 * the map and changes scene after timed delays.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TMPro;

public class HelpCharacterScreen : KittyvilleScreenBase
{
	/// <summary>
	/// Holds the client of the most recently processed event; ShowChoices overwrites it for every
	/// row, so after it finishes it refers to the last row's client.
	/// </summary>
	Character character;
	Character otherCharacter;

	public TextMeshProUGUI headerText;

	public HelpCharacterScreenItem[] entryArray;

	public UIProfilePicture profilePicturePrefab;
	public GameObject profileButton;

	public RectTransform backgroundRT;
	public RectTransform cancelButton;

	/// <summary>
	/// Planned events come first, then player events; a row's buttonIndex is its index here, so
	/// this order must still match what ShowChoices displayed when a click arrives.
	/// </summary>
	BetterList<HelpEvent> events = new BetterList<HelpEvent>();

	/// <summary>
	/// Wraps one event of either kind; Populate sets exactly one of the two fields per entry.
	/// </summary>
	class HelpEvent
	{
		public PlannedEvent plannedEvent;
		public PlayerEvent playerEvent;

		/// <summary>
		/// Reads from the planned event when one is set, otherwise from the player event.
		/// </summary>
		public int characterID
		{
			get
			{
				if (plannedEvent != null)
				{
					return plannedEvent.clientCharacterID;
				}
				else
				{
					return playerEvent.clientCharacterID;
				}
			}
		}

		public int otherCharacterID
		{
			get
			{
				if (plannedEvent != null)
				{
					return plannedEvent.otherCharacterID;
				}
				else
				{
					return playerEvent.otherCharacterID;
				}
			}
		}
	}

	public void Populate()
	{
		SceneToolbox.SetActive(gameObject, true);

		Top.Instance.kittyPauseButton.Show();

		character = null;

		Building _Building = GameWorld.GameState.currentBuilding;

		if (character != null)
		{
			headerText.alignment = TextAlignmentOptions.MidlineLeft;
			_Building = LocationHelper.GetLocationOfCharacter(character);
		}
		else
		{
			headerText.alignment = TextAlignmentOptions.Center;
		}

		BetterList<PlannedEvent> _AvailablePlannedEvents = LocationHelper.PlannedEventsForCharacterAtLocationAndCurrentTime(character, _Building);
		BetterList<PlayerEvent> _AvailablePlayerEvents = LocationHelper.PlayerEventsForCharacterAtLocation(character, _Building.townKey);

		// Cleared before refilling so indices restart at zero and line up with the entryArray
		// rows.
		events.Clear();

		for (int i = 0; i < _AvailablePlannedEvents.size; i++)
		{
			var entry = new HelpEvent();
			entry.plannedEvent = _AvailablePlannedEvents[i];
			events.Add(entry);
		}

		for (int i = 0; i < _AvailablePlayerEvents.size; i++)
		{
			var entry = new HelpEvent();
			entry.playerEvent = _AvailablePlayerEvents[i];
			events.Add(entry);
		}

		if (character != null)
		{
			SceneToolbox.SetActive(profileButton.gameObject, true);

			profilePicturePrefab.Populate(character.GetCharacterID());
		}
		else
		{
			SceneToolbox.SetActive(profileButton.gameObject, false);
		}

		ShowChoices();

		// Cancelling first stops any tween still running on this object, so the scale-in below
		// starts cleanly from zero.
		LeanTween.cancel(gameObject);

		transform.localScale = SceneToolbox.UIVec3Zero();
		// Grows the screen from zero to full scale over half a second; easeOutBack overshoots
		// slightly before settling.
		LTDescr _Tween = LeanTween.scale(gameObject, SceneToolbox.UIVec3One(), 0.5f);
		_Tween.setEase(LeanTweenType.easeOutBack);
	}

	/// <summary>
	/// Fills one entryArray slot per event and hides the rest; events beyond the last slot are
	/// not shown.
	/// </summary>
	void ShowChoices()
	{
		string _HeaderText = GameText.Hardcoded("What would you like to help with?");

		if (character != null)
		{
			_HeaderText = GameText.Hardcoded("What would you like to help @characterFirstName with?");
			_HeaderText = _HeaderText.Replace("@characterFirstName", character.firstName);
		}

		headerText.text = _HeaderText;
		
		string icon = string.Empty;

		// Declared outside the loop so the second loop continues hiding rows from where filling
		// stopped; with 3 events and 5 rows, rows 0–2 are filled and rows 3–4 hidden.
		int i = 0;

		for (i = 0; i < events.size && i < entryArray.Length; i++)
		{
			HelpEvent _HelpEvent = events[i];

			bool enabled = true;
			var texString = string.Empty;

			if (_HelpEvent.plannedEvent != null)
			{
				var _PlannedEvent = _HelpEvent.plannedEvent;

				// These assignments overwrite the screen-wide fields, which
				// ShowComparisonButtonClicked later publishes.
				character = GameWorld.GameState.GetCharacterByID(_PlannedEvent.clientCharacterID);
				otherCharacter = GameWorld.GameState.GetCharacterByID(_PlannedEvent.otherCharacterID);

				// Looked up only when the event has another character; the RelationshipUp and
				// MakeFriends cases use its level.
				CharacterRelationship _Relationship = null;

				if (otherCharacter != null)
				{
					_Relationship = character.Relationships.GetRelationshipWithCharacter(otherCharacter.GetCharacterID());
				}

				switch (_PlannedEvent.eventType)
				{
					// Text depends on relationship level: 0 gives the proposal text, 1 the wedding
					// text, and 2 or higher the happy-ever-after text.
					case PlannedEventType.RelationshipUp:
						if (_Relationship.level == 0)
						{
							texString = GameText.GetString("#helpCharacterProposal");
						}
						else if (_Relationship.level == 1)
						{
							texString = GameText.GetString("#helpCharacterWedding");
						}
						else
						{
							texString = GameText.GetString("#helpCharacterHappyEverAfter");
						}

						icon = "appointment_icon";

						break;

					case PlannedEventType.RelationshipDown:
						texString = GameText.GetString("#helpCharacterRelationshipDown");
						icon = "appointment_icon";
						break;

					case PlannedEventType.Hypnotherapy:
						texString = GameText.GetString("#helpCharacterHypnotherapy");
						icon = "appointment_icon";
						// Setting otherCharacter to the client makes @otherCharacterName resolve
						// to the client's own first name.
						otherCharacter = character;
						break;

					case PlannedEventType.Salon:
					case PlannedEventType.EventSalon:
						texString = GameText.GetString("#helpCharacterSalon");
						icon = "appointment_icon";
						// With otherCharacter null, the @otherCharacterName replacement below is
						// skipped for salon rows.
						otherCharacter = null;
						break;

					case PlannedEventType.OfficeAppointment:
						texString = GameText.GetString("#helpOfficeAppointment");
						icon = "appointment_icon";
						otherCharacter = character;
						break;

					case PlannedEventType.MakeFriends:
						// Level 0 offers making a friend; any other level offers a new activity
						// with an existing friend.
						if (_Relationship.level == 0)
						{
							texString = GameText.GetString("#helpMakeFriend");
						}
						else
						{
							texString = GameText.GetString("#helpNewFriendActivity");
						}
						icon = "appointment_icon";
						break;

					case PlannedEventType.JobInterview:
						texString = GameText.GetString("#helpJobInterview");
						icon = "appointment_icon";
						break;

					case PlannedEventType.ComingOut:
						texString = GameText.GetString("#helpComingOut");
						icon = "appointment_icon";
						break;

					case PlannedEventType.PartnerIntervention:
						texString = GameText.GetString("#helpCharacterIntervention");
						icon = "appointment_icon";
						break;

					case PlannedEventType.AffairResolution:
						texString = GameText.GetString("#helpResolveAffair");
						icon = "appointment_icon";
						break;

					case PlannedEventType.TownInspection:
						texString = GameText.GetString("#helpTownInspection");
						icon = "appointment_icon";
						break;



					default:
						break;
				}
			}
			else if (_HelpEvent.playerEvent != null)
			{
				var _PlayerEvent = _HelpEvent.playerEvent;

				character = GameWorld.GameState.GetCharacterByID(_PlayerEvent.clientCharacterID);
				otherCharacter = GameWorld.GameState.GetCharacterByID(_PlayerEvent.otherCharacterID);

				texString = GameText.GetString("#helpFriendsChat");

				// The "panic" icon name makes the row show its panic icon object instead of a
				// sprite.
				icon = "panic";
			}

			// Placeholders are filled from whichever characters the branch above left in the
			// fields.
			texString = texString.Replace("@characterName", character.firstName);

			if (otherCharacter != null)
			{
				texString = texString.Replace("@otherCharacterName", otherCharacter.firstName);
			}

			SceneToolbox.SetActive(entryArray[i].gameObject, true);
			// Passing -1 as the other character makes the row show the client's picture and hide
			// its compare button.
			entryArray[i].Populate(texString, character.GetCharacterID(), -1, icon);
			entryArray[i].SetButtonEnabled(enabled);

			// Stores the list index so the row's click handlers can report it back to this screen.
			entryArray[i].buttonIndex = i;
		}

		for (; i < entryArray.Length; i++)
		{
			SceneToolbox.SetActive(entryArray[i].gameObject, false);
		}
	}

	public void EventButtonClicked(int buttonIndex)
	{
		// buttonIndex comes from a row filled by ShowChoices, so it indexes the same events list.
		var helpEvent = events[buttonIndex];

		// Defaults used by every event type unless a branch below overrides them.
		string nextScene = "Location";
		bool useCharacterLoadingScreen = true;

		character = GameWorld.GameState.GetCharacterByID(helpEvent.characterID);
		otherCharacter = GameWorld.GameState.GetCharacterByID(helpEvent.otherCharacterID);

		// Published on the game state so the next scene and the loading screen have the characters
		// the event concerns.
		GameWorld.GameState.client = character;
		GameWorld.GameState.otherCharacter = otherCharacter;

		// Each event type writes its own innerFlow value to Top for the next scene; several
		// planned types also pass the event on through currentEvent.
		if (helpEvent.plannedEvent != null)
		{
			if (helpEvent.plannedEvent.eventType == PlannedEventType.RelationshipUp)
			{
				// Same level split as in ShowChoices: level 0 maps to innerFlow 10, level 1 to 11,
				// and anything higher to 12.
				CharacterRelationship _Relationship = character.Relationships.GetRelationshipWithCharacter(otherCharacter.GetCharacterID());

				if (_Relationship.level == 0)
				{
					Top.Instance.innerFlow = 10; // @note Magic number
				}
				else if (_Relationship.level == 1)
				{
					Top.Instance.innerFlow = 11; // @note Magic number
				}
				else
				{
					Top.Instance.innerFlow = 12; // @note Magic number
				}
			}
			else if (helpEvent.plannedEvent.eventType == PlannedEventType.RelationshipDown)
			{
				Top.Instance.innerFlow = 1; // @note Magic number
			}
			else if (helpEvent.plannedEvent.eventType == PlannedEventType.Hypnotherapy)
			{
				// Hypnotherapy, OfficeAppointment and TownInspection skip the character loading
				// screen and the snapshot rendering below.
				useCharacterLoadingScreen = false;
				Top.Instance.innerFlow = 0; // @note Magic number
				nextScene = "Office";

			}
			else if (helpEvent.plannedEvent.eventType == PlannedEventType.Salon)
			{
				Top.Instance.innerFlow = 13;
				nextScene = "Location";

			}
			else if (helpEvent.plannedEvent.eventType == PlannedEventType.EventSalon)
			{
				Top.Instance.innerFlow = 13;
				nextScene = "Location";

			}
			else if (helpEvent.plannedEvent.eventType == PlannedEventType.OfficeAppointment)
			{
				useCharacterLoadingScreen = false;
				Top.Instance.innerFlow = 0;
				nextScene = "Office";

				// The appointment is removed from the planned list before the scene change;
				// JobInterview does the same after storing it as currentEvent.
				GameWorld.GameState.plannedEvents.Remove(helpEvent.plannedEvent);
			}
			else if (helpEvent.plannedEvent.eventType == PlannedEventType.MakeFriends)
			{
				Top.Instance.innerFlow = 3;
			}
			else if (helpEvent.plannedEvent.eventType == PlannedEventType.JobInterview)
			{
				Top.Instance.innerFlow = 5;

				GameWorld.GameState.currentEvent = helpEvent.plannedEvent;

				GameWorld.GameState.plannedEvents.Remove(helpEvent.plannedEvent);
			}
			else if (helpEvent.plannedEvent.eventType == PlannedEventType.ComingOut)
			{
				Top.Instance.innerFlow = 9;

				GameWorld.GameState.currentEvent = helpEvent.plannedEvent;
			}
			else if (helpEvent.plannedEvent.eventType == PlannedEventType.PartnerIntervention)
			{
				Top.Instance.innerFlow = 0;

				GameWorld.GameState.currentEvent = helpEvent.plannedEvent;
			}
			else if (helpEvent.plannedEvent.eventType == PlannedEventType.AffairResolution)
			{
				Top.Instance.innerFlow = 14;

				GameWorld.GameState.currentEvent = helpEvent.plannedEvent;
			}
			else if (helpEvent.plannedEvent.eventType == PlannedEventType.TownInspection)
			{
				useCharacterLoadingScreen = false;
				Top.Instance.innerFlow = 16;

				GameWorld.GameState.currentEvent = helpEvent.plannedEvent;
			}
		}
		else if (helpEvent.playerEvent != null)
		{
			if (helpEvent.playerEvent.eventType == PlayerEventType.PartnerChat)
			{
				Top.Instance.innerFlow = 4;
			}
			else if (helpEvent.playerEvent.eventType == PlayerEventType.FriendsChat)
			{
				Top.Instance.innerFlow = 2;
			}
			else if (helpEvent.playerEvent.eventType == PlayerEventType.NPCLocationChat)
			{
				Top.Instance.innerFlow = 15;
			}
			else if (helpEvent.playerEvent.eventType == PlayerEventType.FriendsConfrontation)
			{
				Top.Instance.innerFlow = 7;
			}
			else if (helpEvent.playerEvent.eventType == PlayerEventType.FriendsReconciliation)
			{
				Top.Instance.innerFlow = 8;
			}

			// For any player event, the character's activity simulation events for the current
			// hour are removed.
			GameWorld.GameState.gameSimulation.RemoveActivitySimulationEventsForCharacterForHour(character, GameWorld.GameTime.CurrentHour);
		}

		// The screen is hidden before the camera work; the building is then looked up from
		// currentBuilding.
		Hide();

		KittyvilleBuilding building = SceneRoot.kittyvilleBuilder.FindKittyvilleBuildingForBuilding(GameWorld.GameState.currentBuilding);

		if (useCharacterLoadingScreen)
		{
			// A clone of the map's drag camera renders the snapshot so the live camera's position
			// and settings stay untouched; the clone's VHS effect is turned off for the render.
			Camera camera = SceneRoot.kittyvilleInput.dragCamera.GetComponent<Camera>();
			camera = UnityEngine.Object.Instantiate(camera);
			VHSPostProcessEffect _VHSEffect = camera.GetComponent<VHSPostProcessEffect>();
			_VHSEffect.enabled = false;

			// The building's iso centre (position plus half its size) is projected to screen space
			// and moved into world space through the controller's transform; z is set to -100 so
			// the camera sits in front of the map.
			Vector3 _BuildingPos = IsoTools.IsoUtils.Vec3FromVec2(SceneRoot.isoWorld.IsoToScreen(building.IsoObject.position + building.IsoObject.size * 0.5f));
			Vector3 _SceneBuildingPos = SceneRoot.kittyvilleController.transform.TransformPoint(_BuildingPos);

			_SceneBuildingPos.z = -100f;

			camera.transform.position = _SceneBuildingPos;

			// The map overlay is hidden only for this render and shown again afterwards.
			SceneToolbox.SetActive(SceneRoot.mapOverlay.gameObject, false);

			// The texture is 30% of the camera's pixel size; a 1920×1080 camera gives a 576×324
			// texture.
			RenderTexture renderTex = RenderTexture.GetTemporary((int)(camera.pixelWidth * 0.3f), (int)(camera.pixelHeight * 0.3f), 1);

			camera.targetTexture = renderTex;

			camera.orthographicSize = 3;

			RenderTexture.active = renderTex;
			camera.Render();
			// The temporary texture is handed to LoadingScreen and not released here, so it must
			// stay valid until the loading screen uses it.
			LoadingScreen.locationTexture = renderTex;

			// Targets are cleared before the clone is destroyed, so nothing keeps rendering into
			// the handed-over texture.
			camera.targetTexture = null;
			RenderTexture.active = null;

			UnityEngine.Object.Destroy(camera.gameObject);

			SceneToolbox.SetActive(SceneRoot.mapOverlay.gameObject, true);
		}

		DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("event_cctv_transition_start");

		SceneRoot.kittyvilleController.PanCameraToLocation(building, true);

		// The zoom's duration is later subtracted from 0.3 seconds; a zoom that finishes after 0.1
		// seconds waits another 0.2 before the next step.
		float startTime = Time.time;

		(Top.Instance.sceneRoot as KittyvilleSceneRoot).kittyvilleController.ZoomToLocation(delegate
		{
			float timeElapsed = Time.time - startTime;

			CoroutineUtils.AfterGameSecondsCoroutine(0.3f - timeElapsed, delegate
			{
				if (useCharacterLoadingScreen)
				{
					Top.Instance.loadingScreen.ShowCharacterScreen(GameWorld.GameState.client);
				}

				SaveHelper.SaveDebugAutosave();

				DarkTonic.MasterAudio.MasterAudio.StopAllOfSound("amb_pause_loop");

				if (useCharacterLoadingScreen)
				{
					// With the loading screen, the scene change waits a further 2.2 seconds;
					// otherwise ChangeScene is called at once with its second argument true.
					CoroutineUtils.AfterGameSecondsCoroutine(2.2f, () => Top.Instance.ChangeScene(nextScene));
				}
				else
				{
					Top.Instance.ChangeScene(nextScene, true);
				}
			});
		});
	}

	public void ShowComparisonButtonClicked(int buttonIndex)
	{
		// Publishes the character fields as last written by ShowChoices or EventButtonClicked.
		GameWorld.GameState.client = character;
		GameWorld.GameState.otherCharacter = otherCharacter;

		SceneRoot.Flow(KittyvilleSceneFlow.CharacterOverviewWithComparison);
	}

	public void CancelButtonClicked()
	{
		SceneRoot.Flow(KittyvilleSceneFlow.Kittyville);
	}

	public void CharacterOverviewButtonPressed()
	{
		SceneRoot.Flow(KittyvilleSceneFlow.CharacterOverview);
	}
}
