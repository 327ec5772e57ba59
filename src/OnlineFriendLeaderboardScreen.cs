/*
 * Drives the friends leaderboard screen through a chain of asynchronous checks, with each step
 * calling the next from its callback. The chain runs opt-in, internet connection, game version,
 * login, existing server stats, an optional upload, and then the friend list download and
 * leaderboard fill. Each step first calls HideAll and then activates one panel (progress, error,
 * login or account already used). Failures end the chain on the error panel with a message, and
 * the error OK button behaves like Back. The login and already-used buttons restart the chain at
 * the stats check.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DarkTonic.MasterAudio;
using System;

public class OnlineFriendLeaderboardScreen : MonoBehaviour
{
	public RectTransform downloadingParentRT;

	public RectTransform errorParentRT;

	public RectTransform loginParentRT;

	public RectTransform alreadyUsedParentRT;

	public UIOnlineFriendLeaderboard friendLeaderboard;

	public GameObject downloadingTweenObject;

	public TextMeshProUGUI downloadingText;

	public TextMeshProUGUI alreadyUsedText;

	public Button useOtherAccountButton;

	public TextMeshProUGUI errorText;

	public TextMeshProUGUI loginButtonText;

	public TextMeshProUGUI loginText;

	public TextMeshProUGUI loginAdditionalText;

	/// <summary>
	/// Set after the first successful connection check, so later Populate calls go straight to the
	/// version check; a failed check leaves it false so the next call checks again.
	/// </summary>
	private bool checkedOnline;

	/// <summary>
	/// Looping spinner tween that is created in OnEnable and cancelled in OnDisable, so it runs
	/// only while the screen is enabled and is not started twice.
	/// </summary>
	private LTDescr downloadingTween;

	/// <summary>
	/// Filled by the stats-existence check and passed to the delete request when the user confirms
	/// on the already-used panel; cleared before each check so it holds only the latest results.
	/// </summary>
	private BetterList<string> otherPlayerStatIdsWithOnlineId = new BetterList<string>();

	public OnlineFriendLeaderboardScreen()
	{
	}

	public void AlreadyUsedChangeAccountButtonClicked()
	{
		// Logs out and then reuses the normal login flow, so the user can sign in with a different
		// account.
		FBLogin.Logout();
		this.LoginButtonClicked();
	}

	public void AlreadyUsedConfirmButtonClicked()
	{
		// Once the listed entries are deleted, the player's stats are uploaded, and a successful
		// upload goes on to load friends.
		Top.Instance.Online.DeletePlayerStatsWithIds(this.otherPlayerStatIdsWithOnlineId, new Action<bool>((bool result) =>
		{
			if (result)
			{
				this.UploadPlayerStats();
				return;
			}
			this.HideAll();
			SceneToolbox.SetActive(this.errorParentRT.gameObject, true);
			this.errorText.text = GameText.Hardcoded("Failed to delete other database entries. Please try again.");
		}));
	}

	public void BackButtonClicked()
	{
		// While a friend comparison is open, Back returns to the highscore table; otherwise it
		// closes the screen through the parent LobbyController.
		if (!this.friendLeaderboard.ShowingFriendComparison)
		{
			LobbyController lobbyController = base.GetComponentInParent<LobbyController>();
			lobbyController.CloseFriendsLeaderboard();
			return;
		}
		this.friendLeaderboard.ShowHighscoreTable();
	}

	private void CheckOnlineVersionStatus()
	{
		Top.Instance.Online.CheckVersionStatus(new Action<OnlineVersionStatus>((OnlineVersionStatus versionStatus) =>
		{
			if (versionStatus == OnlineVersionStatus.Valid)
			{
				this.CheckPlayerIsLoggedIn();
				return;
			}
			this.HideAll();
			SceneToolbox.SetActive(this.errorParentRT.gameObject, true);
			// Invalid asks for an update; any status other than Valid or Invalid gets the generic
			// error.
			if (versionStatus == OnlineVersionStatus.Invalid)
			{
				this.errorText.text = GameText.Hardcoded("Please update to the newest version of the game to use online features.");
				return;
			}
			this.errorText.text = GameText.Hardcoded("An unknown error has occured. Please try again.");
		}));
	}

	private void CheckPlayerIsLoggedIn()
	{
		// Both a friend-features login and the player's link flag are required; if either is
		// missing, the user is sent to login.
		if (!SocialManager.IsLoggedInForFriendFeatures() || !GameWorld.GameState.player.onlineLinkAccount)
		{
			// Facebook and platform logins share the same login panel; any other condition cannot
			// log in here and shows an error.
			switch (SocialManager.FriendLoginType)
			{
				case SocialManager.FriendFeaturesCondition.UseFacebook:
				{
					this.HideAll();
					SceneToolbox.SetActive(this.loginParentRT.gameObject, true);
					return;
				}
				case SocialManager.FriendFeaturesCondition.UsePlatform:
				{
					this.HideAll();
					SceneToolbox.SetActive(this.loginParentRT.gameObject, true);
					return;
				}
				default:
				{
					this.HideAll();
					SceneToolbox.SetActive(this.errorParentRT.gameObject, true);
					this.errorText.text = GameText.Hardcoded("You are not logged in to use the friends leaderboard.");
					return;
				}
			}
		}
		else
		{
			this.CheckForExistingPlayerStats();
			return;
		}
	}

	private void CheckForExistingPlayerStats()
	{
		// If the player is already flagged as having stats, the server query is skipped.
		if (Top.Instance.Online.playerHasPlayerStats)
		{
			this.LoadFriends();
			return;
		}
		this.HideAll();
		SceneToolbox.SetActive(this.downloadingParentRT.gameObject, true);
		this.downloadingText.text = GameText.Hardcoded("Checking player status");
		this.otherPlayerStatIdsWithOnlineId.Clear();
		Top.Instance.Online.DoPlayerStatsExistForOnlineId(GameWorld.GameState.player, SocialManager.GetFriendFeaturesID(), this.otherPlayerStatIdsWithOnlineId, new Action<bool>((bool alreadyExists) =>
		{
			// The online ID is already in use, so the user must choose between deleting the listed
			// entries and using another account.
			if (alreadyExists)
			{
				this.HideAll();
				SceneToolbox.SetActive(this.alreadyUsedParentRT.gameObject, true);
				SceneToolbox.SetActive(this.useOtherAccountButton.gameObject, true);
				return;
			}
			// The flag is read again after the query returns; if it is now set, the upload is
			// skipped.
			if (Top.Instance.Online.playerHasPlayerStats)
			{
				this.LoadFriends();
				return;
			}
			this.UploadPlayerStats();
		}));
	}

	private void UploadPlayerStats()
	{
		Top.Instance.Online.UploadPlayerStats(GameWorld.GameState, new Action<bool>((bool success) =>
		{
			if (success)
			{
				this.LoadFriends();
				return;
			}
			this.HideAll();
			SceneToolbox.SetActive(this.errorParentRT.gameObject, true);
			this.errorText.text = GameText.Hardcoded("Failed to create a player entry on the server. Please try again.");
		}));
	}

	private void LoadFriends()
	{
		this.HideAll();
		SceneToolbox.SetActive(this.downloadingParentRT.gameObject, true);
		this.downloadingText.text = GameText.Hardcoded("Loading friends");
		Top.Instance.Online.GetPlayerList(new Action<BetterList<OnlinePlayer>>(this.OnPlayerListReady));
	}

	private void OnPlayerListReady(BetterList<OnlinePlayer> onlinePlayerList)
	{
		// Leaderboard info is requested only when there are players; an empty list goes straight
		// to the leaderboard.
		if (onlinePlayerList.Count > 0)
		{
			Top.Instance.Online.UpdateOnlinePlayersLeaderboardInfo(new Action<BetterList<OnlinePlayer>>(this.OnLeaderboardInfoReady));
			return;
		}
		this.OnLeaderboardInfoReady(onlinePlayerList);
	}

	private void OnLeaderboardInfoReady(BetterList<OnlinePlayer> onlinePlayerList)
	{
		this.HideAll();
		this.friendLeaderboard.Populate(onlinePlayerList);
	}

	public void ErrorOKButtonClicked()
	{
		this.BackButtonClicked();
	}

	private void HideAll()
	{
		SceneToolbox.SetActive(this.friendLeaderboard.gameObject, false);
		SceneToolbox.SetActive(this.downloadingParentRT.gameObject, false);
		SceneToolbox.SetActive(this.errorParentRT.gameObject, false);
		SceneToolbox.SetActive(this.loginParentRT.gameObject, false);
		SceneToolbox.SetActive(this.alreadyUsedParentRT.gameObject, false);
	}

	private void OnDisable()
	{
		if (this.downloadingTween != null)
		{
			LeanTween.cancel(this.downloadingTween.uniqueId);
			this.downloadingTween = null;
		}
	}

	private void OnEnable()
	{
		if (this.downloadingTween == null)
		{
			this.downloadingTween = LeanTween.rotateAround(this.downloadingTweenObject, Vector3.forward, -360f, 2f);
			this.downloadingTween.setLoopClamp();
		}
	}

	public void LoginButtonClicked()
	{
		// Only Facebook needs a prompt; other login types just set the link flag and continue, as
		// a successful Facebook login does.
		SocialManager.FriendFeaturesCondition friendLoginType = SocialManager.FriendLoginType;
		if (friendLoginType == SocialManager.FriendFeaturesCondition.UseFacebook)
		{
			FBLogin.PromptForLogin(new Action<bool>((bool success) =>
			{
				if (success)
				{
					GameWorld.GameState.player.onlineLinkAccount = true;
					this.CheckForExistingPlayerStats();
					return;
				}
				this.HideAll();
				SceneToolbox.SetActive(this.errorParentRT.gameObject, true);
				this.errorText.text = GameText.Hardcoded("Failed to login.");
			}));
		}
		else
		{
			GameWorld.GameState.player.onlineLinkAccount = true;
			this.CheckForExistingPlayerStats();
		}
	}

	public void Populate()
	{
		this.HideAll();
		SceneToolbox.SetActive(this.downloadingParentRT.gameObject, true);
		this.downloadingText.text = GameText.Hardcoded("Checking online status");
		// Opt-out is checked after the progress panel appears, and the error replaces it at once.
		if (!GameWorld.GameState.player.onlineOptIn)
		{
			this.HideAll();
			SceneToolbox.SetActive(this.errorParentRT.gameObject, true);
			this.errorText.text = GameText.Hardcoded("You cannot view the friends leaderboard because you have disabled online features. To enable online features, go to the profile screen.");
			return;
		}
		if (!this.checkedOnline)
		{
			Top.Instance.Online.CheckIsOnline(new Action<bool>((bool online) =>
			{
				if (!online)
				{
					this.HideAll();
					SceneToolbox.SetActive(this.errorParentRT.gameObject, true);
					this.errorText.text = GameText.Hardcoded("You are not connected to the internet. Please connect and try again.");
					return;
				}
				this.checkedOnline = true;
				this.CheckOnlineVersionStatus();
			}));
			return;
		}
		this.CheckOnlineVersionStatus();
	}
}
