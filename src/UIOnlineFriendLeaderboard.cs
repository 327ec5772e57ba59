/*
 * Drives a friend leaderboard that switches between a ranked highscore table and a side-by-side
 * comparison of the local player with one friend. Populate copies the given friends and appends a
 * locally built entry for the player. It then renders the player's avatar, badge and bio and draws
 * the table; the visuals and badges are instantiated once, on first use. Clicking a row calls
 * ShowFriendComparison. That either fills the comparison at once or first downloads the friend's
 * avatar through a callback while this object is hidden. currentStatIndex and showingOnlineBio
 * persist between calls and choose the ranked stat and the bio-or-badge view.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class UIOnlineFriendLeaderboard : MonoBehaviour
{
    public ScrollRect highscoreTableScrollRect;
    public GameObject highscoreItemPrefab;
    public UIOnlineFriendTableItem playerHighscoreItem;
    public RectTransform highscoreTableParentRT;

    public RectTransform friendComparisonParentRT;
    public UIImage tableHeaderImage;
    public TextMeshProUGUI tableHeaderText;
    public UICharacterVisuals uiCharacterVisualsPrefab;
    public NameBadge nameBadgePrefab;
    public RectTransform playerCharacterVisualsParentRT;
	public RectTransform friendCharacterVisualsParentRT;
    public RectTransform playerNameBadgeParentRT;
    public RectTransform friendNameBadgeParentRT;

    UICharacterVisuals playerCharacterVisuals;
    UICharacterVisuals friendCharacterVisuals;
    NameBadge playerNameBadge;
    NameBadge friendNameBadge;
    public UIOnlineFriendBio playerBio;
    public UIOnlineFriendBio friendBio;
    public UIImage changeViewButtonImage;
    public UIOnlineFriendsStats comparisonStats;

    /// <summary>
    /// Rebuilt on every Populate from the incoming list plus playerOnlinePlayer, then re-sorted in
    /// place whenever the table is shown.
    /// </summary>
    BetterList<OnlinePlayer> playerList = new BetterList<OnlinePlayer>();
    OnlinePlayer playerOnlinePlayer;
    /// <summary>
    /// 0 ranks by promotion points and 1 by coins earned; no other value is ever assigned.
    /// </summary>
    int currentStatIndex = 0;
    bool showingOnlineBio = false;
    /// <summary>
    /// A single Player reused for each compared friend, so the name badge, which takes a Player,
    /// can show the friend's totals.
    /// </summary>
    Player friendPlayer = new Player();

    public bool ShowingFriendComparison
    {
        get
        {
            return friendComparisonParentRT.gameObject.activeSelf;
        }
    }

    public void Populate(BetterList<OnlinePlayer> onlinePlayerList)
    {
        SceneToolbox.SetActive(this.gameObject, true);
        // playerCharacterVisuals serves as the marker for all four instantiated objects, since
        // SetupObjects creates them together.
        if (playerCharacterVisuals == null)
        {
            SetupObjects();
        }

        playerList.Clear();
        playerList.AddRange(onlinePlayerList);

        // The player's entry is built only once. Its two stats and its picture are captured then
        // and reused on later Populate calls.
        if(playerOnlinePlayer == null)
        {
            SetupOnlinePlayerForPlayer();
        }

        // add player's stats
        playerList.Add(playerOnlinePlayer);

        playerCharacterVisuals.character = GameWorld.GameState.player.avatar;
        playerCharacterVisuals.GenerateCharacter();
        playerNameBadge.Populate(GameWorld.GameState.player);
        playerBio.Populate(GameWorld.GameState.player.avatar);

        ShowHighscoreTable();
    }

    public void ShowHighscoreTable()
    {
        // Pooled rows are reset before drawing, because every row except the player's comes from
        // this pool.
        ObjectPool.ResetPool(highscoreItemPrefab);

        SceneToolbox.SetActive(friendComparisonParentRT.gameObject, false);
        SceneToolbox.SetActive(highscoreTableParentRT.gameObject, true);
        SceneToolbox.SetActive(playerNameBadge.gameObject, true);

        string currentStat = "promotion_points";
        if (currentStatIndex == 1)
        {
            currentStat = "coins_earned";

            tableHeaderText.text = GameText.Hardcoded("Coins Earned");
            tableHeaderImage.ChangeSprite("coin");
        }
        else
        {
            tableHeaderText.text = GameText.Hardcoded("Promotion Points");
            tableHeaderImage.ChangeSprite("date");
        }
        tableHeaderImage.SetNativeSize();

        // Sorts in descending order by the chosen stat, with a missing key counting as 0. On a tie
        // the player's entry goes after the friend's. For example, friend 120 and Me 120 compare
        // equal, a == player returns 1, and the friend ranks first.
        playerList.Sort((OnlinePlayer a, OnlinePlayer b) =>
            {
                int aStat = 0;
                int bStat = 0;
                a.statsDict.TryGetValue(currentStat, out aStat);
                b.statsDict.TryGetValue(currentStat, out bStat);

                int comparison = bStat.CompareTo(aStat);
                if (comparison == 0)
                {
                    if (a == playerOnlinePlayer)
                    {
                        return 1;
                    }
                    else if(b == playerOnlinePlayer)
                    {
                        return -1;
                    }
                }
                return comparison;
            });

        for (int i = 0; i < playerList.Count; i++)
        {
            GameObject newItemGO = null;
            // The player's row is a fixed, pre-placed item rather than a pooled one, so
            // OnPlayerPictureRetrieved can set its picture separately from the table.
            if (playerList[i] == playerOnlinePlayer)
            {
                newItemGO = playerHighscoreItem.gameObject;
            }
            else
            {
                newItemGO = ObjectPool.Instantiate(highscoreItemPrefab, highscoreTableScrollRect.content.transform);
            }

            SceneToolbox.SetActive(newItemGO, true);
            UIOnlineFriendTableItem newItem = newItemGO.GetComponent<UIOnlineFriendTableItem>();
            // Sibling order follows the sorted order and the shown rank is one-based, so index 0
            // shows rank 1.
            newItemGO.transform.SetSiblingIndex(i);
            int statValue = 0;
            playerList[i].statsDict.TryGetValue(currentStat, out statValue);
            newItem.Populate(playerList[i], i + 1, statValue);
        }
    }

    public void ShowFriendComparison(OnlinePlayer friendOnlinePlayer)
    {
        SceneToolbox.SetActive(friendComparisonParentRT.gameObject, true);
        SceneToolbox.SetActive(highscoreTableParentRT.gameObject, false);       

        // An avatar already on the OnlinePlayer is reused; otherwise it is fetched, and the
        // comparison is filled from the callback.
        if (friendOnlinePlayer.avatarCharacter != null)
        {
            UpdateFriendComparison(friendOnlinePlayer);
        }
        else
        {
            GetAvatarCharacterForOnlinePlayer(friendOnlinePlayer);
        }
    }

    /// <summary>
    /// With only two stat types, both directions just toggle the index and redraw.
    /// </summary>
    public void ChangeStatTypeUp()
    {
        currentStatIndex = (currentStatIndex == 0) ? 1 : 0;
        ShowHighscoreTable();
    }

    public void ChangeStatTypeDown()
    {
        currentStatIndex = (currentStatIndex == 0) ? 1 : 0;
        ShowHighscoreTable();
    }

    /// <summary>
    /// Flips both sides between bios and name badges. The flag carries over to later comparisons
    /// because UpdateFriendComparison applies it again.
    /// </summary>
    public void ChangeComparisonViewButtonClicked()
    {
        showingOnlineBio = !showingOnlineBio;

        UpdateComparisonBioAndBadge();
    }

    /// <summary>
    /// Only the fields NameBadge draws from are copied onto friendPlayer. The stats panel compares
    /// against the player's entry captured at the first Populate.
    /// </summary>
    void UpdateFriendComparison(OnlinePlayer friendOnlinePlayer)
    {
        friendCharacterVisuals.character = friendOnlinePlayer.avatarCharacter;
        friendCharacterVisuals.GenerateCharacter();

        friendBio.Populate(friendOnlinePlayer.avatarCharacter);

        friendPlayer.avatar = friendOnlinePlayer.avatarCharacter;
        friendPlayer.xpTotal = friendOnlinePlayer.xpTotal;
        friendPlayer.reputationTotal = friendOnlinePlayer.repTotal;
        friendPlayer.gameCompletedCount = friendOnlinePlayer.gameCompletedCount;
        friendNameBadge.Populate(friendPlayer);

        comparisonStats.Populate(playerOnlinePlayer, friendOnlinePlayer);

        UpdateComparisonBioAndBadge();
    }

    /// <summary>
    /// Bios and badges are mutually exclusive: both bios show when the flag is set and both badges
    /// otherwise. The toggle button's sprite follows the same flag.
    /// </summary>
    void UpdateComparisonBioAndBadge()
    {
        SceneToolbox.SetActive(playerBio.gameObject, showingOnlineBio);
        SceneToolbox.SetActive(friendBio.gameObject, showingOnlineBio);
        SceneToolbox.SetActive(playerNameBadge.gameObject, !showingOnlineBio);
        SceneToolbox.SetActive(friendNameBadge.gameObject, !showingOnlineBio);

        if (showingOnlineBio)
        {
            changeViewButtonImage.ChangeSprite("ID_icon");
        }
        else
        {
            changeViewButtonImage.ChangeSprite("personality");
        }
        changeViewButtonImage.SetNativeSize();
    }

    void GetAvatarCharacterForOnlinePlayer(OnlinePlayer player)
    {
        // The leaderboard hides itself while the parent screen shows a downloading message. It
        // reappears only if the callback returns an avatar.
        SceneToolbox.SetActive(this.gameObject, false);

        OnlineFriendLeaderboardScreen parentScreen = this.GetComponentInParent<OnlineFriendLeaderboardScreen>();
        SceneToolbox.SetActive(parentScreen.downloadingParentRT.gameObject, true);
        parentScreen.downloadingText.text = GameText.Hardcoded("Retrieving friend avatar...");

        Top.Instance.Online.GetAvatarCharacterForOnlinePlayer(player, OnGetAvatarCharacter);
    }

    void OnGetAvatarCharacter(OnlinePlayer player)
    {
        OnlineFriendLeaderboardScreen parentScreen = this.GetComponentInParent<OnlineFriendLeaderboardScreen>();
        SceneToolbox.SetActive(parentScreen.downloadingParentRT.gameObject, false);

        // A failed fetch leaves the leaderboard hidden and switches to the parent screen's error
        // panel.
        if (player.avatarCharacter == null)
        {
            SceneToolbox.SetActive(parentScreen.errorParentRT.gameObject, true);
            parentScreen.errorText.text = GameText.Hardcoded("The avatar for this friend could not be retrieved.");
        }
        else
        {
            SceneToolbox.SetActive(this.gameObject, true);
            // The horoscope number must be set before UpdateFriendComparison, because the friend
            // bio reads horoscopeNumber for both its birthday text and its sign sprite.
            CharacterPersonalityHelper.SetHoroscopeNumber(player.avatarCharacter);
            UpdateFriendComparison(player);
        }
    }

    void SetupOnlinePlayerForPlayer()
    {
        playerOnlinePlayer = new OnlinePlayer();
        playerOnlinePlayer.avatarCharacter = GameWorld.GameState.player.avatar;
        playerOnlinePlayer.playerName = GameText.Hardcoded("Me");
        playerOnlinePlayer.onlineName = GameText.Hardcoded("Me");
        playerOnlinePlayer.statsDict.Add("promotion_points", GameWorld.GameState.stats.GetIntStatValue(StatStrings.promotionPoints, StatStrings.bestWeekGroupName));
        playerOnlinePlayer.statsDict.Add("coins_earned", GameWorld.GameState.stats.GetIntStatValue(StatStrings.coinsEarned, StatStrings.bestWeekGroupName));
        
        // On the platform login, the local user's image is passed straight to the callback. Any
        // other condition requests a 64 by 64 picture and receives it through the same callback.
        switch(SocialManager.FriendLoginType)
        {
            case SocialManager.FriendFeaturesCondition.UsePlatform:
                OnPlayerPictureRetrieved(Social.Active.localUser.image);
                break;
            default:
                FBGraph.GetPlayerPicture(64,64, OnPlayerPictureRetrieved);
                break;
        }
    }

    void OnPlayerPictureRetrieved(Texture2D texture)
    {
        playerOnlinePlayer.pictureTexture = texture;
        // A null texture falls back to the shared placeholder. The player's fixed row is updated
        // directly, so a picture delivered after the table was drawn still reaches it.
        if (texture == null)
        {
            playerOnlinePlayer.pictureTexture = Top.Instance.Online.noOnlinePictureTexture;
        }

        playerHighscoreItem.pictureRawImage.texture = playerOnlinePlayer.pictureTexture;
    }

    /// <summary>
    /// Instantiates the two avatar visuals and the two name badges under their parent transforms,
    /// at local zero. It runs once, before Populate first uses them.
    /// </summary>
    void SetupObjects()
    {

        GameObject playerCharacterVisualsGo = (GameObject)GameObject.Instantiate(uiCharacterVisualsPrefab.gameObject, playerCharacterVisualsParentRT);
        playerCharacterVisualsGo.transform.localPosition = Vector3.zero;
        playerCharacterVisuals = playerCharacterVisualsGo.GetComponent<UICharacterVisuals>();

        GameObject friendCharacterVisualsGO = (GameObject)GameObject.Instantiate(uiCharacterVisualsPrefab.gameObject, friendCharacterVisualsParentRT);
        friendCharacterVisualsGO.transform.localPosition = Vector3.zero;
        friendCharacterVisuals = friendCharacterVisualsGO.GetComponent<UICharacterVisuals>();

		GameObject playerNameBadgeGO = (GameObject)GameObject.Instantiate(nameBadgePrefab.gameObject, playerNameBadgeParentRT);
		playerNameBadgeGO.transform.localPosition = Vector3.zero;
        playerNameBadge = playerNameBadgeGO.GetComponent<NameBadge>();

        GameObject friendNameBadgeGo = (GameObject)GameObject.Instantiate(nameBadgePrefab.gameObject, friendNameBadgeParentRT);
        friendNameBadgeGo.transform.localPosition = Vector3.zero;
        friendNameBadge = friendNameBadgeGo.GetComponent<NameBadge>();
    }

}
