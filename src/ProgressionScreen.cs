/*
 * Runs the kitty progression screen as a loop of Populate calls, where each pass picks the first
 * case that applies, in a fixed order: a pending flow from the last message's "next" column,
 * progression notification flags, stereotype choices, queued level-ups, collected unlocks, special
 * events and the weekly missions. Each case shows one kitty speech sequence and often stores a
 * callback in onKittyMessageFinished. FullscreenButtonPressed advances the screen: it steps the
 * nested multipart message through lettered keys and, when the chain ends, runs the stored
 * callback or calls Populate again. StartKittyMessage scales the kitty in and records the next
 * flow, and ShowKittyMessage fills in text placeholders. CheckProgression must run before the
 * first pass, because it copies pending level-ups into the local queue. When no case applies, the
 * kitty scales out, the game saves and the scene flows back to the town.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using System;
using DarkTonic.MasterAudio;
using UnityEngine.UI;

public class ProgressionScreen : KittyvilleScreenBase
{
	public ProgressionUnlockScreen unlockScreen;
	public FullKitty fullKitty;
	public UISpeechBubble kittySpeechBubble;
	public GameObject kittySpeechBubblePositioner;
	public Transform kittyCenterParent;
	public Transform kittyRevealParent;
	public Button fullscreenButton;
	public KittyTowersMapManager kittyTowersMapManager;
	public UIResidentsPermit residentsPermit;
	public RectTransform weeklyMissionsParentRT;
	public UIWeeklyMissionsList weeklyMissionsList;

	private Action onKittyMessageFinished;
	private int bonusCoins;
	private bool showingUnlocks;
	private bool showingWeeklyMissions;
	private bool doingWeeklyMissionsTutorial;
	/// <summary>
	/// Set by the multipart message when a shown row's "next" column is "upgradePermit".
	/// FullscreenButtonPressed checks it first and plays the permit animation before anything else.
	/// </summary>
	[NonSerialized]
	public bool showResidentsPermitUpgradeNext;
	
	/// <summary>
	/// Number of sprite variants for each face and body pose. UpdateFaceAndBody cycles through
	/// them.
	/// </summary>
	const Int32 neutralFaceCount = 3;//neutral_1, neutral_2, neutral_3
	const Int32 positiveFaceCount = 4;//positive_1, positive_2, positive_3, positive_4
	const Int32 superPositiveFaceCount = 4;//super_positive1, super_positive_2, super_positive_3, super_positive_4
	const Int32 negativeFaceCount = 4;
	const Int32 superNegativeFaceCount = 4;
	const Int32 defaultBodyCount = 1;
	const Int32 phoneBodyCount = 1;
	const Int32 teaBodyCount = 3;
	const Int32 clipboardBodyCount = 5;
	
	/// <summary>
	/// Rotating variant counters. The face counter is shared by all face types and the body counter
	/// by all body types, so consecutive messages show different variants. A counter wraps to zero
	/// once it reaches the variant count of the current type.
	/// </summary>
	private Int32 kittyFaceIndex;
	private Int32 kittyBodyIndex;
	/// <summary>
	/// Captured from the kitty's transform on the first Populate, so StartKittyMessage can scale
	/// the kitty back up from zero.
	/// </summary>
	private Vector3 kittyScale;
	/// <summary>
	/// False right after StartKittyMessage has set face and body from the table before the scale-in
	/// tween, so the first ShowKittyMessage does not advance the variants a second time. True after
	/// each shown message.
	/// </summary>
	private bool updateFaceAndBodyOnShowMessage;
	
	/// <summary>
	/// Level-ups copied in by CheckProgression. Populate consumes one from the front on each pass.
	/// </summary>
	private BetterList<int> levelsUnlocked = new BetterList<int>();
	private KittyProgressionMultipartMessage multipartMessage = new KittyProgressionMultipartMessage();
	/// <summary>
	/// The "next" column of the last started message. It is either another message key beginning
	/// with '#' or a named flow that the next Populate dispatches.
	/// </summary>
	private String nextProgressionFlow = string.Empty;
	private SpreadsheetTableRow spreadsheetRow = new SpreadsheetTableRow();
	private Int32 currentUnlockLevel = 1;
	/// <summary>
	/// One-shot voice key that ShowKittyMessage uses instead of the message key, then clears.
	/// </summary>
	private String currentVocalKey = string.Empty;
	/// <summary>
	/// Snapshot of the unlocked locations, taken when level-ups are queued, so OnTypeUnlocked can
	/// report only locations added since.
	/// </summary>
	private BetterList<string> poiUnlockedBeforeProgressionList = new BetterList<string>();

	public void Populate()
	{
		// Zero only before the first capture, so the original scale is read once and later
		// zero-scaled states don't overwrite it.
		if(kittyScale == Vector3.zero)
			kittyScale = this.fullKitty.transform.localScale;
		
		this.HideAll();
		
		SceneToolbox.SetActive(this.gameObject, true);
		
		Progression progression = GameWorld.GameState.player.progression;
		
		// A pending flow has top priority. It is cleared before dispatch so that the nested
		// Populate calls and callbacks below don't run it again.
		if(!string.IsNullOrEmpty(nextProgressionFlow))
		{
			String next = nextProgressionFlow;
			
			nextProgressionFlow = string.Empty;
			
			if(next.StartsWith("#"))
			{
				this.StartKittyMessage(next);
			}
			else if(ToolBox.StringCompare(next, "avatarFlow"))
			{
				// The debug skip re-enters Populate with the flow already cleared, so the next
				// case in order runs.
				if(Top.Instance.isDebug && GameDebug.skipAvatarCreation) 
				{
					Populate();
				}
				else 
				{
					SceneRoot.Flow(KittyvilleSceneFlow.AvatarCreation);
				}
			}
			else if(ToolBox.StringCompare(next, "firstCouple"))
			{
				this.StartKittyMessage("#kittyLevelFirstCouple1");
				// The callback reads pendingCouples[0], so at least one pending couple must exist
				// by the time this message finishes.
				onKittyMessageFinished = () => 
				{ 
					this.SceneRoot.Flow(KittyvilleSceneFlow.CoupleComparisonNewCouple, GameWorld.GameState.pendingCouples[0]);
				};
			}
			else if(ToolBox.StringCompare(next, "endIntro"))
			{
				this.StartKittyMessage("#kittyLevelLeadIntoMap1");
				 // Setup is marked complete before the message plays. The callback scales the
				 // kitty out, goes to the town, shows the first map tutorial and saves.
				 progression.hasCompletedInitialSetup = true;
				
				 onKittyMessageFinished = () =>
				  { ScaleKittyOut(() =>
					  {
						 this.SceneRoot.Flow(KittyvilleSceneFlow.Kittyville);
						 this.SceneRoot.ShowTutorialThenEnableInput("#tutFirstMap1", null);
						 SaveHelper.SaveGame("GameA", true);
				         SaveHelper.SaveDebugAutosave();
					  }
					);
				  };
			}
			else if(ToolBox.StringCompare(next, "upgradeTower"))
			{
				// Hides the screen and kitty while the tower animation plays. The handler
				// subscribed here removes itself and re-enters Populate when the animation
				// completes.
				ScaleKittyOut(() =>
				{
					SceneToolbox.SetActive(this.gameObject, false);
					SceneToolbox.SetActive(this.fullKitty.gameObject, false);
					kittyTowersMapManager.onUnlockAnimationComplete += OnKittyTowersUnlockAnimationComplete;
					this.kittyTowersMapManager.PlayUnlockAnimationForLevel(this.currentUnlockLevel);
				});
				
			}
			else if(ToolBox.StringCompare(next, "blackBook"))
			{
				SceneRoot.Flow(KittyvilleSceneFlow.KittyTowersWithBlackBook);
			}
			else if(ToolBox.StringCompare(next, "weeklyMissions"))
			{
				// The flag routes the next button press to close the missions panel.
				showingWeeklyMissions = true;
				SceneToolbox.SetActive(this.weeklyMissionsParentRT.gameObject, true);
				this.weeklyMissionsList.Populate();		
				
				// The laid-out position is captured before the 800-unit offset, so the 0.5 second
				// tween slides the panel back into place from the right. The continue button
				// appears only after the tween and the CanContinueTimeout delay.
				Vector3 localPosition = this.weeklyMissionsParentRT.localPosition;
				weeklyMissionsParentRT.localPosition += new Vector3(800.0f, 0.0f);
				LTDescr tween = LeanTween.moveLocal(weeklyMissionsParentRT.gameObject, localPosition, 0.5f);
				tween.setEaseOutBack();
				tween.setOnComplete(()=> 
				{
					this.EnableContinueButton();
				});
				DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("generic_hud_item_appear");
			}
		}
		else if(progression.notificationsRequired.blackBookUnlocked)
		{
			// Each notification flag is cleared before its message, so the following Populate
			// moves on to the next case.
			progression.notificationsRequired.blackBookUnlocked = false;
			StartKittyMessage("#kittyLevelBlackBook");
		}
		else if(progression.notificationsRequired.maxCouplesIncreased)
		{
			progression.notificationsRequired.maxCouplesIncreased = false;
			// A maxCouples of 2 gets the first-permit text. Higher counts share the generic permit
			// text with a count-specific voice line; for example, maxCouples 4 plays
			// "#kittyLevelPermit4".
			if(progression.maxCouples == 2)
			{
				StartKittyMessage("#kittyLevelFirstPermit");
			}
			else
			{
				currentVocalKey = string.Format("#kittyLevelPermit{0}", progression.maxCouples);
				StartKittyMessage("#kittyLevelPermit");
			}
		}
		else if(progression.unlockedSterotypes.Count < progression.maxUnlockableStereoTypes)
		{
			// While fewer types are unlocked than allowed, choosing a type comes before any level
			// content. The very first type gets an intro message before the choose prompt.
			if(progression.unlockedSterotypes.Count == 0)
			{
				this.StartKittyMessage("#kittyLevelChangeDetails1");
				onKittyMessageFinished = () =>
				{
					this.ShowChooseNewTypeMessage("#kittyLevelFirstType1");
				};
			}
			else
			{
				ShowChooseNewTypeMessage("#kittyLevelNewType");
			}
		}
		else if(levelsUnlocked.Count > 0)
		{
			int newLevel = levelsUnlocked[0];
			
			levelsUnlocked.RemoveAt(0);
			
			// Cleared before PlayerReachedNewLevel, so the entries read below are only those
			// present after that call.
			progression.notificationsRequired.newUnlockList.Clear();
			
			progression.PlayerReachedNewLevel(GameWorld.GameState, newLevel);
			if(newLevel > 1)
			{
				Analytics.LevelUp(newLevel);
			}
			
			currentUnlockLevel = newLevel;
			
			if(GameWorld.GameState.player.gameCompletedCount > 0)
			{
				// For example, level 27 after one completed game is shown as level 7.
				currentUnlockLevel = currentUnlockLevel - GameWorld.GameState.player.gameCompletedCount * 20;
			}
			
			if(newLevel > 1)
			{
				for(int i = 0; i < progression.notificationsRequired.newUnlockList.Count; i++)
				{
					unlockScreen.AddUnlock(progression.notificationsRequired.newUnlockList[i]);
				}
				
				progression.notificationsRequired.newUnlockList.Clear();
			}	
			
			if(newLevel == 1)
			{
				// The level 1 debug skip flows straight to the town without showing a message.
				if(Top.Instance.isDebug && GameDebug.skipInitialStatup) 
				{
					SkipInitialStartupAndContinue();
					return;
				}
			}
			else if(newLevel == 2)
			{
				// The amount is shown through @coins in the message text and is added when the
				// message finishes. It is then reset to zero so later messages show 0, and
				// Populate continues.
				bonusCoins = 50;
				onKittyMessageFinished = () => 
				{ 
					GameWorld.GameState.AddCoins(bonusCoins, true);
					Top.Instance.UpdateCoins(true);
					bonusCoins = 0;
					this.Populate();
				};
			}
			else if(newLevel % 20 == 0)
			{
				// Every multiple of 20 is treated as level 20 for the table lookups below, so 40
				// and 60 reuse the level 20 rows. An office appointment with the kitty is also
				// scheduled at Kitty Towers for the current time.
				newLevel = 20;
				
				PlannedEvent pe = new PlannedEvent();
				pe.eventType = PlannedEventType.OfficeAppointment; 
				pe.clientCharacterID = GameWorld.GameState.kitty.GetCharacterID(); 
				pe.specificDate = GameWorld.GameTime.CurrentDateTime; 
				pe.locationKey = LocationHelper.kittyTowers; 
				GameWorld.GameState.plannedEvents.Add(pe);
			}
			
			SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("kitty_narrative");
			
			// If a narrative row exists for the level, its first column becomes a private message
			// in the kitty's thread. If no row exists, nothing is added.
			if(table.TryGetRowWithColumnValue("level", newLevel.ToString(), ref spreadsheetRow))
			{
				KittyPrivateMessage pm = new KittyPrivateMessage(spreadsheetRow.GetValueFromColumnIndex(0));
				pm.messageSendDateTime = GameWorld.GameTime.CurrentDateTime;
				int kittyID = GameWorld.GameState.kitty.GetCharacterID();
				
				PrivateMessageThread kittyMessageThread = GameWorld.GameState.privateMessageInbox.GetThreadForCharacter(kittyID);
				GameWorld.GameState.privateMessageInbox.AddMessageToThread(kittyMessageThread, pm);
			}
			
			string messageKey = "#kittyLevelGeneral";
			
			SpreadsheetTable kittyProgressionTable = SpreadsheetDatabase.Instance.GetTable("kitty_progression");
			int levelColumnIndex = kittyProgressionTable.GetColumnIndexByName("level");
			int typeColumnIndex = kittyProgressionTable.GetColumnIndexByName("type");
			
			bool match = false;
			// Takes the first row of type "level" whose level cell parses to newLevel. Its first
			// column becomes the message key. Rows with non-numeric level cells are skipped.
			for(int i = 0; i < kittyProgressionTable.arrayData.Length; i++)
			{
				if(ToolBox.StringCompare(kittyProgressionTable.arrayData[i][typeColumnIndex], "level"))
				{
					int currentLevel = 0;
					if(int.TryParse(kittyProgressionTable.arrayData[i][levelColumnIndex], out currentLevel))
					{
						if(currentLevel == newLevel)
						{
							messageKey = kittyProgressionTable.arrayData[i][0];
							match = true;
							break;
						}
					}
				}
			}
			
			// With no level-specific row, the generic text plays with a two-digit voice key; for
			// example, level 7 gives "#kittyLevelGeneral07".
			if(!match)
			{
				currentVocalKey = string.Format("#kittyLevelGeneral{0:00}", newLevel);
			}
			
			StartKittyMessage(messageKey); 
		}
		else if(this.unlockScreen.HasUnlocks)
		{
			StartKittyMessage("#kittyLevelUnlocks");
			
			onKittyMessageFinished = () =>
			{ ScaleKittyOut(() =>
				{
					showingUnlocks = true;

					SceneToolbox.SetActive(this.fullKitty.gameObject, false);
					kittySpeechBubble.Hide();
					SceneToolbox.SetParent(this.fullKitty.gameObject, kittyRevealParent.gameObject, false);//move to overhead parent
					this.fullKitty.transform.localPosition = Vector3.zero;
					
					unlockScreen.Populate();
				}
				);
			};
		}
		else if(progression.notificationsRequired.lovePotionUnlocked)
		{
			progression.notificationsRequired.lovePotionUnlocked = false;
			StartKittyMessage("#kittyLevelLovePotion");
			
			// Schedules a salesman visit at Kitty Towers for the current time, alongside the
			// message.
			PlannedEvent pe = new PlannedEvent();
			pe.locationKey = LocationHelper.kittyTowers; 
			pe.eventType = PlannedEventType.SalesmanVisit; 
			pe.specificDate = GameWorld.GameTime.CurrentDateTime; 
			GameWorld.GameState.plannedEvents.Add(pe);
		}
		else if(progression.notificationsRequired.endGame)
		{
			GameWorld.GameState.endGameScenarioComplete = true;
			progression.notificationsRequired.endGame = false;
			StartKittyMessage("#kittyEndGame1");

			// Re-enters Populate after the end-game message, so any remaining cases still run.
			onKittyMessageFinished = () => 
			{ 
				Populate();
			};
		}
		else if(progression.notificationsRequired.newGamePlus)
		{
			progression.notificationsRequired.newGamePlus = false;
			StartKittyMessage("#kittyNewGame1");
		}
		else if(GameWorld.GameState.isStartOfNewWeek)
		{
			GameWorld.GameState.isStartOfNewWeek = false;
			if(GameWorld.GameState.player.progression.weeklyMissionsUnlocked)
			{
				// The first time, the intro plays and is marked seen. After that,
				// Random.Range(0,4) gives 0 to 3, so one of "#kittyWeeklyMissions1" to "4" plays.
				doingWeeklyMissionsTutorial = !GameWorld.GameState.player.tutorial.HasSeenMessage("#kittyWeeklyMissionsIntro1");
				
				if(doingWeeklyMissionsTutorial)
				{
					GameWorld.GameState.player.tutorial.SetMessageSeen("#kittyWeeklyMissionsIntro1");
					StartKittyMessage("#kittyWeeklyMissionsIntro1");
				}
				else
				{
					int randomMessageChoice = UnityEngine.Random.Range(0,4) + 1;
					StartKittyMessage("#kittyWeeklyMissions" + randomMessageChoice);
				}
			}
		}
		else
		{
			// No case applies: the kitty scales out, returns under the center parent, the game
			// saves and the scene flows to the town.
			ScaleKittyOut(() =>
			{
				SceneToolbox.SetParent(this.fullKitty.gameObject, kittyCenterParent.gameObject, false);
				this.fullKitty.transform.localPosition = Vector3.zero;
				
				this.showingUnlocks = false;
				
				SaveHelper.SaveGame("GameA", true);
				this.SceneRoot.Flow(KittyvilleSceneFlow.Kittyville);
			});
		}
	}
	
	/// <summary>
	/// Shows the prompt, then on finish either unlocks a type directly in debug mode or opens the
	/// stereotype shop. The purchase handler is subscribed before the flow so the purchase resumes
	/// progression.
	/// </summary>
	private void ShowChooseNewTypeMessage(String key)
	{
		Progression progression = GameWorld.GameState.player.progression;
		
		 StartKittyMessage(key);
		 onKittyMessageFinished = () =>
		 {
			if(Top.Instance.isDebug && GameDebug.skipTypeUnlocking) 
			{
				// Debug pick: starting from an already unlocked type forces at least one reroll.
				// Random.Range(0,10) gives 0 to 9, and rerolls stop once a type that is not
				// unlocked is found or after 1000 tries.
				StereoType skip = progression.unlockedSterotypes.Count > 0 ? progression.unlockedSterotypes[0] : (StereoType)UnityEngine.Random.Range(0, 10);
				int skipInt = (int)skip;
				
				for(int i = 0; progression.unlockedSterotypes.Contains(skip) && i < 1000; skip = (StereoType)skipInt, i++)
				{
					skipInt = UnityEngine.Random.Range(0, 10);
				}
				
				progression.StereotypeUnlocked((StereoType)skipInt);
				
				Populate();
			}
			else
			{
				if(progression.unlockedSterotypes.Count == 0)
				{
					this.SceneRoot.shopScreen.stereotypeShop.onTypePurchased += this.OnFirstTypeUnlocked;
				}
				else
				{	
					this.SceneRoot.shopScreen.stereotypeShop.onTypePurchased += this.OnTypeUnlocked;
				}
				
				this.SceneRoot.Flow(KittyvilleSceneFlow.StereotypeShopUnlock);
			}
		};
	}
	
	/// <summary>
	/// Also hides the kitty, which HideAll leaves alone so Populate can keep it on screen between
	/// passes.
	/// </summary>
	public override void Hide()
	{
		HideAll();
		
		SceneToolbox.SetActive(this.fullKitty.gameObject, false);
	}
	
	private void HideAll()
	{
		SceneToolbox.SetActive(this.unlockScreen.gameObject, false);
		SceneToolbox.SetActive(this.fullscreenButton.gameObject, false);
		SceneToolbox.SetActive(this.kittySpeechBubble.gameObject, false);
		SceneToolbox.SetActive(this.residentsPermit.gameObject, false);
		SceneToolbox.SetActive(this.weeklyMissionsParentRT.gameObject, false);
	}
	
	/// <summary>
	/// Shrinks the kitty to zero over 0.4 seconds with an in-back ease. It stays active at zero
	/// scale, and onComplete runs after the tween.
	/// </summary>
	private void ScaleKittyOut(Action onComplete)
	{
		kittySpeechBubble.Hide();
		
		LTDescr tween = LeanTween.scale(this.fullKitty.gameObject, Vector3.zero, 0.4f);
		tween.setEase(LeanTweenType.easeInBack);
		tween.setOnComplete(onComplete);
	}
	
	/// <summary>
	/// Returns whether the screen should be shown. It moves pending level-ups into the local queue
	/// and snapshots the unlocked locations. It also clears the new-week flag when weekly missions
	/// are locked, so that flag doesn't request the screen again.
	/// </summary>
	public bool CheckProgression()
	{
		Progression progression = GameWorld.GameState.player.progression;
		
		bool show = false;
		
		if(GameWorld.GameState.isStartOfNewWeek)
		{
			if(GameWorld.GameState.player.progression.weeklyMissionsUnlocked)
			{
				show = true;
			}
			else
			{
				GameWorld.GameState.isStartOfNewWeek = false;
			}
		}
		
		if(progression.notificationsRequired.levelsUnlocked.Count > 0)
		{
			this.levelsUnlocked.AddRange(progression.notificationsRequired.levelsUnlocked);
			progression.notificationsRequired.levelsUnlocked.Clear();
			
			this.poiUnlockedBeforeProgressionList.Clear();
			this.poiUnlockedBeforeProgressionList.AddRange(progression.unlockedPOIs);
			
			show = true;
		}
		else if(progression.notificationsRequired.blackBookUnlocked || 
		        progression.notificationsRequired.maxCouplesIncreased || 
		        progression.notificationsRequired.newGamePlus || 
		        progression.notificationsRequired.endGame)
		{
			return true;
		}
		
		return show;
	}
	
	/// <summary>
	/// The button reappears only after the 0.75 second delay in CanContinueTimeout.
	/// </summary>
	public void EnableContinueButton()
	{
		StartCoroutine(CanContinueTimeout());
	}
	
	/// <summary>
	/// The checks run in a fixed order: permit upgrade, weekly missions panel, multipart message,
	/// then unlock screen. The button is hidden first and is shown again only through
	/// EnableContinueButton.
	/// </summary>
	public void FullscreenButtonPressed()
	{
		SceneToolbox.SetActive(this.fullscreenButton.gameObject, false);
		
		if(showResidentsPermitUpgradeNext)
		{
			showResidentsPermitUpgradeNext = false;
			StartCoroutine(ResidentsPermitUpgradeCoroutine());
		}
		else if(showingWeeklyMissions)
		{
			showingWeeklyMissions = false;
			SceneToolbox.SetActive(this.weeklyMissionsParentRT.gameObject, false);
			
			if(doingWeeklyMissionsTutorial)
			{
				doingWeeklyMissionsTutorial = false;
				StartKittyMessage("#kittyWeeklyMissionsIntroEnd1");
			}
			else
			{
				StartKittyMessage("#kittyWeeklyMissionsEnd1");
			}
		}
		else if(this.multipartMessage.InProgress)
		{
			VocalTools vocalTools = Top.Instance.sceneRoot.VocalTools;
			if(vocalTools != null)
			{
				vocalTools.StopKittySFX();
			}
			// True means another lettered part of the chain was shown, so this press is fully
			// handled.
			if(this.multipartMessage.ContinueMessage(this))
			{
				SceneToolbox.SetActive(this.fullscreenButton.gameObject, false);
				this.EnableContinueButton();//re-enabling so the delay runs again for the Continue button
				return;
			}
			else
			{
				// While unlocks are on screen, the end of a message falls through to the unlock
				// handling below instead.
				if(!this.showingUnlocks)
				{
					if(onKittyMessageFinished != null)
					{
						// The callback is copied and cleared before it runs, so it can store a new
						// callback without that one being lost.
						Action onFinish = onKittyMessageFinished;
						
						onKittyMessageFinished = null;
						
						onFinish();
					}
					else
					{
						this.Populate();
					}
				}
			}
		}
		

			
		// On the unlock screen, a pending '#' key chains another kitty message; otherwise the
		// unlock screen advances.
		if(this.showingUnlocks)
		{
			if(nextProgressionFlow.StartsWith("#"))
			{
				String next = nextProgressionFlow;
				nextProgressionFlow = string.Empty;
				this.StartKittyMessage(next);
			}
			else
			{
				kittySpeechBubble.Hide();
				unlockScreen.Continue();
			}
		}	
	}
	
	void OnKittyTowersUnlockAnimationComplete()
	{
		// Unsubscribes itself so repeated tower unlocks don't stack handlers.
		kittyTowersMapManager.onUnlockAnimationComplete -= OnKittyTowersUnlockAnimationComplete;
		this.Populate();
	}
	
	public void StartKittyMessage(String key)
	{
		// If the kitty is hidden, it is activated at zero scale and tweened up to kittyScale over
		// 0.5 seconds, and the speech starts when the tween completes. Face and body come from the
		// row now, so the pose is already right during the scale-in.
		if(!fullKitty.gameObject.activeSelf)
		{
			SceneToolbox.SetActive(fullKitty.gameObject, true);
			fullKitty.transform.localScale = Vector3.zero;
			LTDescr tween = LeanTween.scale(fullKitty.gameObject, kittyScale, 0.5f);
			tween.setEase(LeanTweenType.easeOutBack);
			tween.setOnComplete(StartKittyMessageSpeechAfterTween, key);

			SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("kitty_progression");
			if(table.TryGetRowByKey(key, ref spreadsheetRow))
			{
				String body = spreadsheetRow.GetValueFromColumn("body");
				String face = spreadsheetRow.GetValueFromColumn("face");
				UpdateFaceAndBody(face, body);
			}
			
			this.updateFaceAndBodyOnShowMessage = false;
		}
		else
		{
			this.StartKittyMessageSpeech(key);
		}
	}
	
	void StartKittyMessageSpeechAfterTween(object keyObject)
	{
		// LeanTween hands the key back as the object parameter given to setOnComplete.
		String key = keyObject as String;
		this.StartKittyMessageSpeech(key);
	}
	
	void StartKittyMessageSpeech(String key)
	{
		SceneToolbox.SetActive(fullKitty.gameObject, true);
		
		multipartMessage.StartProgressionMessage(key, this);//this in turn calls back and sets the text and image
		
		EnableContinueButton();
		
		//update the nextProgressionFlow with the "next" column from the kitty_progression table
		SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("kitty_progression");
		if(table.TryGetRowByKey(key, ref spreadsheetRow))
		{
			// Rows without an entry leave the flow empty, so the following Populate falls through
			// to the notification checks.
			nextProgressionFlow = spreadsheetRow.GetValueFromColumn("next");
		}
		else
		{
			nextProgressionFlow = string.Empty;
		}
	}
	
	public void ShowKittyMessage(String key, String text, String face, String body)
	{
		Progression progression = GameWorld.GameState.player.progression;
		
		if(this.updateFaceAndBodyOnShowMessage)
			UpdateFaceAndBody(face, body);
		
		kittySpeechBubble.transform.position = kittySpeechBubblePositioner.transform.position;
		
		// Placeholders are filled from live state. @coins shows bonusCoins, and @level shows
		// currentUnlockLevel after its completed-game adjustment.
		text = text.Replace("@townName", GameWorld.GameState.townName);
		text = text.Replace("@numCouples", progression.maxCouples.ToString());
		text = text.Replace("@coins", bonusCoins.ToString());
		text = text.Replace("@level", currentUnlockLevel.ToString());
		
		if(text.Contains("@lastTypeUnlocked"))
		{
			// Reads the last unlocked type, so at least one type must be unlocked when the text
			// uses this placeholder.
			StereoType lastTypeUnlocked = GameWorld.GameState.player.progression.unlockedSterotypes[GameWorld.GameState.player.progression.unlockedSterotypes.Count - 1];
			text = text.Replace("@lastTypeUnlocked", GameText.Hardcoded(lastTypeUnlocked.ToString().ToLower()));
		}
		
		text = KittyUIHelper.ReplaceClickTapStrings(text);
		
		kittySpeechBubble.Speech(text);
		
		// The permit and general-level cases set an override voice key. Otherwise the message key
		// itself is used, and the override is cleared after this single use.
		if(string.IsNullOrEmpty(this.currentVocalKey))
			this.currentVocalKey = key;
		
		VocalTools vocalTools = Top.Instance.sceneRoot.VocalTools;
		vocalTools.PlayKittyVoice(face, this.currentVocalKey);
		this.currentVocalKey = string.Empty;
		
		this.updateFaceAndBodyOnShowMessage = true;
	}
	
	/// <summary>
	/// Builds the sprite key from a prefix plus a 1-based variant. For example, three tea messages
	/// in a row starting at index 0 give body_Tea1, body_Tea2 and body_Tea3, then wrap back to
	/// body_Tea1. Single-variant bodies use the bare prefix.
	/// </summary>
	void UpdateFaceAndBody(String face, String body)
	{
		if(!string.IsNullOrEmpty(body))
		{
			Int32 bodyCount = 0;
			string prefix = string.Empty;
			
			if(body == "clipboard")
			{
				bodyCount = clipboardBodyCount;
				prefix = "body_clipboard";
			}
			else if(body == "default")
			{
				bodyCount = defaultBodyCount;
				prefix = "body_default";
			}
			else if(body == "phone")
			{
				bodyCount = phoneBodyCount;
				prefix = "body_Phone";
			}
			else if(body == "tea")
			{
				bodyCount = teaBodyCount;
				prefix = "body_Tea";
			}
			
			if(kittyBodyIndex >= bodyCount)
			{
				kittyBodyIndex = 0;
			}
			
			String bodyKey = prefix;
			
			if(bodyCount > 1)
			{
				bodyKey = bodyKey + (kittyBodyIndex+1);
			}
			
			fullKitty.ChangeBody(bodyKey);
			
			this.kittyBodyIndex++;
		}
		
		if(!string.IsNullOrEmpty(face))
		{
			Int32 faceCount = 0;
			string prefix = string.Empty;
			
			// Each name with a "01" suffix maps to the same set as the plain name. With the shared
			// counter at 3, a neutral face (3 variants) wraps to neutral_1, and a following
			// positive face then shows positive_2.
			if(face == "neutral" || face == "neutral01")
			{
				faceCount = neutralFaceCount;
				prefix = "neutral_";
			}
			else if(face == "positive" || face == "positive01")
			{
				faceCount = positiveFaceCount;
				prefix = "positive_";
			}
			else if(face == "superpositive" || face == "superpositive01")
			{
				faceCount = superPositiveFaceCount;
				prefix = "super_positive_";
			}
			else if(face == "negative" || face == "negative01")
			{
				faceCount = negativeFaceCount;
				prefix = "negative_";
			}
			else if(face == "supernegative" || face == "supernegative01")
			{
				faceCount = superNegativeFaceCount;
				prefix = "super_negative_";
			}
			
			if(kittyFaceIndex >= faceCount)
			{
				kittyFaceIndex = 0;
			}
			
			String faceKey = prefix + (kittyFaceIndex+1);
			
			fullKitty.ChangeHead(faceKey);
			
			this.kittyFaceIndex++;
		}
	}
	
	IEnumerator ResidentsPermitUpgradeCoroutine()
	{
		kittySpeechBubble.Hide();
		
		// The flow is cleared so the next Populate doesn't treat "upgradePermit" as a pending
		// flow.
		if(ToolBox.StringCompare(nextProgressionFlow, "upgradePermit"))
		{
			nextProgressionFlow = string.Empty;
		}
	
		VocalTools vocalTools = Top.Instance.sceneRoot.VocalTools;
		if(vocalTools != null)
		{
			vocalTools.StopKittySFX();
		}

		// The permit is shown at index maxCouples minus one; for example, 3 couples gives index 2.
		// It pops in over 0.35 seconds, and the coroutine waits one extra second before the unlock
		// animation.
		residentsPermit.Populate(GameWorld.GameState.player.progression.maxCouples - 1);
		residentsPermit.transform.localScale = Vector3.zero;
		LTDescr tween = LeanTween.scale(residentsPermit.gameObject, Vector3.one, 0.35f);
		tween.setEaseOutBack();
		
		DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("kitty_popup_generic");
		yield return new WaitForSeconds(tween.time + 1.0f);
		
		yield return residentsPermit.UnlockAnimationCoroutine(GameWorld.GameState.player.progression.maxCouples - 1);
		
		yield return new WaitForSeconds(0.5f);
		
		tween = LeanTween.scale(residentsPermit.gameObject, Vector3.zero, 0.35f);
		tween.setEaseInBack();
		DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("kitty_popup_generic");
		
		yield return new WaitForSeconds(tween.time);
		
		// The flag was already cleared, so this simulated press continues the message chain where
		// the permit interrupted it.
		this.FullscreenButtonPressed();
	}
	
	IEnumerator CanContinueTimeout()
	{
		yield return new WaitForSeconds(0.75f);
		
		SceneToolbox.SetActive(this.fullscreenButton.gameObject, true);
	}
	
	/// <summary>
	/// For levels above 1, adds to the unlock screen each location missing from the snapshot taken
	/// in CheckProgression. It then hides the shop, unsubscribes and resumes progression.
	/// </summary>
	private void OnTypeUnlocked()//There are like 4 different ways we could open the stereotype unlock screen, so make sure we just finish our stuff (we hook a progression populate
	//in several places during the flow)
	{
		Progression progression = GameWorld.GameState.player.progression;
		
		if(GameWorld.GameState.player.GetLevel() > 1)
		{
			for(int i = 0; i < progression.unlockedPOIs.Count; i++)
			{
				if(!poiUnlockedBeforeProgressionList.Contains(progression.unlockedPOIs[i]))
				{
					unlockScreen.AddLocationUnlock(progression.unlockedPOIs[i]);
				}
			}
		}
		
		SceneRoot.shopScreen.Hide();

		SceneRoot.shopScreen.stereotypeShop.onTypePurchased -= OnTypeUnlocked;
		
		this.Populate();
	}
	
	/// <summary>
	/// The added pending couple is the one the "firstCouple" flow later reads from
	/// pendingCouples[0].
	/// </summary>
	private void OnFirstTypeUnlocked()
	{
		SceneRoot.shopScreen.Hide();

		SceneRoot.shopScreen.stereotypeShop.onTypePurchased -= OnFirstTypeUnlocked;
		
		GameWorld.GameState.AddPendingCouple();
		
		this.Populate();
	}

	private void SkipInitialStartupAndContinue()
	{
		ProgressionScreen.SkipInitialStartup();
		
		this.SceneRoot.Flow(KittyvilleSceneFlow.Kittyville);
	}

	/// <summary>
	/// Static, so it can run without a screen instance. It marks setup complete, unlocks a random
	/// type (0 to 9) if none exists, adds a couple, enables the early features and marks the early
	/// tutorials as seen.
	/// </summary>
	public static void SkipInitialStartup()
	{
		Progression progression = GameWorld.GameState.player.progression;
		
		progression.hasCompletedInitialSetup = true;
		
		if(progression.unlockedSterotypes.Count == 0)
		{
			Int32 skipInt = UnityEngine.Random.Range(0, 10);	
			progression.StereotypeUnlocked((StereoType)skipInt);
		}
		
		GameWorld.GameState.AddPendingCouple();
		
		progression.hasUnlockedBlackbook = true;		
		progression.kittyFeedUnlocked = true;        
		progression.kittyBoxUnlocked = true;        
		progression.shopUnlocked = true;		
		progression.inviteUnlocked = true;
		
		GameWorld.GameState.player.tutorial.SetMessageSeen("#tutKittyFeed1");
		GameWorld.GameState.player.tutorial.SetMessageSeen("#tutEndOfFirstDay1");
		GameWorld.GameState.player.tutorial.SetMessageSeen("#tutWork1");
		GameWorld.GameState.player.tutorial.SetMessageSeen("#tutPanicEvent1");
		GameWorld.GameState.player.tutorial.SetMessageSeen("#tutKittyBox1");
		GameWorld.GameState.player.tutorial.SetMessageSeen("#tutBuildPOI1");
		GameWorld.GameState.player.tutorial.SetMessageSeen("#tutBuildPOI2");
		GameWorld.GameState.player.tutorial.SetMessageSeen("#tutFirstPM1");
		GameWorld.GameState.player.tutorial.SetMessageSeen("#tutFirstPM1");
		GameWorld.GameState.player.tutorial.SetMessageSeen("#tutScheduledEvent1");
		GameWorld.GameState.player.tutorial.SetMessageSeen("#tutFirstProposal1");
		GameWorld.GameState.player.tutorial.SetMessageSeen("#tutPostEngagement1");
		GameWorld.GameState.player.tutorial.SetMessageSeen("#tutFirstProblem1");
		GameWorld.GameState.player.tutorial.SetMessageSeen("#tutPostWedding1");
		GameWorld.GameState.player.tutorial.SetMessageSeen("#tutPostHEA1");
		
		GameWorld.GameView.fastForwardUnlocked = true;
		GameWorld.GameView.canClickMapToBuild = true;
	}
	
	/// <summary>
	/// Walks a chain of keys in kitty_progression: the base key, then the base plus 'a', 'b' and so
	/// on. The chain stops at the first key without a row; for example, "K", then "Ka", then "Kb",
	/// ending when "Kc" is missing.
	/// </summary>
	public class KittyProgressionMultipartMessage
	{
		private String currentKeyBase = null;
		private Char currentKeyChar = ' ';
		private Boolean inProgress = false;
		private String currentTableName = string.Empty;
		
		public Boolean InProgress
		{
			get
			{
				return inProgress;
			}
		}
		
		public void StartProgressionMessage(String key, ProgressionScreen progressionScreen)
		{
			currentTableName = "kitty_progression";
			inProgress = this.ShowMultipartMessage(key, progressionScreen);
		}
		
		public Boolean ContinueMessage(ProgressionScreen progressionScreen)
		{
			if(string.IsNullOrEmpty(this.currentKeyBase))
			{	
				return false;
			}
			
			// A space means only the base key has been shown, so the next suffix is 'a'. Otherwise
			// the next character code is used, so 'a' becomes 'b'.
			Char charIndex = 'a';
			
			if(currentKeyChar != ' ')
			{
				Int32 index = currentKeyChar;
				charIndex = (Char)(index + 1);
			}
			
			String keyToBeChecked = this.currentKeyBase + charIndex;
			
			inProgress = this.ShowMultipartMessage(keyToBeChecked, progressionScreen);
			
			if(inProgress)
			{
				this.currentKeyChar = charIndex;
			}
			
			return this.InProgress;
		}
		
		private Boolean ShowMultipartMessage(String key, ProgressionScreen progressionScreen)
		{
			SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable(currentTableName);
			if(table != null)
			{
				// A missing row ends the chain and resets the base. A missing table returns false
				// without touching the base.
				SpreadsheetTableRow row = table.GetRowByKey(key);
				
				if(row != null)
				{
					String body = row.GetValueFromColumn("body");
					String face = row.GetValueFromColumn("face");
					String text = GameText.GetString(key);
					
					progressionScreen.ShowKittyMessage(key, text, face, body);
					this.UpdateCurrentKey(key);
					
					String next = row.GetValueFromColumn("next");
					if(ToolBox.StringCompare(next, "upgradePermit"))
					{
						progressionScreen.showResidentsPermitUpgradeNext = true;
					}
					
					return true;
				}
				else
				{
					this.UpdateCurrentKey(null);
				}
			}

			return false;
		}
		
		private void UpdateCurrentKey(String key)
		{
			// Continuation keys contain the base, so the base is kept while the chain runs. An
			// empty key, an empty base or an unrelated key starts a new chain with no suffix yet.
			if(string.IsNullOrEmpty(key) ||
			   string.IsNullOrEmpty(this.currentKeyBase) || !key.Contains(this.currentKeyBase))
			{
				//then we finished that chain and are beginning a new one
				this.currentKeyBase = key;
				this.currentKeyChar = ' ';
			}
		}
	}
}
