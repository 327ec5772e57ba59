/*
 * Connects the game to its online services: a connectivity check, a version check, the friend list
 * with names, pictures, gender and leaderboard data, and uploads, lookups and deletions of avatar
 * and player-stats records on two remote databases. Every request goes through the one
 * WebInterface component added in Awake. Most public methods first stop the tracked coroutine and
 * cancel the pending request, so one request chain runs at a time and a new call abandons the
 * previous one. Results come back through callbacks. playerList, loadedPictureDict, versionStatus
 * and lastTimeFriendsUpdated persist between calls, so the friend list grows across refreshes and
 * pictures are fetched once per platform ID.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Text;
using FullSerializer;
using System.IO;

public class TopOnline : MonoBehaviour 
{
	/// <summary>
	/// Returned by LoadPictureForPlatformID when no picture is found. RefreshOnlinePlayerPictures
	/// compares against it to decide which entries to retry.
	/// </summary>
	public Texture2D noOnlinePictureTexture;

    [NonSerialized]
    public bool playerHasPlayerStats = false;

	[NonSerialized]
	public OnlineVersionStatus versionStatus = OnlineVersionStatus.NotChecked;

    /// <summary>
    /// Caches picture textures by platform ID. Filled by picture downloads and by reads from disk.
    /// The Facebook branch of GetPlayerList checks it to avoid downloading a picture twice.
    /// </summary>
    public Dictionary<string, Texture2D> loadedPictureDict = new Dictionary<string, Texture2D>();
	
	// A list of all player IDs obtained when the game starts
	// (that the player has designated as 'in common' with the
	// player via login with Game Center or Facebook).
	private BetterList<OnlinePlayer> playerList = new BetterList<OnlinePlayer>();
	
	/// <summary>
	/// MinValue makes the first GetPlayerList call exceed the two-minute throttle, so it always
	/// fetches.
	/// </summary>
	private DateTime lastTimeFriendsUpdated = DateTime.MinValue;
    /// <summary>
    /// Only coroutines stored here are stopped by StopCurrentCoroutine. Picture download coroutines
    /// are never stored, so they keep running when other requests are cancelled.
    /// </summary>
    private Coroutine currentCoroutine;
    /// <summary>
    /// Shared by every request in this class. Cancel on it drops whatever request is pending, which
    /// is why callers that must not be interrupted avoid starting a second request at the same
    /// time.
    /// </summary>
    private WebInterface webInterface;
	private bool doneInitialFriendPicRetrieval = false;
	
	private void Awake()
	{
        webInterface = gameObject.AddComponent<WebInterface>();
	}

    /// <summary>
    /// Reports whether a plain GET to a public site succeeds. Any error, including a cancelled
    /// request, gives false. Calling this also stops the current coroutine and the pending request.
    /// </summary>
    public void CheckIsOnline(Action<bool> callback)
    {
        StopCurrentCoroutine();
        webInterface.Cancel();

        string url = "https://www.google.com";

        webInterface.Get(url, WebInterface.Authentication.None,
            delegate (WebInterface wi)
            {
                if (callback != null) { callback(!wi.IsError); }
            });
    }
	
	/// <summary>
	/// Compares the app's dotted bundle version with the "version" field of the remote config file,
	/// one numeric part at a time from the left. The first part that differs decides the result.
	/// </summary>
	public void CheckVersionStatus(Action<OnlineVersionStatus> callback)
	{
		if (versionStatus == OnlineVersionStatus.NotChecked) 
		{
			StopCurrentCoroutine();
			webInterface.Cancel();
		
			webInterface.Get(URL.configFile, WebInterface.Authentication.Avatar,
			                 delegate(WebInterface wi)
			                 {
                if (!wi.IsError)
                {
                    var onlineVersionJson = fsJsonParser.Parse(wi.Text);
                    var fullVersion = onlineVersionJson.GetDictionaryString("version");
                    var bits = fullVersion.Split('.');
                    var appVersion = CurrentBundleVersion.version;
                    var appBits = appVersion.Split('.');

                    var isCurrentVersion = true;

                    // Only parts present in both strings are compared, so "1.2" against an online
                    // "1.2.1" counts as current. App "1.2.0" against online "1.3" stops at the
                    // second part (2 < 3) and is Invalid. App "1.4" against "1.3.5" breaks at 4 >
                    // 3 and stays Valid.
                    for (int i = 0; i < bits.Length && i < appBits.Length; i++)
                    {
                        var appBit = int.Parse(appBits[i]);
                        var onlineBit = int.Parse(bits[i]);
                        if (appBit > onlineBit)
                        { break; }
                        else if (appBit < onlineBit)
                        {
                            isCurrentVersion = false;
                            break;
                        }
                    }

                    versionStatus = isCurrentVersion ? OnlineVersionStatus.Valid : OnlineVersionStatus.Invalid;
                }
			
				// Runs on success and on error. After an error the callback receives NotChecked.
				if (callback != null) { callback(versionStatus); }
			                 });
		}
		else
		{
			if (callback != null) { callback(versionStatus); }
		}
	}

    /// <summary>
    /// Retries the picture for every player that has none or only the placeholder. Useful after
    /// background downloads have filled the cache or written files since the list was built.
    /// </summary>
    public void RefreshOnlinePlayerPictures()
    {
        for (int i = 0; i < playerList.Count; i++)
        {
            if (playerList[i].pictureTexture == null || playerList[i].pictureTexture == noOnlinePictureTexture)
            {
                playerList[i].pictureTexture = LoadPictureForPlatformID(playerList[i].onlineServiceID);
            }
        }
    }
	
	/// <summary>
	/// Returns the live list itself without any request. Later refreshes add to it and remove from
	/// it in place.
	/// </summary>
	public BetterList<OnlinePlayer> GetCurrentPlayerList()
	{
		return playerList;
	}
	
	/// <summary>
	/// Refreshes the friend list at most once every two minutes; sooner calls get the cached list
	/// at once. Friends not yet in playerList are gathered into friendDict (platform ID to display
	/// name), capped at 200. The database is searched only if at least one friend is new.
	/// </summary>
	public void GetPlayerList(Action<BetterList<OnlinePlayer>> callback)
	{
		if ((System.DateTime.UtcNow - lastTimeFriendsUpdated).TotalMinutes > 2) 
		{
			var friendDict = new Dictionary<string, string>();
			
			// Runs after the friend source has answered. With new friends it hands off to
			// UpdatePlayerListCoroutine, which sets the timestamp and invokes the callback later.
			// With none it stamps the time and answers at once.
			Action onFriendDictUpdated = delegate 
			{		
				// Add an online player for each 'friend link'
				if (friendDict.Count > 0)
				{
					StopCurrentCoroutine();
                    webInterface.Cancel();
                    currentCoroutine = StartCoroutine(
					    UpdatePlayerListCoroutine(friendDict, callback));
				}
				else
				{
					lastTimeFriendsUpdated = DateTime.UtcNow;
					
					if (callback != null) { callback(playerList); }
				}
			};
			
			// With neither platform nor Facebook login, the callback gets the current list and the
			// timestamp is left alone, so the next call checks again.
			var loginType = SocialManager.FriendLoginType;
			if (loginType == SocialManager.FriendFeaturesCondition.UsePlatform)
			{
				// The result flag is not checked. On failure the friends array is read as it
				// stands, and an empty friendDict leads straight to the callback.
				Social.localUser.LoadFriends(
				    delegate(bool result)
				    {
					    var userObjArray = Social.localUser.friends;
					
					    for (int i = 0; i < userObjArray.Length; i++)
					    {
						    // does this userObj already exist in the list?
						    var onlinePlayerEntry = playerList.Find(op => op.onlineServiceID.StringCompare(userObjArray[i].id));
						
						    if (onlinePlayerEntry == null)
						    {
							    // Only unknown IDs are added, so friends already in playerList are
							    // not queried again. The cap test follows the add, so at most 200
							    // entries are collected, matching the limit=200 sent with the
							    // search.
							    friendDict.Add(userObjArray[i].id, userObjArray[i].userName);
						    }
						
						    // Don't get over 200 friends
						    if (friendDict.Count >= 200)
						    { break; }
					    }		
					
					    onFriendDictUpdated();
				    });
			}
			else if (loginType == SocialManager.FriendFeaturesCondition.UseFacebook)
			{
				// Each entry is parsed inside its own try, so a malformed friend is logged with
				// its index and skipped without ending the loop. If success is false, friendDict
				// stays empty and the callback receives the existing list.
				FBGraph.GetFriends(
				    delegate(bool success, List<object> friendObjList)
				    {
					    if (success)
					    {									
						    for (int i = 0; i < friendObjList.Count; i++)
						    {
                			    try
                			    {
								    var userObj = friendObjList[i] as Dictionary<string, object>;
								
								    var id = userObj["id"] as string;
								    
								    var firstName = userObj["first_name"] as string;
								
								    var lastName = string.Empty;
								    if (userObj.ContainsKey("last_name"))
								    {
									    lastName = userObj["last_name"] as string;
								    }
								
								    var userName = firstName;
								    // For example, first_name "Ann" with last_name "Lee" gives
								    // "Ann Lee". A missing or empty last name leaves just "Ann".
								    if (!string.IsNullOrEmpty(lastName)) { userName = firstName +" "+lastName; }
								    
								    // does this userObj already exist in the list?
								    var onlinePlayerEntry = playerList.Find(op => op.onlineServiceID.StringCompare(id));
								    
								    if (onlinePlayerEntry == null)
								    {
									    friendDict.Add(id, userName);
								    }
								    
								    // Pictures are requested even for friends already in
								    // playerList, but only when the cache has no texture for that
								    // ID. Each download runs as its own untracked coroutine.
								    if (!loadedPictureDict.ContainsKey(id))
								    {
									    // download their pictures and put them into the PlayerPictures folder
									    object pictureObj;
									    var pictureURL = string.Empty;
									    if (userObj.TryGetValue("picture", out pictureObj))
									    {
										    // Reads picture.data.url. Any other shape throws and
										    // ends up in the catch below.
										    var pictureDict = (Dictionary<string, object>) ((Dictionary<string, object>) pictureObj)["data"];
										    pictureURL = (string) pictureDict["url"];
									    }
									    
									    if (!string.IsNullOrEmpty(pictureURL))
									    {
										    StartCoroutine(SavePictureForPlatformIDFromURLCoroutine(id, pictureURL));
									    }
								    }
                                    // Don't get over 200 friends
                                    if (friendDict.Count >= 200)
                                    { break; }
                			    }
                			    catch
                			    {
                    			    Debug.Log("Couldn't import FB friend because of an error "+i);
                			    }
						    }
						
						    doneInitialFriendPicRetrieval = true;
					    }
					
					    onFriendDictUpdated();
				    });	
			}
			else
			{
				if (callback != null) { callback(playerList); }
			}
		}
		else 
		{
			if (callback != null) { callback(playerList); }
		}
	}
	
	/// <summary>
	/// Builds one search over the player-stats database for all collected platform IDs, then adds a
	/// new OnlinePlayer for each matching row. The row's onlineName comes from friendDict.
	/// </summary>
	private IEnumerator UpdatePlayerListCoroutine(Dictionary<string, string> friendDict,
		Action<BetterList<OnlinePlayer>> callback)
	{	
		var sb = new StringBuilder();
		sb.Append(URL.playerStatsDB);
		// default search index 
		sb.Append("_design/player_stats_search/_search/platform_id_search?q=");
		{
			var index = 0;
			foreach (var kvp in friendDict)
			{
				// Terms are joined with an encoded " OR ". For keys a and b the query becomes
				// q=platform_id%3A%22a%22%20OR%20platform_id%3A%22b%22, which decodes to
				// platform_id:"a" OR platform_id:"b".
				if (index != 0) { sb.Append("%20OR%20");}
				sb.Append("platform_id%3A");
				sb.Append("%22");
				sb.Append(kvp.Key);
				sb.Append("%22");
				index++;
			}
		}
		sb.Append("&limit=200");
		var queryString = sb.ToString();
		
		// Yielding the request keeps this coroutine alive until the response callback has run.
		yield return webInterface.Get(queryString, WebInterface.Authentication.PlayerStats,
			delegate(WebInterface wi)
			{
				var onlinePlayerIDList = new BetterList<string>();

                try
                {
                    print(webInterface.Text);
				    var fullObjData = fsJsonParser.Parse(webInterface.Text);					
					var objDataArray = fullObjData.AsDictionary["rows"];
					
					for (int i = 0; i < objDataArray.AsList.Count; i++)
					{
						var jsonObjData = objDataArray.AsList[i];
                        
                        var fieldsData = jsonObjData.AsDictionary["fields"];
						
						var platformID = fieldsData.GetDictionaryString("platform_id");
						var playerName = fieldsData.GetDictionaryString("player_name");
						var id = jsonObjData.GetDictionaryString("id");
					
						var newOnlinePlayer = new OnlinePlayer();
						newOnlinePlayer.id = id;
						newOnlinePlayer.onlineServiceID = platformID;
						newOnlinePlayer.playerName = playerName;
						// If a returned platform_id is not a key in friendDict, the lookup throws.
						// The catch then ends the loop, and players added before that row stay in
						// the list.
						newOnlinePlayer.onlineName = friendDict[platformID];
						
						// Check if we have a cached picture for this player already
						newOnlinePlayer.pictureTexture = LoadPictureForPlatformID(newOnlinePlayer.onlineServiceID);
					
						playerList.Add(newOnlinePlayer);
						
						onlinePlayerIDList.Add(id);
					}
                }
                catch
                {
                    Debug.Log("Failed to update online player list.");
                }
				
				// The timestamp is set even after a parse failure, so the next refresh waits two
				// minutes whatever happened.
				lastTimeFriendsUpdated = DateTime.UtcNow;
				
				// Hands on the avatar IDs gathered above together with the builder, which is
				// cleared and reused for the second query.
				UpdateOnlinePlayersGenderAndSexuality(onlinePlayerIDList, callback, sb);
			});
	}
	
	/// <summary>
	/// Looks up gender and sexuality in the avatar database for the given IDs and writes them into
	/// the matching playerList entries. It then drops every entry with a negative value and finally
	/// invokes the callback.
	/// </summary>
	private void UpdateOnlinePlayersGenderAndSexuality(BetterList<string> onlinePlayerIDList, 
		Action<BetterList<OnlinePlayer>> callback, StringBuilder sb)
	{
		if (onlinePlayerIDList.Count > 0) 
		{	
			// Now we have the avatar IDs, find the gender info for each of them
			if (sb == null)
			{
				sb = new StringBuilder();
			}
			else
			{
				sb.Clear();
			}
			sb.Append(URL.avatarDB);
			sb.Append("_design/lovelife_search/_search/id_gender_sexuality_search?q=");
			{
				var index = 0;
				for (int i = 0; i < onlinePlayerIDList.Count; i++)
				{
					// Builds _id:"x" OR _id:"y" in the same encoded form as the platform search.
					if (index != 0) { sb.Append("%20OR%20");}
					sb.Append("_id%3A");
					sb.Append("%22");
					sb.Append(onlinePlayerIDList[i]);
					sb.Append("%22");
					index++;
				}
			}
			var queryString = sb.ToString();
			
			webInterface.Get(queryString, WebInterface.Authentication.Avatar,
			delegate(WebInterface avatarInfoWI)
			{
                try
                {
                    print(webInterface.Text);
					var fullObjData = fsJsonParser.Parse(webInterface.Text);					
					var objDataArray = fullObjData.AsDictionary["rows"];
					
					for (int i = 0; i < objDataArray.AsList.Count; i++)
					{
						var jsonObjData = objDataArray.AsList[i];
                        
                        var fieldsData = jsonObjData.AsDictionary["fields"];
						
						var id = jsonObjData.GetDictionaryString("id");
						// A missing field is stored as 0, so a row found here is never removed by
						// the negative check below unless the server itself sends a negative
						// number.
						var gender = 0;
						if (fieldsData.AsDictionary.ContainsKey("gender"))
						{
                            gender = (int)fieldsData.AsDictionary["gender"].AsDouble;
						}
						var sexuality = 0;
						if (fieldsData.AsDictionary.ContainsKey("sexuality"))
						{
                            sexuality = (int)fieldsData.AsDictionary["sexuality"].AsDouble;
						}

						// IDs are matched against the whole playerList, not only the new entries.
						// The first match gets the values.
						for (int j = 0; j < playerList.Count; j++)
						{
							if (playerList[j].id.StringCompare(id))
							{
								playerList[j].genderNumber = gender;
								playerList[j].sexualityNumber = sexuality;
								break;
							}
						}
					}

					// remove online players (and players from the list) whose id
					// doesn't exist on the server
					for (int i = playerList.Count-1; i >= 0; i--) 
					{
						if (playerList[i].genderNumber < 0 || playerList[i].sexualityNumber < 0)
						{
							playerList.RemoveAt(i);
						}
					}
                }
                catch
                {
                    Debug.Log("Failed to update online player list.");
                }
				
				// Reached on success and after a caught error, so the caller always gets the list.
				if (callback != null) { callback(playerList); }
			});
		}
        else
        {
            // Don't bother doing anything as there are no players to get the info for
            if (callback != null) { callback(playerList); }
        }
	}
	
	/// <summary>
	/// Requests leaderboard info for every player in playerList in one view query and copies stats,
	/// xp, rep and prestige into the matching entries. It does not stop the current coroutine or
	/// cancel the pending request first.
	/// </summary>
	public void UpdateOnlinePlayersLeaderboardInfo(Action<BetterList<OnlinePlayer>> callback)
	{
		var sb = new StringBuilder();
		sb.Append(URL.playerStatsDB);
		// default search index for avatar id
		sb.Append("_design/player_stats_view/_view/leaderboard_info?keys=%5B");
		{
			var index = 0;
			for (int i = 0; i < playerList.Count; i++)
			{
				var player = playerList[i];
				// Encodes a JSON array of quoted IDs: for ids p1 and p2 the keys parameter becomes
				// %5B%22p1%22%2C%22p2%22%5D, which is ["p1","p2"]. An empty playerList gives [].
				if (index != 0) { sb.Append("%2C");}
				sb.Append("%22");
				sb.Append(player.id);
				sb.Append("%22");
				index++;
			}
		}
		sb.Append("%5D");
		var queryString = sb.ToString();
		
		webInterface.Get(queryString, WebInterface.Authentication.PlayerStats,
			delegate(WebInterface avatarInfoWI)
			{
                try
                {
                    print(webInterface.Text);
                    var fullObjData = fsJsonParser.Parse(webInterface.Text);
					var objDataArray = fullObjData.AsDictionary["rows"];
					
					for (int i = 0; i < objDataArray.AsList.Count; i++)
					{
						var jsonObjData = objDataArray.AsList[i];
						
						var id = jsonObjData.GetDictionaryString("id");
						var onlinePlayer = playerList.Find(searchPlayer => searchPlayer.id.StringCompare(id));
						if (onlinePlayer != null)
						{
							var valueData = jsonObjData.AsDictionary["value"];
							
							if (valueData.AsDictionary.ContainsKey("stats"))
							{
								// The old stats are cleared only when the row has a stats object.
								// A row without one keeps the previous values.
								onlinePlayer.statsDict.Clear();
								var statsData = valueData.AsDictionary["stats"];
								foreach (var kvp in statsData.AsDictionary)
								{
									var statValue = 0;
									// Only whole-number values are read. Any other JSON value is
									// stored as 0.
									if (kvp.Value.IsInt64) { statValue = (int)kvp.Value.AsInt64; }
									onlinePlayer.statsDict.Add(kvp.Key, statValue);
								}
							}
							
							if (valueData.AsDictionary.ContainsKey("xp"))
							{
								onlinePlayer.xpTotal = (int)valueData.AsDictionary["xp"].AsInt64;
							}
							if (valueData.AsDictionary.ContainsKey("rep"))
							{
								onlinePlayer.repTotal = (int)valueData.AsDictionary["rep"].AsInt64;
							}
							if (valueData.AsDictionary.ContainsKey("prestige"))
							{
								onlinePlayer.gameCompletedCount = (int)valueData.AsDictionary["prestige"].AsInt64;
							}
						}
						else
						{
							Debug.Log("Could not update leaderboard info for id "+id);
						}
					}
                }
                catch
                {
                    Debug.Log("Failed to update leaderboard info for online players");
                }
				
				if (callback != null) { callback(playerList); }
			});
	}
	
	/// <summary>
	/// Creates or updates the player's avatar record on the server. Any running request chain is
	/// stopped first.
	/// </summary>
	public void UploadPlayerAvatar(Player player, Action<bool> callback = null)
	{
		StopCurrentCoroutine();
        webInterface.Cancel();

        currentCoroutine = StartCoroutine(
		    UploadPlayerAvatarCoroutine(player, callback));
	}
	
	/// <summary>
	/// If the player already has an online ID, the current revision is read first so the POST
	/// updates the existing record. Without an ID, a new record is posted and the server's reply
	/// supplies the ID.
	/// </summary>
	private IEnumerator UploadPlayerAvatarCoroutine(Player player, Action<bool> callback)
	{
		var onlineID = player.onlineID;
		var rev = string.Empty;
		
		// Make sure that we update the existing data on the server
		if (!string.IsNullOrEmpty(onlineID))
		{
			// First off we need to get the rev number for the current entry in the durable db
			var url = URL.avatarDB+player.onlineID;
			
			// If this GET fails, rev stays empty and the record is posted without _rev.
			yield return webInterface.Get(url, WebInterface.Authentication.Avatar,
				delegate(WebInterface wi)
				{
					if (!webInterface.IsError)
					{
                        try
                        {
					        var getData = fsJsonParser.Parse(webInterface.Text);
							
					        rev = getData.AsDictionary["_rev"].AsString;
                        }
                        catch
                        {
                            Debug.Log("Error with server data " + webInterface.Text);
                        }
					}
					else
					{
						Debug.Log(webInterface.Error);
					}
				});
		}
		
		var serializer = new fsSerializer();

		// Strips device-only fields before upload. See GetCharacterData.
		var characterData = GetCharacterData(serializer, player.avatar);
		
		var objData = fsData.CreateDictionary();
		if (!string.IsNullOrEmpty(onlineID))
		{
			objData.AsDictionary.Add("_id", new fsData(onlineID));
		}
		if (!string.IsNullOrEmpty(rev))
		{
			objData.AsDictionary.Add("_rev", new fsData(rev));
		}
		objData.AsDictionary.Add("character_data", characterData);
		objData.AsDictionary.Add("bundle", new fsData(CurrentBundleVersion.version));
		
		var postJson = fsJsonPrinter.CompressedJson(objData);
		
		// The bundle version is stored beside the character data.
		yield return webInterface.Post(URL.avatarDB, postJson, WebInterface.DataType.Json, WebInterface.Authentication.Avatar,
			delegate(WebInterface postWI)
			{
				// Must run first so that a newly assigned online ID is in place before player
				// stats, which need it, are uploaded.
				OnPlayerAvatarUploaded(postWI);

				// Only upload playerstats if the platform matches
				var loginType = SocialManager.FriendLoginType;
				// Player stats follow automatically only for platform logins on a linked account.
				// The stats step is handed the avatar upload's success flag.
				if (loginType == SocialManager.FriendFeaturesCondition.UsePlatform)
				{
					// only upload the player stats if the player has linked their account
					// with a social platform id
					if (GameWorld.GameState.player.onlineLinkAccount == true)
					{
						UploadPlayerStatsAfterAvatar(!webInterface.IsError);
					}
				}
				
				if (callback != null) { callback(!webInterface.IsError); }
			});
	}
	
	/// <summary>
	/// Logs the outcome and, only when the player has no online ID yet, stores the "id" returned by
	/// the server. An existing ID is never overwritten.
	/// </summary>
	private void OnPlayerAvatarUploaded(WebInterface webInterface)
	{
		if (webInterface.IsError)
		{
			Debug.Log("Failed to upload player avatar");
		}
		else
		{
			Debug.Log("Player avatar uploaded");
		
			// We only need to set the online ID the first time in case
			// the platform login goes down and suddenly the player's
			// social ID changes
			if (string.IsNullOrEmpty(GameWorld.GameState.player.onlineID))
			{
				try
				{
					var uploadData = fsJsonParser.Parse(webInterface.Text);
					GameWorld.GameState.player.onlineID = uploadData.GetDictionaryString("id");
				}
				catch
				{
					Debug.Log("Failed to retrieve online ID for uploaded avatar");
				}
			}
		}
	}
	
	/// <summary>
	/// Reports true when a GET for the ID succeeds. Any error, including a network failure, is
	/// reported as false.
	/// </summary>
	public void DoesAvatarDataExistForID(string id, Action<bool> callback)
	{
		var url = URL.avatarDB+id;
		
		webInterface.Get(url, WebInterface.Authentication.Avatar,
			delegate(WebInterface getAvatarWI)
			{
				if (!getAvatarWI.IsError)
				{
					if (callback != null) { callback(true); }
				}
				else
				{
					if (callback != null) { callback(false); }
				}
			});
	}
	
	/// <summary>
	/// Checks the conditions for a stats upload in order: avatar uploaded, feature supported,
	/// logged in, platform ID present. The first failing check is logged and the callback gets
	/// false exactly once. Only when all pass does the coroutine start, and it answers the callback
	/// itself.
	/// </summary>
	public void UploadPlayerStats(GameState gameState, Action<bool> callback)
	{
		StopCurrentCoroutine();
		webInterface.Cancel();

        var loginType = SocialManager.FriendLoginType;
        var uploadData = false;
        var friendPlatformID = SocialManager.GetFriendFeaturesID();

        // Can't upload player stats if the player hasn't linked their avatar with a social account yet
        if (string.IsNullOrEmpty(gameState.player.onlineID))
        { Debug.LogWarning("Could not upload player stats because the player's avatar has not been uploaded yet."); }
        // Can't upload player stats using this platform
        else if (loginType == SocialManager.FriendFeaturesCondition.NotSupported)
        { Debug.LogWarning("Could not upload player stats because this platform doesn't support it."); }
        // Can't upload player stats as the player isn't logged in
        else if (!SocialManager.IsLoggedInForFriendFeatures())
        { Debug.LogWarning("Could not upload player stats as the user is not logged in for this feature."); }

        // We need a friend platform ID afterwards
        else if (string.IsNullOrEmpty(friendPlatformID))
        { Debug.LogWarning("Could not upload player stats because the player's platform ID is not valid."); }
        else
        {
            uploadData = true;
            currentCoroutine = StartCoroutine(UploadPlayerStatsCoroutine(gameState, callback));
        }

        if (!uploadData && callback != null)
        { callback(false); }
	}
	
	/// <summary>
	/// Reads the existing stats record for its revision, builds the new record and posts it, unless
	/// the server copy already matches exactly.
	/// </summary>
	private IEnumerator UploadPlayerStatsCoroutine(GameState gameState, Action<bool> callback)
	{
		var player = gameState.player;
		
		var onlineID = player.onlineID;
		var rev = string.Empty;

        // First off we need to get the rev number for the current entry in the durable db
		var url = URL.playerStatsDB+player.onlineID;
			
		yield return webInterface.Get(url, WebInterface.Authentication.PlayerStats,
			delegate(WebInterface wi)
			{
				if (!webInterface.IsError)
				{
                    try
                    {
					    var getData = fsJsonParser.Parse(webInterface.Text);
						
					    // A failed GET or a body without _rev leaves rev empty, so the record is
					    // posted as new.
					    rev = getData.AsDictionary["_rev"].AsString;
                    }
                    catch
                    {
                        Debug.Log("Error with server data " + webInterface.Text);
                    }
				}
				else
				{
					Debug.Log(webInterface.Error);
				}
			});
		
		
		
		var serializer = new fsSerializer();
		
		var objData = fsData.CreateDictionary();
		if (!string.IsNullOrEmpty(onlineID))
		{
			objData.AsDictionary.Add("_id", new fsData(onlineID));
		}
		if (!string.IsNullOrEmpty(rev))
		{
			objData.AsDictionary.Add("_rev", new fsData(rev));
		}
		
		UpdatePlayerStatsDict(gameState, objData);

		objData.AsDictionary.Add("bundle", new fsData(CurrentBundleVersion.version));
		
		var postJson = fsJsonPrinter.CompressedJson(objData);
		
        // Compares the freshly printed JSON with the raw GET body. Only a byte-identical text,
        // with the same _id, _rev, field order and values, counts as unchanged and skips the POST.
        // An error body or a difference in whitespace or order leads to a post.
        if (!string.IsNullOrEmpty(webInterface.Text) && postJson.StringCompare(webInterface.Text))
        {
            playerHasPlayerStats = true;

            if (callback != null) { callback(true); }
        }
        else
        {
            webInterface.Post(URL.playerStatsDB, postJson, WebInterface.DataType.Json, WebInterface.Authentication.PlayerStats,
                delegate(WebInterface wi)
                {
                    var notSuccessful = wi.IsError;
				
				    if (notSuccessful)
				    {
					    Debug.Log("Failed to upload player stats");
				    }
				    else
				    {
                        playerHasPlayerStats = true;

					    Debug.Log("Player stats uploaded");
				    }
					
				    if (callback != null) { callback(!notSuccessful); }
                });
        }
	}
	
	/// <summary>
	/// Runs after an avatar upload. Stats are uploaded only when the avatar succeeded, the player
	/// is logged in with a platform ID, and no other record already uses that platform ID.
	/// </summary>
	private void UploadPlayerStatsAfterAvatar(bool avatarSuccess)
	{
		var friendPlatformID = string.Empty;
		if (SocialManager.IsLoggedInForFriendFeatures()) { friendPlatformID = SocialManager.GetFriendFeaturesID(); }
		
		if (avatarSuccess && !string.IsNullOrEmpty(friendPlatformID))
		{
			// A record carrying the player's own online ID does not count as existing; only other
			// IDs do.
			DoPlayerStatsExistForOnlineId(GameWorld.GameState.player,
				friendPlatformID, null,
				delegate(bool alreadyExists)
				{
					if (!alreadyExists)
					{
						// Good to go! Upload the player stats
						UploadPlayerStats(GameWorld.GameState, null);
					}
					else
					{
						Debug.Log("Could not upload Player Stats after the avatar upload as there are already player stats for this online id.");
					}
				});
		}
		else
		{
			Debug.Log("Could not upload Player Stats after the avatar upload as the avatar upload failed or player stats are not supported.");
		}
	}
	
	/// <summary>
	/// Same check as DoesAvatarDataExistForID, made against the stats database.
	/// </summary>
	public void DoesPlayerStatsDataExistForID(string id, Action<bool> callback)
	{
		var url = URL.playerStatsDB+id;
		
		webInterface.Get(url, WebInterface.Authentication.PlayerStats,
			delegate(WebInterface getAvatarWI)
			{
				if (!getAvatarWI.IsError)
				{
					if (callback != null) { callback(true); }
				}
				else
				{
					if (callback != null) { callback(false); }
				}
			});
	}
	
	/// <summary>
	/// Downloads the avatar record for an online player and stores the deserialized Character on
	/// it. Any running chain is stopped first.
	/// </summary>
	public void GetAvatarCharacterForOnlinePlayer(OnlinePlayer onlinePlayer, Action<OnlinePlayer> callback)
	{
		StopCurrentCoroutine();
        webInterface.Cancel();

        currentCoroutine = StartCoroutine(
		    GetAvatarCharacterForOnlinePlayerCoroutine(onlinePlayer, callback));
	}
	
	private IEnumerator GetAvatarCharacterForOnlinePlayerCoroutine(OnlinePlayer onlinePlayer, Action<OnlinePlayer> callback)
	{
		var url = URL.avatarDB + onlinePlayer.id;
		
		Character character = null;

		// Any request error, parse error or failed deserialization leaves character null. The
		// player's avatarCharacter is then cleared and the callback still runs.
		yield return webInterface.Get(url, WebInterface.Authentication.Avatar, 
			delegate(WebInterface wi) 
			{
				try
				{
					if (!wi.IsError)
					{
						var onlineCharacterDataJson = fsJsonParser.Parse(wi.Text);
						var characterData = onlineCharacterDataJson.AsDictionary["character_data"];
					
						var serializer = new fsSerializer();
						character = new Character();
						var result = serializer.TryDeserialize(characterData, ref character);

						if (result.Failed) { character = null;}
					}
				}
				catch
				{
					character = null;
				}
			});

		onlinePlayer.avatarCharacter = character;

		if (callback != null) { callback(onlinePlayer); }
	}
	
	/// <summary>
	/// Deletes the avatar record and then the stats record for the ID. Each is done by reading its
	/// current revision and posting a stub with _deleted set to true. The steps are nested, so the
	/// stats deletion starts only after the avatar deletion succeeds.
	/// </summary>
	public void DeleteOnlineDataForId(string id, Action<bool> callback)
	{
		StopCurrentCoroutine();
        webInterface.Cancel();

        // delete the avatar character data
        var url = URL.avatarDB + id;
		
		webInterface.Get(url, WebInterface.Authentication.Avatar,
			delegate(WebInterface getAvatarWI)
			{
				if (!getAvatarWI.IsError)
				{
					// This parse is outside any try, so a malformed avatar body throws here before
					// either the callback or the delete runs.
					var getData = fsJsonParser.Parse(getAvatarWI.Text);
					var rev = getData.GetDictionaryString("_rev");
					
					var postData = fsData.CreateDictionary();
					postData.AsDictionary.Add("_id", new fsData(id));
					postData.AsDictionary.Add("_rev", new fsData(rev));
					postData.AsDictionary.Add("_deleted", new fsData(true));
					
					webInterface.Post(URL.avatarDB, fsJsonPrinter.CompressedJson(postData), WebInterface.DataType.Json, 
						WebInterface.Authentication.Avatar, 
						delegate(WebInterface postAvatarWI)
						{
							if (!postAvatarWI.IsError)
							{
								// Ok now remove the player stats for this online player!
								var playerStatsURL = URL.playerStatsDB + id;
                                webInterface.Get(playerStatsURL, WebInterface.Authentication.PlayerStats,
									delegate (WebInterface getStatsWI) 
									{
										if (!getStatsWI.IsError) 
										{
											getData = fsJsonParser.Parse(getStatsWI.Text);
			    							rev = getData.GetDictionaryString("_rev");
			
			    							postData = fsData.CreateDictionary();
			    							postData.AsDictionary.Add("_id", new fsData(id));
			    							postData.AsDictionary.Add("_rev", new fsData(rev));
			    							postData.AsDictionary.Add("_deleted", new fsData(true));
							
			    							webInterface.Post(URL.playerStatsDB, fsJsonPrinter.CompressedJson(postData), WebInterface.DataType.Json, 
				    									WebInterface.Authentication.PlayerStats, 
					    								delegate (WebInterface postStatsWI) 
						    							{
							    							if (!postStatsWI.IsError) 
							    							{
								    							Debug.Log("All online data deleted for id "+id);
										
								    							if (callback != null) { callback(true); }
							    							}
							    							else 
							    							{
								    							Debug.Log("Delete Online Data: Couldn't delete player stats data from the server");
								    							if (callback != null) { callback(false); }
							    							}
						    							});
										}
										else 
										{
											// A failed stats lookup still reports success, since
											// the avatar is already gone at this point.
											Debug.Log("Delete Online Data: Couldn't get player stats data from the server");
											// The player stats might already have been deleted
                                            if (callback != null) { callback(true); }
										}
									});
							}
							else
							{
								Debug.Log("Delete Online Data: Couldn't delete avatar data from the server");
								if (callback != null) { callback(false); }
							}
						});
				}
				else
				{
					Debug.Log("Delete Online Data: Couldn't get avatar data from the server");
					if (callback != null) { callback(false); }
				}
			});
	}
	
	/// <summary>
	/// Searches the stats database for records with the given platform ID. Reports true if any
	/// record belongs to an ID other than the player's own. Those IDs are added to listOfIds when
	/// one is passed, so they can go to DeletePlayerStatsWithIds.
	/// </summary>
	public void DoPlayerStatsExistForOnlineId(Player player, string onlineId, BetterList<string> listOfIds, Action<bool> callback)
	{
		StopCurrentCoroutine();
		webInterface.Cancel();

        // The platform ID goes into the query as it is, between encoded quotes.
        var url = URL.playerStatsDB + "_design/player_stats_search/_search/platform_id_search?q=platform_id%3A%22" + onlineId + "%22";
		webInterface.Get(url, WebInterface.Authentication.PlayerStats, 
			delegate (WebInterface wi) {
                try
                {
				    var fullObjData = fsJsonParser.Parse(wi.Text);					
					var objDataArray = fullObjData.AsDictionary["rows"];
					
					var numPlayersWithThisStats = 0;
					
					for (int i = 0; i < objDataArray.AsList.Count; i++)
					{
						var jsonObjData = objDataArray.AsList[i];
						var id = jsonObjData.GetDictionaryString("id");
						if (!id.StringCompare(player.onlineID))
						{
							numPlayersWithThisStats++;
							
							if (listOfIds != null)
							{
								listOfIds.Add(id);
							}
						}
                        else
                        {
                            // A row with the player's own ID only marks that the player has stats
                            // and is not counted.
                            playerHasPlayerStats = true;
                        }
					}
					
					if (callback != null) { callback((numPlayersWithThisStats > 0)); }

                }
                catch
                {
                    // A parse failure is reported as true, which stops
                    // UploadPlayerStatsAfterAvatar from uploading.
                    if (callback != null) { callback(true); }
                }
			});
	}
	
	/// <summary>
	/// An empty list succeeds at once without a request. Otherwise any running chain is stopped and
	/// the IDs are deleted one after another.
	/// </summary>
	public void DeletePlayerStatsWithIds(BetterList<string> idList, Action<bool> callback)
	{
		if (idList.Count > 0) 
		{
			StopCurrentCoroutine();
			webInterface.Cancel();

			currentCoroutine = StartCoroutine(
			    DeletePlayerStatsWithIdsCoroutine(idList, callback));
		}
		else 
		{
			if (callback != null) { callback(true); }
		}
	}
	
	/// <summary>
	/// For each ID, reads the revision and then posts a delete stub, waiting on each request before
	/// the next. Reports true only if every ID was deleted. With three IDs where one GET fails,
	/// numDeleted ends at 2 and the callback gets false.
	/// </summary>
	private IEnumerator DeletePlayerStatsWithIdsCoroutine(BetterList<string> idList, Action<bool> callback)
	{
		var numDeleted = 0;
		
		for (int i = 0; i < idList.Count; i++)
		{
			var id = idList[i];
			
			// get the statsRev data
			var statsURL = URL.playerStatsDB + id;
			
			var postDataStr = string.Empty;
			yield return webInterface.Get(statsURL, WebInterface.Authentication.PlayerStats,
				delegate(WebInterface getStatsWI)
				{
                    try
                    {
					    if (!getStatsWI.IsError)
					    {
						    var getData = fsJsonParser.Parse(getStatsWI.Text);
						    var rev = getData.GetDictionaryString("_rev");
						
						    var postData = fsData.CreateDictionary();
						    postData.AsDictionary.Add("_id", new fsData(id));
						    postData.AsDictionary.Add("_rev", new fsData(rev));
						    postData.AsDictionary.Add("_deleted", new fsData(true));

						    postDataStr = fsJsonPrinter.CompressedJson(postData);
					    }
					    else 
					    {
							Debug.Log("DeletePlayerStatsWithIdsCoroutine: Couldn't get player stats data from the server");
						}
                    }
                    catch
                    {
                        postDataStr = string.Empty;
                    }
				});
			
			// An empty string marks a failed lookup or parse. That ID is skipped and left
			// uncounted.
			if (!string.IsNullOrEmpty(postDataStr)) 
			{
				yield return webInterface.Post(URL.playerStatsDB, postDataStr, WebInterface.DataType.Json, 
					WebInterface.Authentication.PlayerStats, 
					delegate (WebInterface postStatsWI) 
					{
						if (!postStatsWI.IsError) 
						{
							Debug.Log("Player stats deleted for id "+id);
							numDeleted++;
						}
						else 
						{
							Debug.Log("DeletePlayerStatsWithIdsCoroutine: Couldn't delete player stats data from the server");
						}
					});
			}
		}
		
		if (callback != null) { callback(numDeleted == idList.Count); }
	}
	
	/// <summary>
	/// Stops only the coroutine stored in currentCoroutine. Clearing the field keeps a later call
	/// from stopping it again.
	/// </summary>
	private void StopCurrentCoroutine()
	{
		if (currentCoroutine != null)
		{
			StopCoroutine(currentCoroutine);
			currentCoroutine = null;
		}
	}
	
	private string GetPictureFolderPath()
	{
		return Application.persistentDataPath+"/friendpics/";
	}
	
	private string GetPicturePathForPlatformID(string platformID)
	{
		return GetPictureFolderPath()+platformID+".png";
	}
	
	private bool DoesPictureExistForPlatformID(string platformID)
	{
		var fileName = GetPicturePathForPlatformID(platformID);
		return File.Exists(fileName);
	}
	
	/// <summary>
	/// Downloads a picture with WWW, caches the texture under the platform ID and writes it as
	/// &lt;platformID&gt;.png in the friendpics folder. On a download error nothing is cached or
	/// written.
	/// </summary>
	private IEnumerator SavePictureForPlatformIDFromURLCoroutine(string platformID, string url)
	{
		WWW www = new WWW(url);
        yield return www;
        
		if (www.error != null)
        {
            Debug.LogError(www.error); 
			yield break;
        }		
		{
			var tex = www.texture;

            // A texture already cached for this ID is kept. The new one is still written to disk.
            if (!loadedPictureDict.ContainsKey(platformID))
            {
                loadedPictureDict.Add(platformID, tex);
            }
			
			var path = GetPictureFolderPath();
			// create the directory if it doesn't already exist
			if (!Directory.Exists(path))
			{
				// A failure to create the folder is ignored. The check below then skips writing,
				// and the texture stays only in memory.
				try
				{
					Directory.CreateDirectory(path);
				}
				catch
				{}
			}
			// Double check that the directory could be created
			if (Directory.Exists(path))
			{
				var bytes = tex.EncodeToPNG();
				File.WriteAllBytes(GetPicturePathForPlatformID(platformID), bytes);
				Debug.Log("Saved picture for "+platformID);
			}
		}
	}
	
	/// <summary>
	/// Finds a picture for a platform ID. For platform logins it uses the image of the matching
	/// local friend. Otherwise it tries the in-memory cache and then the saved PNG file. If none is
	/// found, it returns the placeholder.
	/// </summary>
	public Texture2D LoadPictureForPlatformID(string platformID)
	{
		var loginType = SocialManager.FriendLoginType;
		var userObjArray = Social.localUser.friends;
		// In the platform branch the cache and saved files are never consulted, so a friend
		// missing from Social.localUser.friends always gets the placeholder.
		if (loginType == SocialManager.FriendFeaturesCondition.UsePlatform)
		{
			for (int j = 0; j < userObjArray.Length; j++)
            {
                if (userObjArray[j].id.StringCompare(platformID))
                {
                    // At this point the texture is immutable, so we need to copy it if we want to change it
                    return userObjArray[j].image;
                }
			}
		}
		else 
		{
            if (loadedPictureDict.ContainsKey(platformID))
            {
                return loadedPictureDict[platformID];
            }

			// does the picture exist?
			if (DoesPictureExistForPlatformID(platformID))
			{
				var path = GetPicturePathForPlatformID(platformID);
				var picData = File.ReadAllBytes(path);
				// The 64x64 size is only a starting point: LoadImage replaces the size and pixels
				// with those of the PNG.
				var tex = new Texture2D(64, 64, TextureFormat.ARGB32, false);
				tex.LoadImage(picData);

                if (!loadedPictureDict.ContainsKey(platformID))
                {
                    loadedPictureDict.Add(platformID, tex);
                }

				return tex;
			}
		}
		
		return noOnlinePictureTexture;
	}
	
	/// <summary>
	/// Adds the stats fields to the record: display name, platform ID, xp, rep and prestige totals,
	/// and a stats object with the best-week promotion points and coins earned. These names match
	/// the fields read back in UpdateOnlinePlayersLeaderboardInfo and in the platform search.
	/// </summary>
	private void UpdatePlayerStatsDict(GameState gameState, fsData objData)
    {
        var player = gameState.player;
        objData.AsDictionary.Add("player_name", new fsData(player.GetDisplayName()));        
    
        var friendPlatformID = SocialManager.GetFriendFeaturesID();

        objData.AsDictionary.Add("platform_id", new fsData(friendPlatformID));

        objData.AsDictionary.Add("xp", new fsData(player.xpTotal));
        objData.AsDictionary.Add("rep", new fsData(player.reputationTotal));
        objData.AsDictionary.Add("prestige", new fsData(player.gameCompletedCount));

        var statsData = fsData.CreateDictionary();

        var bestPromotionPoints = gameState.stats.GetIntStatValue(StatStrings.promotionPoints, StatStrings.bestWeekGroupName);
        var bestCoinsEarned = gameState.stats.GetIntStatValue(StatStrings.coinsEarned, StatStrings.bestWeekGroupName);

        statsData.AsDictionary.Add("promotion_points", new fsData(bestPromotionPoints));
        statsData.AsDictionary.Add("coins_earned", new fsData(bestCoinsEarned));

        objData.AsDictionary.Add("stats", statsData);
	}
	
	/// <summary>
	/// Serializes the character and removes fields that stay on the device. The remaining
	/// dictionary is stored as character_data and later deserialized back into a Character by
	/// GetAvatarCharacterForOnlinePlayerCoroutine.
	/// </summary>
	private FullSerializer.fsData GetCharacterData(FullSerializer.fsSerializer serializer, Character character)
	{
		serializer.TrySerialize(character, out fsData characterData);

        // Remove unwanted info from super char serialization
        characterData.AsDictionary.Remove("id");
        characterData.AsDictionary.Remove("databaseId");
        characterData.AsDictionary.Remove("horoscopeNumber");
        characterData.AsDictionary.Remove("characterType");
        characterData.AsDictionary.Remove("occupation");
        characterData.AsDictionary.Remove("relationships");
        characterData.AsDictionary.Remove("state");
        characterData.AsDictionary.Remove("history");
        characterData.AsDictionary.Remove("schedule");

        // Indexing assumes the serialized character has appearances and personality objects. If
        // either is missing, the lookup throws.
        FullSerializer.fsData appearancesData = characterData.AsDictionary["appearances"];

        // These values aren't used by the server, only on the device itself
        appearancesData.AsDictionary.Remove("currentAppearanceName");
        appearancesData.AsDictionary.Remove("storedAppearanceName");

        FullSerializer.fsData personalityData = characterData.AsDictionary["personality"];

        personalityData.AsDictionary.Remove("habitControl");
        personalityData.AsDictionary.Remove("favouriteColorIndex");
        personalityData.AsDictionary.Remove("personalityRevealed");
        personalityData.AsDictionary.Remove("guiltyPleasureRevealed");
        personalityData.AsDictionary.Remove("goodHabitRevealed");
        personalityData.AsDictionary.Remove("badHabitRevealed");
        personalityData.AsDictionary.Remove("horoscopeBeliefRevealed");
        personalityData.AsDictionary.Remove("outerTypeRevealed");
        personalityData.AsDictionary.Remove("hasRevealedInnerTypeToPlayer");

        return characterData;
	}
}
