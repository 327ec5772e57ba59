/*
 * Runs the friend-import flow as a chain of online callbacks. The chain checks opt-in,
 * connectivity, game version and login, then makes sure the player has a stats entry on the
 * server, downloads the friend list, and lets the player pick a first friend. It then pairs that
 * friend either with a second friend or with a generated single, and hands the couple to the
 * move-in or house-building flow. Each step calls HideAll and shows exactly one panel:
 * downloading, error, login, already-used or setup. clientOnlinePlayer, otherOnlinePlayer,
 * partnerCharacters and currentGenCharacterIndex carry the selection state between steps.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FriendImportScreen : MonoBehaviour
{
	public RectTransform downloadingParentRT;
	public RectTransform errorParentRT;
	public RectTransform loginParentRT;
	public RectTransform alreadyUsedParentRT;
	public RectTransform setupParentRT;
	public TextMeshProUGUI subHeaderText;
	public TextMeshProUGUI errorText;
	public GameObject downloadingTweenObject;
	public TextMeshProUGUI downloadingText;
	public TextMeshProUGUI alreadyUsedText;
	public Button useOtherAccountButton;
	public TextMeshProUGUI loginButtonText;
	public TextMeshProUGUI loginText;
	public TextMeshProUGUI loginAdditionalText;
	public RectTransform leftCharacterParentRT;
	public RectTransform rightCharacterParentRT;
	public RectTransform rightQuestionRegionParentRT;
	public UICharacterVisuals leftCharacterVisuals;
	public UICharacterVisuals rightCharacterVisuals;
	public UIBio leftCharacterBio;
	public UIBio rightCharacterBio;
	public UIBioTabs leftCharacterBioTabs;
	public UIBioTabs rightCharacterBioTabs;
	public UIFriendImportList leftFriendImportList;
	public UIFriendImportList rightFriendImportList;
	public Button chooseButton;
	public Button currentCharacterUpButton;
	public Button currentCharacterDownButton;
	public TextMeshProUGUI currentCharacterNumberText;
	public RawImage leftSelectFriendButtonRawImage;
	public RawImage rightSelectFriendButtonRawImage;
	
	/// <summary>
	/// The first friend picked. While it is null, FriendSelected treats the next pick as this one;
	/// ChooseCoupleButtonClicked uses its avatar as character1.
	/// </summary>
	private OnlinePlayer clientOnlinePlayer;
	/// <summary>
	/// The optional second friend. Null means the right side shows a generated candidate from
	/// partnerCharacters instead.
	/// </summary>
	private OnlinePlayer otherOnlinePlayer;
	
	/// <summary>
	/// Copy of the downloaded player list, used for the already-used and compatibility checks that
	/// disable list entries.
	/// </summary>
	private BetterList<OnlinePlayer> playerList = new BetterList<OnlinePlayer>();
	private BetterList<Character> partnerCharacters = new BetterList<Character>();
	
	/// <summary>
	/// Index into partnerCharacters for the candidate shown on the right. The up and down buttons
	/// keep it within 0..Count-1.
	/// </summary>
	private int currentGenCharacterIndex;
	
	/// <summary>
	/// Filled by the stats-existence query; AlreadyUsedConfirmButtonClicked passes these ids to
	/// DeletePlayerStatsWithIds.
	/// </summary>
	private BetterList<string> otherPlayerStatIdsWithOnlineId = new BetterList<string>();
	
	/// <summary>
	/// Set after the first successful connectivity check, so later Populate calls go straight to
	/// the version check.
	/// </summary>
	private bool checkedOnline;
	
	private LTDescr downloadingTween;
	
	public void Populate()
	{
		SceneToolbox.SetActive(gameObject, true);
		// Removing the handlers before adding them keeps repeated Populate calls from attaching
		// OnBioTabChanged more than once.
		leftCharacterBioTabs.TabChangedEvent -= OnBioTabChanged;
		rightCharacterBioTabs.TabChangedEvent -= OnBioTabChanged;
		leftCharacterBioTabs.TabChangedEvent += OnBioTabChanged;
		rightCharacterBioTabs.TabChangedEvent += OnBioTabChanged;
		
		clientOnlinePlayer = null;
		otherOnlinePlayer = null;
		
		HideAll();
		SceneToolbox.SetActive(downloadingParentRT.gameObject, true);
		downloadingText.text = GameText.Hardcoded("Checking online status");
		
		// Opt-out stops the flow here; none of the online calls below are made.
		if(!GameWorld.GameState.player.onlineOptIn)
		{
			HideAll();
			SceneToolbox.SetActive(errorParentRT.gameObject, true);
			errorText.text = GameText.Hardcoded("You cannot import friends into your village because you have disabled online features. To enable online features, go to the profile screen.");
		}
		else if(!checkedOnline)
		{
			// Check the online status ourselves.
			Top.Instance.Online.CheckIsOnline(online =>
			{
				if(online)
				{
					checkedOnline = true;
					CheckOnlineVersionStatus();
				}
				else
				{
					HideAll();
					SceneToolbox.SetActive(errorParentRT.gameObject, true);
					errorText.text = GameText.Hardcoded("You are not connected to the internet. Please connect and try again.");
				}
			});
		}
		else
		{
			CheckOnlineVersionStatus();
		}
	}
	
	/// <summary>
	/// Only OnlineVersionStatus.Valid continues to the login check. Invalid asks for an update, and
	/// any other status shows a generic error.
	/// </summary>
	private void CheckOnlineVersionStatus()
	{
		Top.Instance.Online.CheckVersionStatus(versionStatus =>
		{
			if(versionStatus == OnlineVersionStatus.Valid)
			{
				CheckPlayerIsLoggedIn();
			}
			else if(versionStatus == OnlineVersionStatus.Invalid)
			{
				HideAll();
				SceneToolbox.SetActive(errorParentRT.gameObject, true);
				errorText.text = GameText.Hardcoded("Please update to the newest version of the game to use online features.");
			}
			else
			{
				HideAll();
				SceneToolbox.SetActive(errorParentRT.gameObject, true);
				errorText.text = GameText.Hardcoded("An unknown error has occured. Please try again.");
			}
		});
	}
	
	private void CheckPlayerIsLoggedIn()
	{
		// Both a friend-features login and the player's onlineLinkAccount flag are needed. If
		// either is missing, the code shows the login panel or an error, depending on the
		// configured login type.
		if(SocialManager.IsLoggedInForFriendFeatures() && GameWorld.GameState.player.onlineLinkAccount)
		{
			CheckForExistingPlayerStats();
		}
		else
		{
			if(SocialManager.FriendLoginType == SocialManager.FriendFeaturesCondition.UseFacebook || SocialManager.FriendLoginType == SocialManager.FriendFeaturesCondition.UsePlatform)
			{
				// The user has logged out at some point. We need them to log back in.
				HideAll();
				SceneToolbox.SetActive(loginParentRT.gameObject, true);
			}
			else
			{
				HideAll();
				SceneToolbox.SetActive(errorParentRT.gameObject, true);
				errorText.text = GameText.Hardcoded("You are not logged in to use the import friends feature.");
			}
		}
	}
	
	/// <summary>
	/// Skips straight to LoadFriends when playerHasPlayerStats is already true. Otherwise it
	/// queries the server, then branches three ways: the already-used prompt, an upload of a new
	/// entry, or the friend list.
	/// </summary>
	private void CheckForExistingPlayerStats()
	{
		// Open the screen and check what already exists.
		if(!Top.Instance.Online.playerHasPlayerStats)
		{
			HideAll();
			SceneToolbox.SetActive(downloadingParentRT.gameObject, true);
			downloadingText.text = GameText.Hardcoded("Checking player status");
			
			// Check the ID of the current player has already been used.
			otherPlayerStatIdsWithOnlineId.Clear();
			// The list is cleared before the query so that only ids from this query are deleted if
			// the player confirms.
			Top.Instance.Online.DoPlayerStatsExistForOnlineId(GameWorld.GameState.player, SocialManager.GetFriendFeaturesID(), otherPlayerStatIdsWithOnlineId, alreadyExists =>
			{
				if(alreadyExists)
				{
					// It has. We need to ask them to confirm if they want to use it or not.
					HideAll();
					SceneToolbox.SetActive(alreadyUsedParentRT.gameObject, true);
					SceneToolbox.SetActive(useOtherAccountButton.gameObject, true);
				}
				else if(!Top.Instance.Online.playerHasPlayerStats)
				{
					// An item wasn't created. We must need to upload a new one.
					UploadPlayerStats();
				}
				else
				{
					// An item was returned. We can just continue to the friend list.
					LoadFriends();
				}
			});
		}
		else
		{
			LoadFriends();
		}
	}
	
	/// <summary>
	/// Both the first upload and the re-upload after AlreadyUsedConfirmButtonClicked end here;
	/// success moves on to LoadFriends.
	/// </summary>
	private void UploadPlayerStats()
	{
		Top.Instance.Online.UploadPlayerStats(GameWorld.GameState, success =>
		{
			if(success)
			{
				LoadFriends();
			}
			else
			{
				HideAll();
				SceneToolbox.SetActive(errorParentRT.gameObject, true);
				errorText.text = GameText.Hardcoded("Failed to create a player entry on the server. Please try again.");
			}
		});
	}
	
	/// <summary>
	/// Depends on ShowComparison having run, since character2 is whatever it last assigned to
	/// rightCharacterVisuals: the second friend's avatar or the current generated candidate.
	/// </summary>
	public void ChooseCoupleButtonClicked()
	{
		CharacterCouple movingCouple = new CharacterCouple();
		movingCouple.character1 = clientOnlinePlayer.avatarCharacter;
		movingCouple.character2 = rightCharacterVisuals.character;
		
		// Store it globally so that the cottage screen doesn't need a reference to the friend import screen.
		GameWorld.GameState.movingCouple = movingCouple;
		
		// Check if we need to build a house or just need to move in.
		bool hasVacantHouse = false;
		// The first House building with no couple counts as vacant; one is enough to move in,
		// otherwise a house must be built first.
		for(int i=0; i < GameWorld.GameState.kittyvilleBuildings.size; i++)
		{
			Building building = GameWorld.GameState.kittyvilleBuildings[i];
			if(building.buildingType == BuildingType.House && building.couple == null)
			{
				hasVacantHouse = true;
				break;
			}
		}
		
		var kittyvilleSceneRoot = (Top.Instance.sceneRoot as KittyvilleSceneRoot);
		// Remove-then-add so that repeated choices register OnMoveInComplete only once.
		kittyvilleSceneRoot.moveInScreen.onMoveInComplete -= OnMoveInComplete;
		kittyvilleSceneRoot.moveInScreen.onMoveInComplete += OnMoveInComplete;
		
		if(hasVacantHouse)
		{
			kittyvilleSceneRoot.Flow(KittyvilleSceneFlow.MoveIn);
		}
		else
		{
			kittyvilleSceneRoot.Flow(KittyvilleSceneFlow.BuildHouse);
		}
	}
	
	/// <summary>
	/// The first pick becomes clientOnlinePlayer. Later picks become otherOnlinePlayer, except that
	/// a player with a null or empty id clears it, so the right side falls back to generated
	/// candidates.
	/// </summary>
	public void FriendSelected(OnlinePlayer onlinePlayer)
	{
		if(clientOnlinePlayer == null)
		{
			clientOnlinePlayer = onlinePlayer;
		}
		else
		{
			otherOnlinePlayer = onlinePlayer;
			
			if(string.IsNullOrEmpty(onlinePlayer.id))
			{
				otherOnlinePlayer = null;
			}
		}
		
		// The avatar is downloaded only for a real id that has none cached; every other case goes
		// directly to OnGetAvatarCharacter, which handles a missing avatar by resetting that side.
		if(!string.IsNullOrEmpty(onlinePlayer.id) && onlinePlayer.avatarCharacter == null)
		{
			GetAvatarCharacterForOnlinePlayer(onlinePlayer);
		}
		else
		{
			OnGetAvatarCharacter(onlinePlayer);
		}
	}
	
	public void ChooseClientFriend()
	{
		ShowFirstFriendChoice();
	}
	
	public void ChooseOtherCharacterFriend()
	{
		ShowSecondFriendChoice();
	}
	
	public void GenCharacterUpButtonClicked()
	{
		// Clamped: with 4 candidates the index stops at 3 and the label reads "4/4".
		if(currentGenCharacterIndex < partnerCharacters.Count - 1)
			currentGenCharacterIndex++;
		
		ShowComparison();
	}
	
	public void GenCharacterDownButtonClicked()
	{
		if(currentGenCharacterIndex > 0)
			currentGenCharacterIndex--;
		
		ShowComparison();
	}
	
	/// <summary>
	/// With a first friend already chosen, the error is handled by dropping the second friend and
	/// returning to the comparison; otherwise the screen is left through the parent
	/// BlackBookScreen.
	/// </summary>
	public void ErrorOKButtonClicked()
	{
		if(clientOnlinePlayer != null)
		{
			otherOnlinePlayer = null;
			ShowComparison();
		}
		else
		{
			BlackBookScreen blackBookScreen = GetComponentInParent<BlackBookScreen>();
			blackBookScreen.BackButtonClicked();
		}
	}
	
	public void LoginButtonClicked()
	{
		// Facebook login is prompted interactively. Any other login type only sets the link flag
		// and re-runs the stats check.
		if(SocialManager.FriendLoginType == SocialManager.FriendFeaturesCondition.UseFacebook)
		{
			// Log the player in.
			FBLogin.PromptForLogin(success =>
			{
				if(success)
				{
					GameWorld.GameState.player.onlineLinkAccount = true;
					CheckForExistingPlayerStats();
				}
				else
				{
					HideAll();
					SceneToolbox.SetActive(errorParentRT.gameObject, true);
					errorText.text = GameText.Hardcoded("Failed to login.");
				}
			});
		}
		else
		{
			GameWorld.GameState.player.onlineLinkAccount = true;
			CheckForExistingPlayerStats();
		}
	}
	
	public void AlreadyUsedConfirmButtonClicked()
	{
		// Delete the previous player ID entries.
		Top.Instance.Online.DeletePlayerStatsWithIds(otherPlayerStatIdsWithOnlineId, result =>
		{
			if(result)
			{
				// Then force a new entry.
				UploadPlayerStats();
			}
			else
			{
				HideAll();
				SceneToolbox.SetActive(errorParentRT.gameObject, true);
				errorText.text = GameText.Hardcoded("Failed to delete other database entries. Please try again.");
			}
		});
	}
	
	public void AlreadyUsedCancelButtonClicked()
	{
		BlackBookScreen blackBookScreen = GetComponentInParent<BlackBookScreen>();
		blackBookScreen.BackButtonClicked();
	}
	
	public void AlreadyUsedChangeAccountButtonClicked()
	{
		// Logging out first makes LoginButtonClicked prompt a fresh Facebook login instead of
		// reusing the current account.
		FBLogin.Logout();
		LoginButtonClicked();
	}
	
	private void LoadFriends()
	{
		HideAll();
		SceneToolbox.SetActive(downloadingParentRT.gameObject, true);
		downloadingText.text = GameText.Hardcoded("Loading friends");
		Top.Instance.Online.GetPlayerList(OnPlayerListReady);
	}
	
	/// <summary>
	/// An empty list ends the flow on an error panel, because the later steps need at least one
	/// friend.
	/// </summary>
	private void OnPlayerListReady(BetterList<OnlinePlayer> onlinePlayerList)
	{
		playerList.Clear();
		playerList.AddRange(onlinePlayerList);
		
		// Show the client player.
		if(onlinePlayerList.Count > 0)
		{
			ShowFirstFriendChoice();
		}
		else
		{
			HideAll();
			SceneToolbox.SetActive(errorParentRT.gameObject, true);
			errorText.text = GameText.Hardcoded("There are no friends available to import at this time");
		}
	}
	
	private void GetAvatarCharacterForOnlinePlayer(OnlinePlayer player)
	{
		HideAll();
		SceneToolbox.SetActive(downloadingParentRT.gameObject, true);
		downloadingText.text = GameText.Hardcoded("Loading avatar for player");
		Top.Instance.Online.GetAvatarCharacterForOnlinePlayer(player, OnGetAvatarCharacter);
	}
	
	/// <summary>
	/// Called both after a download and directly from FriendSelected. A null avatar clears the side
	/// it belongs to: the client side returns to the first choice, and the other side returns to
	/// the comparison.
	/// </summary>
	private void OnGetAvatarCharacter(OnlinePlayer player)
	{
		HideAll();
		SceneToolbox.SetActive(setupParentRT.gameObject, true);
		
		// We didn't load a character for some reason. Bring back to the start.
		if(player.avatarCharacter == null)
		{
			if(player == clientOnlinePlayer)
			{
				clientOnlinePlayer = null;
				ShowFirstFriendChoice();
			}
			else
			{
				otherOnlinePlayer = null;
				ShowComparison();
			}
		}
		else
		{
			// An avatar with no Occupation is filled in with occupation, relationship, game-state,
			// horoscope, colour and guilty-pleasure data before any bio or visual reads it.
			if(player.avatarCharacter.Occupation == null)
			{
				// Set up the character properly to make sure we don't get a lot of null reference errors.
				Character character = player.avatarCharacter;
				character.characterType = CharacterType.OnlineFriend;
				
				// Occupation data.
				character.AddOccupationData();
				character.AddRelationshipsData();
				character.AddGameStateData();
				
				CharacterPersonalityHelper.SetHoroscopeNumber(character);
				InterestOccupationHelper.MakeOccupation(character, CreateCharacters.GetApplicantSuccessLevelFromReputation(GameWorld.GameState), false, OccupationShiftType.None);
				CharacterPersonalityHelper.MakeFavouriteColor(character);
				
				// Rerolls innerTypeNumber from 0..9 (Random.Range's int max is exclusive) until it
				// differs from outerTypeNumber.
				while(character.innerTypeNumber == character.outerTypeNumber)
				{
					character.innerTypeNumber = UnityEngine.Random.Range(0, 10);
				}
				
				InterestOccupationHelper.MakeGuiltyPleasures(character);
			}
			
			// Candidates are built only for the first friend. If there are no singles, or no
			// single is mutually attracted, GeneratePartnerCharacters adds twelve more before
			// filtering again.
			if(player == clientOnlinePlayer)
			{
				// Generate the characters to compare the player to.
				if(GameWorld.GameState.singleCharacters.Count == 0)
				{
					GeneratePartnerCharacters();
				}
				
				UpdatePartnerCharactersForCharacter(player.avatarCharacter);
				
				// None of the existing singles suit this friend, so make compatible candidates.
				if(partnerCharacters.Count == 0)
				{
					GeneratePartnerCharacters();
					UpdatePartnerCharactersForCharacter(player.avatarCharacter);
				}
			}
			
			ShowComparison();
		}
	}
	
	/// <summary>
	/// Resets both selections and the candidate index, then shows only the left list. The right
	/// side shows the question region until a first friend is picked.
	/// </summary>
	private void ShowFirstFriendChoice()
	{
		Top.Instance.Online.RefreshOnlinePlayerPictures();
		
		clientOnlinePlayer = null;
		otherOnlinePlayer = null;
		
		currentGenCharacterIndex = 0;
		
		// Show player list.
		HideAll();
		SceneToolbox.SetActive(setupParentRT.gameObject, true);
		SceneToolbox.SetActive(leftCharacterParentRT.gameObject, false);
		SceneToolbox.SetActive(rightCharacterParentRT.gameObject, false);
		SceneToolbox.SetActive(rightFriendImportList.gameObject, false);

		SceneToolbox.SetActive(chooseButton.gameObject, false);

		SceneToolbox.SetActive(leftFriendImportList.gameObject, true);
		leftFriendImportList.Populate();

		DisablePlayersThatHaveAlreadyBeenUsed(leftFriendImportList);
		SceneToolbox.SetActive(rightQuestionRegionParentRT.gameObject, true);
		subHeaderText.text = GameText.Hardcoded("Choose a friend");
	}
	
	/// <summary>
	/// Needs clientOnlinePlayer to be set. Disables the client, already-imported players and
	/// incompatible players in the right list.
	/// </summary>
	private void ShowSecondFriendChoice()
	{
		Top.Instance.Online.RefreshOnlinePlayerPictures();
		
		// Show player list.
		SceneToolbox.SetActive(rightCharacterParentRT.gameObject, false);

		SceneToolbox.SetActive(chooseButton.gameObject, false);
		SceneToolbox.SetActive(leftSelectFriendButtonRawImage.transform.parent.gameObject, false);

		// Do this part last since it causes the visual update and that can take some time to complete - we don't check if it's complete.
		SceneToolbox.SetActive(rightFriendImportList.gameObject, true);
		rightFriendImportList.Populate();

		// Disable the selected player.
		rightFriendImportList.DisableItem(clientOnlinePlayer.id, GameText.Hardcoded("Already used"));

		// Disable players that already have been used.
		DisablePlayersThatHaveAlreadyBeenUsed(rightFriendImportList);
		
		LikesGender clientGenderAttraction = GetLikesGender(clientOnlinePlayer.genderNumber, clientOnlinePlayer.sexualityNumber);
		
		for(int i = 0; i < playerList.Count; i++)
		{
			LikesGender playerGenderAttraction = GetLikesGender(playerList[i].genderNumber, playerList[i].sexualityNumber);
			// An entry is disabled unless each side's preference is Both or equals, as an integer,
			// the other side's gender number. For example, a Bisexual client passes its own side,
			// so only the listed player's preference is tested.
			if((playerGenderAttraction != LikesGender.Both && (int)playerGenderAttraction != clientOnlinePlayer.genderNumber)
				|| (clientGenderAttraction != LikesGender.Both && (int)clientGenderAttraction != playerList[i].genderNumber))
			{
				rightFriendImportList.DisableItem(playerList[i].id, GameText.Hardcoded("Not compatible"));
			}
		}
	}
	
	/// <summary>
	/// Fills both sides. The right side is the second friend when one is chosen, and otherwise
	/// partnerCharacters[currentGenCharacterIndex] with up/down buttons and an "n/total" label.
	/// Missing pictures fall back to noOnlinePictureTexture.
	/// </summary>
	private void ShowComparison()
	{
		SceneToolbox.SetActive(leftFriendImportList.gameObject, false);
		SceneToolbox.SetActive(rightFriendImportList.gameObject, false);
		SceneToolbox.SetActive(rightQuestionRegionParentRT.gameObject, false);
		SceneToolbox.SetActive(leftCharacterParentRT.gameObject, true);
		SceneToolbox.SetActive(rightCharacterParentRT.gameObject, true);
		SceneToolbox.SetActive(leftSelectFriendButtonRawImage.transform.parent.gameObject, true);

		// Do visuals first so that the visual refresh can have the most amount of time. The probability calculations beyond seem to screw that up.
		leftCharacterVisuals.character = clientOnlinePlayer.avatarCharacter;
		leftCharacterVisuals.GenerateCharacter();

		Character rhsCharacter = null;
		
		if(otherOnlinePlayer != null)
		{
			rhsCharacter = otherOnlinePlayer.avatarCharacter;
			SceneToolbox.SetActive(currentCharacterUpButton.transform.parent.gameObject, false);
		}
		else
		{
			rhsCharacter = partnerCharacters[currentGenCharacterIndex];
			SceneToolbox.SetActive(currentCharacterUpButton.transform.parent.gameObject, true);
			// Down is hidden at index 0 and up at the last index, matching the clamps in the
			// button handlers.
			SceneToolbox.SetActive(currentCharacterDownButton.gameObject, currentGenCharacterIndex > 0);
			SceneToolbox.SetActive(currentCharacterUpButton.gameObject, currentGenCharacterIndex < partnerCharacters.Count - 1);
			currentCharacterNumberText.text = string.Format("{0}/{1}", 1 + currentGenCharacterIndex, partnerCharacters.Count);
		}

		rightCharacterVisuals.character = rhsCharacter;
		rightCharacterVisuals.GenerateCharacter();
		
		leftCharacterBio.Populate(clientOnlinePlayer.avatarCharacter);
		rightCharacterBio.Populate(rhsCharacter);
		leftCharacterBioTabs.ChangeTab(0, true);

		Texture2D leftPicture = clientOnlinePlayer.pictureTexture;

		if(leftPicture == null)
		{
			leftPicture = Top.Instance.Online.noOnlinePictureTexture;
		}

		leftSelectFriendButtonRawImage.texture = leftPicture;

		if(otherOnlinePlayer != null)
		{
			Texture2D rightPicture = otherOnlinePlayer.pictureTexture;

			if(rightPicture == null)
			{
				rightPicture = Top.Instance.Online.noOnlinePictureTexture;
			}

			rightSelectFriendButtonRawImage.texture = rightPicture;
		}
		else
		{
			rightSelectFriendButtonRawImage.texture = Top.Instance.Online.noOnlinePictureTexture;
		}

		SceneToolbox.SetActive(chooseButton.gameObject, true);
		subHeaderText.text = GameText.Hardcoded("Choose a candidate or friend to be their partner");
	}
	
	/// <summary>
	/// Subscribed to both tab strips: both bios switch page, and the tab change is mirrored onto
	/// the strip that did not raise the event.
	/// </summary>
	private void OnBioTabChanged(UIBioTabs bioTabs, int tabIndex)
	{
		leftCharacterBio.ShowPage(tabIndex);
		rightCharacterBio.ShowPage(tabIndex);
		
		if(bioTabs != leftCharacterBioTabs)
		{
			leftCharacterBioTabs.ChangeTab(tabIndex, false);
		}
		else
		{
			rightCharacterBioTabs.ChangeTab(tabIndex, false);
		}
	}
	
	/// <summary>
	/// Unsubscribes itself so each choice records once. The mapping from online id to character ID
	/// it writes is what DisablePlayersThatHaveAlreadyBeenUsed later reads.
	/// </summary>
	private void OnMoveInComplete(CharacterCouple couple)
	{
		var kittyvilleSceneRoot = (Top.Instance.sceneRoot as KittyvilleSceneRoot);
		kittyvilleSceneRoot.moveInScreen.onMoveInComplete -= OnMoveInComplete;

		GameWorld.GameState.onlinePlayerToCharacterDict.Add(clientOnlinePlayer.id, new OnlinePlayerGameWorldData(couple.character1.GetCharacterID(), clientOnlinePlayer.onlineServiceID));
		
		if(otherOnlinePlayer != null)
		{
			GameWorld.GameState.onlinePlayerToCharacterDict.Add(otherOnlinePlayer.id, new OnlinePlayerGameWorldData(couple.character2.GetCharacterID(), otherOnlinePlayer.onlineServiceID));
		}
	}
	
	private void DisablePlayersThatHaveAlreadyBeenUsed(UIFriendImportList friendList)
	{
		for(int i = 0; i < playerList.Count; i++)
		{
			if(GameWorld.GameState.onlinePlayerToCharacterDict.ContainsKey(playerList[i].id))
			{
				friendList.DisableItem(playerList[i].id, GameText.Hardcoded("Already used"));
			}
		}
	}
	
	/// <summary>
	/// Picks outer types for new singles by rarity. Each unlocked stereotype among 0..9 is counted
	/// over the characters of couples and pending couples, and the list is sorted by ascending
	/// count. Three rounds take the rarest remaining type and add four characters each, twelve in
	/// all.
	/// </summary>
	private void GeneratePartnerCharacters()
	{
		// Sort the stereotypes by their "rarity" - if it's already used by a lot of characters, we won't count it.
		BetterList<StereoType> rarityList = new BetterList<StereoType>();
		BetterList<int> stereotypeCountList = new BetterList<int>();
		
		for(int i = 0; i < 10; i++)
		{
			StereoType stereoType = (StereoType)i;
			
			if(GameWorld.GameState.player.progression.unlockedSterotypes.Contains(stereoType))
			{
				int stereotypeCount = 0;
				
				for(int j = 0; j < GameWorld.GameState.couples.size; j++)
				{
					if(GameWorld.GameState.couples[j].character1.outerTypeNumber == i)
						stereotypeCount++;
					
					if(GameWorld.GameState.couples[j].character2.outerTypeNumber == i)
						stereotypeCount++;
				}
				
				for(int j = 0; j < GameWorld.GameState.pendingCouples.size; j++)
				{
					if(GameWorld.GameState.pendingCouples[j].character1.outerTypeNumber == i)
						stereotypeCount++;
					
					if(GameWorld.GameState.pendingCouples[j].character2.outerTypeNumber == i)
						stereotypeCount++;
				}
				
				stereotypeCountList.Add(stereotypeCount);
				rarityList.Add((StereoType)i);
				
				// The comparator indexes stereotypeCountList by stereotype number, which works
				// because locked stereotypes still add a zero at their index.
				rarityList.Sort((StereoType a, StereoType b) => 
				{ 
					int countA = stereotypeCountList[(int)a];
					int countB = stereotypeCountList[(int)b];
					return countA.CompareTo(countB);
				});
			}
			else
			{
				// Keeps stereotypeCountList indexed by stereotype number.
				stereotypeCountList.Add(0);
			}
		}
		
		for(int i = 0; i < 3; i++)
		{
			int stereotype = (int)(rarityList[0]);
			
			GameWorld.GameState.singleCharacters.Add(GeneratePartnerCharacter(0, 0, stereotype));
			GameWorld.GameState.singleCharacters.Add(GeneratePartnerCharacter(1, 0, stereotype));
			GameWorld.GameState.singleCharacters.Add(GeneratePartnerCharacter(0, 1, stereotype));
			GameWorld.GameState.singleCharacters.Add(GeneratePartnerCharacter(1, 1, stereotype));
			
			// The front is removed only while more than one type remains. For example, unlocked
			// types 0, 2 and 5 with counts 3, 1 and 2 sort to [2, 5, 0], and the rounds use 2,
			// then 5, then 0. A single unlocked type is used for all three rounds.
			if(rarityList.Count > 1)
			{
				rarityList.RemoveAt(0);
			}
		}
	}
	
	/// <summary>
	/// The given sexuality is replaced by 2 when ToolBox.ProbabilityCheck(1, 15) passes. The inner
	/// type is rerolled from 0..9 until it differs from the outer type.
	/// </summary>
	private Character GeneratePartnerCharacter(int gender, int sexuality, int outerType)
	{
		sexuality = ToolBox.ProbabilityCheck(1, 15) ? 2 : sexuality;
		
		int innerType = UnityEngine.Random.Range(0, 10);
		while(innerType == outerType)
		{
			innerType = UnityEngine.Random.Range(0, 10);
		}
		
		Character character = new Character();
		character.NewSpecificCharacter(gender, outerType, innerType, sexuality, CreateCharacters.GetApplicantSuccessLevelFromReputation(GameWorld.GameState), false);

		return character;
	}
	
	/// <summary>
	/// Keeps only singles with mutual attraction: the single's preference must be Both or match the
	/// character's gender number, and the character's preference must be Both or match the
	/// single's.
	/// </summary>
	private void UpdatePartnerCharactersForCharacter(Character character)
	{
		partnerCharacters.Clear();
		
		LikesGender characterGenderAttraction = character.GetLikesGender();
		
		for(int j = 0; j < GameWorld.GameState.singleCharacters.Count; j++)
		{
			LikesGender singleGenderAttraction = GameWorld.GameState.singleCharacters[j].GetLikesGender();
			
			if(singleGenderAttraction == LikesGender.Both || (int)singleGenderAttraction == character.genderNumber)
			{
				if(characterGenderAttraction == LikesGender.Both || (int)characterGenderAttraction == GameWorld.GameState.singleCharacters[j].genderNumber)
				{
					partnerCharacters.Add(GameWorld.GameState.singleCharacters[j]);
				}
			}
		}
	}
	
	/// <summary>
	/// Male+Straight or Female+Gay gives Women, and Bisexual gives Both. Every other combination,
	/// such as Female+Straight or Male+Gay, gives Men.
	/// </summary>
	private LikesGender GetLikesGender(int genderNumber, int sexualityNumber)
	{
		// Bisexual.
		if(sexualityNumber == (int)Sexuality.Bisexual)
		{
			return LikesGender.Both;
		}
		
		// Same as gender.
		if((genderNumber == (int)Gender.Male && sexualityNumber == (int)Sexuality.Straight) || (genderNumber == (int)Gender.Female && sexualityNumber == (int)Sexuality.Gay))
		{
			return LikesGender.Women;
		}
		
		// Otherwise straight.
		return LikesGender.Men;
	}
	
	/// <summary>
	/// Starts a looping spinner that turns the downloading object -360 degrees every 2 seconds.
	/// OnDisable cancels it, so each enable starts a new tween.
	/// </summary>
	private void OnEnable()
	{
		if(downloadingTween == null)
		{
			downloadingTween = LeanTween.rotateAround(downloadingTweenObject, Vector3.forward, -360.0f, 2.0f);
			downloadingTween.setLoopClamp();
		}
	}
	
	private void OnDisable()
	{
		if(downloadingTween != null)
		{
			LeanTween.cancel(downloadingTween.uniqueId);
			downloadingTween = null;
		}
	}
	
	private void HideAll()
	{
		SceneToolbox.SetActive(setupParentRT.gameObject, false);
		SceneToolbox.SetActive(downloadingParentRT.gameObject, false);
		SceneToolbox.SetActive(errorParentRT.gameObject, false);
		SceneToolbox.SetActive(loginParentRT.gameObject, false);
		SceneToolbox.SetActive(alreadyUsedParentRT.gameObject, false);
	}
}
