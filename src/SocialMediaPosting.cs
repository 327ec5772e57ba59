/*
 * Builds social-timeline posts, comments, job adverts, event nodes and tags for characters, and
 * stores them in the game's graph database. Post text comes from a named spreadsheet table. A row
 * is picked at random among rows whose Score equals the requested score and whose Criteria cell
 * matches the criteria set. Its key is resolved to voiced or plain game text, then an optional
 * handler fills placeholders and an emoticon may be appended. Each stored item becomes a node with
 * a JSON payload, linked by Authored, Comment or Tagged edges. Init must run before any posting
 * call, because every database write goes through the accessor it creates.
 */
using System;
using UnityEngine;

public class SocialMediaPosting
{
  /// <summary>
  /// Raised by DoPost once for each emoticon found in a post's text, before the post is stored.
  /// </summary>
  public delegate void NewPostHandler(Character character, string emoticon);

  public NewPostHandler OnNewPostEvent;

  // Database stuff
  DBAccess dbAccess;

  // Simulation init
  public void Init()
  {
    // Calling Init again replaces the accessor, so later writes go to whatever database the game
    // state holds at that time.
    dbAccess = new DBAccess(GameWorld.GameState.database);
  }

  /// <summary>
  /// Used when callers pass null criteria. Nothing in this class adds tags to it, so it matches
  /// only rows whose Criteria cell is empty.
  /// </summary>
  private SocialMediaPostingCriteria emptyCriteria = new SocialMediaPostingCriteria();
  /// <summary>
  /// Shared by every key lookup to avoid allocating a list per call. It is cleared at the start of
  /// each lookup, so its contents are valid only until the next one.
  /// </summary>
  private BetterList<string> reusableStringList = new BetterList<string>();

  public delegate string StringTextHandler(string text);

  /// <summary>
  /// When no row matches, the handler still runs, on the fallback sentence built by
  /// GetStatusUpdateFromSpreadsheet.
  /// </summary>
  public string GetPostText(Character postingCharacter, string statusSpreadsheetName, SocialMediaPostingCriteria criteria, int score, StringTextHandler handler)
  {
    if (criteria == null)
    {
      criteria = emptyCriteria;
    }
    string statusUpdateText = GetStatusUpdateFromSpreadsheet(postingCharacter, statusSpreadsheetName, score, criteria);
    if (handler != null)
    {
      statusUpdateText = handler(statusUpdateText);
    }
    return statusUpdateText;
  }

  public int Post(Character postingCharacter, string statusSpreadsheetName, DateTime postDateTime, 
    SocialMediaPostingCriteria criteria, int score, StringTextHandler handler, int contentID = 0)
  {
    // The text is resolved before DoPost runs. DoPost can still reject the post for a character
    // who does not live in town, returning -1 with nothing stored.
    return DoPost(postingCharacter, postDateTime, GetPostText(postingCharacter, statusSpreadsheetName, criteria, score, handler), contentID, false);
  }

  /// <summary>
  /// Posts ready-made text with no spreadsheet lookup. isSharedActivity selects the
  /// SharedActivityPost node type instead of Post.
  /// </summary>
  public int Post(Character postingCharacter, DateTime postDateTime, string statusUpdateText, bool isSharedActivity, int contentID = 0)
  {
    return DoPost(postingCharacter, postDateTime, statusUpdateText, contentID, isSharedActivity);
  }

  public int PostWorkStatus(Character postingCharacter, DateTime postDateTime, SocialMediaPostingCriteria criteria, int score)
  {
    return Post(postingCharacter, "work_status", postDateTime, criteria, score, delegate (string text)
    {
      // @occupation is replaced before the emoticon is appended, so the emoticon ends up last in
      // the text.
      text = text.Replace("@occupation", InterestOccupationHelper.GetOccupationString(postingCharacter.Occupation.occupationKey, true));
      text = AppendEmoticon(score, text);
      return text;
    });
  }

  public int PostSleepStatus(Character postingCharacter, DateTime postDateTime, SocialMediaPostingCriteria criteria, int score)
  {
    return Post(postingCharacter, "sleep_status", postDateTime, criteria, score, null);
  }

  public int PostNonsenseStatus(Character postingCharacter, DateTime postDateTime, SocialMediaPostingCriteria criteria)
  {
    // Up to three draws are made to avoid a key the character posted recently. After the third
    // draw, the last key is used even if it repeats.
    int failCount = 0;
    SocialTimelineTracking tracking = postingCharacter.State.timelineTracking;

    string key = null;
    // Trace: key starts null, forcing a first draw. If the drawn key is in the recent list, the
    // loop draws again, until failCount reaches 3.
    while (failCount < 3 && (key == null || tracking.recentNonsensePostKeys.Contains(key)))
    {
      key = GetStatusUpdateKeyFromSpreadsheet(postingCharacter, "nonsense_status", 0, criteria);
      failCount++;
    }

    // No matching row yields an empty key, so nothing is posted and -1 is returned, the same value
    // DoPost uses for characters outside town.
    if (string.IsNullOrEmpty(key))
    {
      return -1;
    }

    // The key is recorded here whether or not DoPost later accepts the post.
    tracking.recentNonsensePostKeys.Add(key);
    // Tries the voice-specific string first, then plain game text. @townName is left for
    // NonsensePostReplaceText to fill.
    string postText = DialogueHelper.GetStringForVoiceType(key, postingCharacter.speechVoice);

    if (string.IsNullOrEmpty(postText))
    {
      postText = GameText.GetString(key);
    }
    postText = NonsensePostReplaceText(postText);

    // No score is involved, so no emoticon is appended, and the post is stored as a plain Post.
    return Post(postingCharacter, postDateTime, postText, false);
  }

  // func for job adverts
  public int PostJobAdvert(int posterID, Character character, Job job, DateTime postDateTime, int contentID = 0)
  {
    // Starts with exactly one tag. Because MatchesString also compares tag counts, only rows whose
    // Criteria cell is exactly inTown or outOfTown can match.
    SocialMediaPostingCriteria criteria = new SocialMediaPostingCriteria();

    if (job.isSpecificLocation)
    {
      criteria.Add("inTown");
    }
    else
    {
      criteria.Add("outOfTown");
    }

    // Score 0 selects the rows whose Score cell is 0. The character only steers which voice
    // variant of the text is used.
    string statusUpdateText = GetPostText(character, "job_ads", criteria, 0, null);

    // The occupation name is wrapped in bold rich-text tags.
    statusUpdateText = statusUpdateText.Replace("@occupation", "<b>" + InterestOccupationHelper.GetOccupationString(job.occupationKey, false) + "</b>");

    if (job.isSpecificLocation)
    {
      // @location is filled only for location-specific jobs; other adverts come from outOfTown
      // rows.
      statusUpdateText = statusUpdateText.Replace("@location", "<b>" + LocationHelper.GetLocationNameFromKey(job.locationTownKey) + "</b>");
    }

    // Only the first character changes, so "needed: cook" becomes "Needed: cook".
    if (char.IsLower(statusUpdateText[0]))
    {
      char[] chArray = statusUpdateText.ToCharArray();
      chArray[0] = char.ToUpper(chArray[0]);
      statusUpdateText = new string(chArray);
    }

    // Unlike DoPost, this stores a JobAdvert node carrying the job's fields. It makes no in-town
    // check and raises no emoticon event.
    DBJobAdvertData data = new DBJobAdvertData();
    data.text = statusUpdateText;
    data.contentID = contentID;
    data.posterID = posterID;
    data.occupationKey = job.occupationKey;
    data.jobId = job.id;
    data.locationTownKey = job.locationTownKey;
    data.shift = job.shift;

    DBObjectType objectType = DBObjectType.JobAdvert;
    DBNode node = new DBNode(objectType, JsonUtility.ToJson(data));

    // Add Post to Database
    dbAccess.InsertNode(node);
    // The Authored edge starts at posterID, not at the character passed in.
    DBEdge edge = new DBEdge(postDateTime, DBEdgeType.Authored, posterID, node.Id);

    dbAccess.InsertEdge(edge);
    // Tells the simulation the timeline changed. Comments, tags and event nodes created in this
    // class do not set this flag.
    GameWorld.GameState.gameSimulation.markSocialTimelineAsChanged = true;

    // The node id is returned so callers can attach comments or tags to the advert.
    return node.Id;
  }

  public int PostStartOfDayStatus(Character postingCharacter, DateTime postDateTime, SocialMediaPostingCriteria criteria)
  {
    // Score 0 with no handler, so no emoticon is appended.
    return Post(postingCharacter, "start_of_day_status", postDateTime, criteria, 0, null);
  }

  public int PostInterruptedSleepStatus(Character postingCharacter, DateTime postDateTime, SocialMediaPostingCriteria criteria, int score)
  {
    return Post(postingCharacter, "interrupted_sleep_status", postDateTime, criteria, score, delegate (string text)
    {
      text = AppendEmoticon(score, text);
      return text;
    });
  }

  public int PostSkippedMealStatus(Character postingCharacter, DateTime postDateTime, SocialMediaPostingCriteria criteria, int score)
  {
    return Post(postingCharacter, "skipped_meals_status", postDateTime, criteria, score, delegate (string text)
    {
      text = AppendEmoticon(score, text);
      return text;
    });
  }

  public int PostChoresStatus(Character postingCharacter, DateTime postDateTime, SocialMediaPostingCriteria criteria, int score, string choresKey)
  {
    return Post(postingCharacter, "chores_status", postDateTime, criteria, score, delegate (string text)
    {
      text = text.Replace("@activity", GameText.GetString(choresKey));
      text = AppendEmoticon(score, text);
      return text;
    });
  }

  public int PostCancelledChoresStatus(Character postingCharacter, DateTime postDateTime, SocialMediaPostingCriteria criteria, StringTextHandler textUpdate)
  {
    // Score 0 and no emoticon. textUpdate is invoked without a null check, so callers must supply
    // one.
    return Post(postingCharacter, "replanned_activity_prefix", postDateTime, criteria, 0, delegate (string text)
    {
      text = textUpdate(text);
      return text;
    });
  }

  public int PostIntimacyStatus(Character postingCharacter, DateTime postDateTime, SocialMediaPostingCriteria criteria, int score, StringTextHandler handler)
  {
    return Post(postingCharacter, "intimacy_status", postDateTime, criteria, score, delegate (string text)
    {
      // handler is also called unchecked here. The caller's replacements run before the emoticon
      // is appended.
      text = handler(text);
      text = AppendEmoticon(score, text);
      return text;
    });
  }

  public int PostChoresComment(Character postingCharacter, int postID, DateTime commentDateTime, SocialMediaPostingCriteria criteria, int score)
  {
    // Comments reuse the status tables but go through PostComment, which skips the in-town check,
    // the emoticon event and capitalisation.
    string statusUpdateText = GetPostText(postingCharacter, "chores_status", criteria, score, null);
    statusUpdateText = AppendEmoticon(score, statusUpdateText);
    return PostComment(postingCharacter, postID, commentDateTime, statusUpdateText);
  }

  public int PostNewNeighbourStatus(Character postingCharacter, Character newCharacter1, Character newCharacter2, DateTime postDateTime, SocialMediaPostingCriteria criteria, int score)
  {
    return Post(postingCharacter, "new_neighbours_status", postDateTime, criteria, score, delegate (string text)
    {
      // Both new characters are required, and every occurrence of each tag is replaced.
      text = text.Replace("@tag1", newCharacter1.GetDisplayName());
      text = text.Replace("@tag2", newCharacter2.GetDisplayName());
      return text;
    });
  }

  public int PostNewNeighbourComment(Character postingCharacter, int postID, DateTime commentDateTime, SocialMediaPostingCriteria criteria, int score)
  {
    // Unlike the birthday and chores comments, neighbour comments get no emoticon.
    string statusUpdateText = GetPostText(postingCharacter, "new_neighbours_status", criteria, score, null);
    return PostComment(postingCharacter, postID, commentDateTime, statusUpdateText);
  }

  public int PostBirthdayStatus(Character postingCharacter, DateTime postDateTime, SocialMediaPostingCriteria criteria, int score)
  {
    return Post(postingCharacter, "birthday_status", postDateTime, criteria, score, delegate (string text)
    {
      text = AppendEmoticon(score, text);
      return text;
    });
  }

  public int PostBirthdayComment(Character postingCharacter, int postID, DateTime commentDateTime, SocialMediaPostingCriteria criteria, int score)
  {
    string statusUpdateText = GetPostText(postingCharacter, "birthday_status", criteria, score, null);
    statusUpdateText = AppendEmoticon(score, statusUpdateText);
    return PostComment(postingCharacter, postID, commentDateTime, statusUpdateText);
  }

  public int PostWorryingStatus(Character postingCharacter, DateTime postDateTime, SocialMediaPostingCriteria criteria, int score,
    string replacedActivityKey, string replacedAssociatedKey)
  {
    return Post(postingCharacter, "worrying_status", postDateTime, criteria, score, delegate (string text)
    {
      // Activity placeholders are replaced before the emoticon is appended.
      text = ActivityHelper.ReplaceActivityStringsInText(text, replacedActivityKey, replacedAssociatedKey, true);
      text = AppendEmoticon(score, text);
      return text;
    });
  }

  public int TagCharacterInPost(Character characterToTag, DateTime tagDateTime, int postID)
  {
    // The edge runs from the post to the character, the reverse of an Authored edge. The edge id
    // is returned, not a node id.
    DBEdge tagEdge = new DBEdge(tagDateTime, DBEdgeType.Tagged, postID, characterToTag.GetDatabaseID());
    dbAccess.InsertEdge(tagEdge);
    return tagEdge.Id;
  }

  public int PostEventComment(Character postingCharacter, int postID, DateTime commentDateTime, SocialMediaPostingCriteria criteria, int score)
  {
    string statusUpdateText = GetPostText(postingCharacter, "friend_comments", criteria, score, null);
    statusUpdateText = AppendEmoticon(score, statusUpdateText);
    // Event comments carry a reward of 10 coins, which makes PostComment store a reward payload.
    return PostComment(postingCharacter, postID, commentDateTime, statusUpdateText, 10);
  }

  public int PostComment(Character commentingCharacter, int postID, DateTime commentDateTime, string commentText, int rewardCoins = 0)
  {
    return PostComment(commentingCharacter.GetDatabaseID(), postID, commentDateTime, commentText, rewardCoins);
  }

  public int PostComment(int commentingCharacterID, int postID, DateTime commentDateTime, string commentText, int rewardCoins = 0)
  {
    // Create Comment
    DBCommentData data = new DBCommentData();
    data.text = commentText;

    string jsonData = JsonUtility.ToJson(data);
    // A zero reward keeps the plain comment JSON. A nonzero reward replaces it with a reward
    // payload holding the same text.
    if (rewardCoins != 0)
    {
      DBRewardCommentData rewardData = new DBRewardCommentData();
      rewardData.text = commentText;
      rewardData.rewardCoins = rewardCoins;
      jsonData = JsonUtility.ToJson(rewardData);
    }

    DBNode node = new DBNode(DBObjectType.Comment, jsonData);

    // Add Comment to Database
    dbAccess.InsertNode(node);
    // Two edges share commentDateTime: an Authored edge from the commenter, and a Comment edge
    // from the post to the new comment node.
    DBEdge commentEdge = new DBEdge(commentDateTime, DBEdgeType.Authored, commentingCharacterID, node.Id);

    dbAccess.InsertEdge(commentEdge);

    // Link to Last Post
    DBEdge linkEdge = new DBEdge(commentDateTime, DBEdgeType.Comment, postID, node.Id);
    dbAccess.InsertEdge(linkEdge);

    return node.Id;
  }

  public int PostEvent(DBObjectType eventObjectType, Character character1, string nodeData, DateTime dateTime)
  {
    return PostEvent(eventObjectType, character1, null, nodeData, dateTime);
  }

  public int PostEvent(DBObjectType eventObjectType, Character character1, Character character2, string nodeData, DateTime dateTime)
  {
    // Stores the caller's payload unchanged. Instead of an Authored edge, each character gets a
    // Tagged edge from the event node.
    DBNode node = new DBNode(eventObjectType, nodeData);

    // Add Post to Database
    dbAccess.InsertNode(node);

    DBEdge tag1Edge = new DBEdge(dateTime, DBEdgeType.Tagged, node.Id, character1.GetDatabaseID());
    dbAccess.InsertEdge(tag1Edge);

    // The single-character overload passes null here, so only one tag is created.
    if (character2 != null)
    {
      DBEdge tag2Edge = new DBEdge(dateTime, DBEdgeType.Tagged, node.Id, character2.GetDatabaseID());
      dbAccess.InsertEdge(tag2Edge);
    }
    return node.Id;
  }

  public string GetStatusUpdateKeyFromSpreadsheet(Character character, string statusSpreadsheetName,
    int score, SocialMediaPostingCriteria criteria)
  {
    // The table needs Score and Criteria columns, with the row key in column 0 and a header in row
    // 0.
    SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable(statusSpreadsheetName);

    // Find rows with matching criteria
    BetterList<string> matchingTags = reusableStringList;
    matchingTags.Clear();

    // Find the column indices for score and criteria
    int scoreIndex = table.GetColumnIndexByName("Score");
    int criteriaIndex = table.GetColumnIndexByName("Criteria");

    // Starts at 1 to skip the header. Each Score cell goes through Int32.Parse, which throws
    // FormatException on non-numeric text.
    for (int i = 1; i < table.arrayData.Length; i++)
    {
      int matchedScore = Int32.Parse(table.arrayData[i][scoreIndex]);
      // Score must match exactly: rows scored 2 are never chosen for a request of 1.
      if (matchedScore == score && criteria.MatchesString(table.arrayData[i][criteriaIndex]))
      {
        // Get a list of Keys to pick from
        matchingTags.Add(table.arrayData[i][0]);
      }
    }

    if (matchingTags.size > 0)
    {
      // Unity's integer Range excludes its maximum, so with 3 matches the index is 0, 1 or 2, each
      // equally likely.
      int index = UnityEngine.Random.Range(0, matchingTags.size);
      return matchingTags[index];
    }

    // An empty string signals no match; callers test for it with IsNullOrEmpty.
    return string.Empty;
  }

  public string GetStatusUpdateFromSpreadsheet(Character character, string statusSpreadsheetName, int score, SocialMediaPostingCriteria criteria)
  {
    string statusUpdateKey = GetStatusUpdateKeyFromSpreadsheet(character, statusSpreadsheetName, score, criteria);
    if (!string.IsNullOrEmpty(statusUpdateKey))
    {
      // Tries the string for the character's speech voice first, then falls back to plain game
      // text.
      string statusUpdateText = DialogueHelper.GetStringForVoiceType(statusUpdateKey, character.speechVoice);
      if (string.IsNullOrEmpty(statusUpdateText))
      {
        statusUpdateText = GameText.GetString(statusUpdateKey);
      }
      statusUpdateText = statusUpdateText.Replace("@townName", GameWorld.GameState.townName);
      return statusUpdateText;
    }

    // The fallback is posted visibly, so a table with no matching row shows its own name in the
    // timeline.
    return statusSpreadsheetName + ". Is that gibberish to you?"; // base case, write about nonsense spreadsheet rows
  }

  public string AppendEmoticon(int score, string text)
  {
    if (score != 0)
    {
      // Halved as a float: a score of 3 gives 1.5 and -2 gives -1.0. A score of 0 gets no
      // emoticon.
      float weightedScore = (float)score / 2;
      string emoticon = EmoticonHelper.GetEmoticonForWeightedPostScore(weightedScore);
      text += emoticon;           
    }
    return text;
  }

  int DoPost(Character character, DateTime time, string descriptionText, int contentID, bool isSharedActivity)
  {
    // For characters outside town, nothing is stored and no event is raised.
    if (!GameWorld.GameState.DoesCharacterLiveInTown(character.GetCharacterID()))
    {
      return -1;
    }

    // The emoticon scan and events happen before capitalisation and storage.
    string[] emoticons = EmoticonHelper.GetEmoticonsFromString(descriptionText);
    if (emoticons != null && emoticons.Length > 0)
    {
      for (int iEmote = 0; iEmote < emoticons.Length; iEmote++)
      {
        if (OnNewPostEvent != null)
        {
          OnNewPostEvent(character, emoticons[iEmote]);
        }
      }
    }

    if (char.IsLower(descriptionText[0]))
    {
      char[] chArray = descriptionText.ToCharArray();
      chArray[0] = char.ToUpper(chArray[0]);
      descriptionText = new string(chArray);
    }

    DBPostData data = new DBPostData();
    data.text = descriptionText;
    data.contentID = contentID;

    // The only difference between the two node types is this flag; the payload and edge are the
    // same.
    DBObjectType objectType = isSharedActivity ? DBObjectType.SharedActivityPost : DBObjectType.Post;
    DBNode node = new DBNode(objectType, JsonUtility.ToJson(data));

    // Add Post to Database
    dbAccess.InsertNode(node);
    DBEdge edge = new DBEdge(time, DBEdgeType.Authored, character.GetDatabaseID(), node.Id);
    dbAccess.InsertEdge(edge);
    GameWorld.GameState.gameSimulation.markSocialTimelineAsChanged = true;
    return node.Id;
  }

  bool CheckCriteria(string[] targetArray, string[] otherArray)
  {
    // Counts the targets that have at least one equal entry in otherArray. The result is true when
    // every target is found, and extra entries in otherArray are ignored. For example, targets
    // {a,b} against {b,a,c} gives 2 == 2, so true.
    int matchCount = 0;
    for (int iTarget = 0; iTarget < targetArray.Length; iTarget++)
    {
      for (int iOther = 0; iOther < otherArray.Length; iOther++)
      {
        if (ToolBox.StringCompare(targetArray[iTarget], otherArray[iOther]))
        {
          matchCount++;
          break;
        }
      }
    }
    return matchCount == targetArray.Length;
  }


  string NonsensePostReplaceText(string text)
  {
    // get random stuff for nonsense
    SpreadsheetTable loader = SpreadsheetDatabase.Instance.GetTable("random_post_data");
    // Order matters: @randomAnimalArticle is handled before @randomAnimal, because the shorter tag
    // is a prefix of the longer one and would otherwise consume part of it.
    if (text.Contains("@randomVehicle"))
    {
      string randomValue = GetRandomPostData(loader, "Vehicle");
      text = text.Replace("@randomVehicle", GetIndefiniteArticleForText(randomValue) + " " + randomValue);
    }

    if (text.Contains("@randomAnimalArticle"))
    {
      string randomValue = GetRandomPostData(loader, "Animal");
      text = text.Replace("@randomAnimalArticle", GetIndefiniteArticleForText(randomValue) + " " + randomValue);
    }

    if (text.Contains("@randomAnimal"))
    {
      string randomValue = GetRandomPostData(loader, "Animal");
      text = text.Replace("@randomAnimal", randomValue);
    }

    // @randomColour1 is checked before @randomColour for the same prefix reason. The else branch
    // runs only when there is no numbered tag.
    if (text.Contains("@randomColour1"))
    {
      string randomValue = GetRandomPostData(loader, "Colour");
      text = text.Replace("@randomColour1", randomValue);

      if (text.Contains("@randomColour2"))
      {
        // get another random value
        string secondRandomValue = randomValue;
        // secondRandomValue starts equal to the first value, which forces at least one draw, and
        // redraws until the two colours differ.
        while (ToolBox.StringCompare(randomValue, secondRandomValue))
        {
          secondRandomValue = GetRandomPostData(loader, "Colour");
        }
        text = text.Replace("@randomColour2", secondRandomValue);
      }
    }
    else if (text.Contains("@randomColour"))
    {
      string randomValue = GetRandomPostData(loader, "Colour");
      text = text.Replace("@randomColour", randomValue);
    }

    if (text.Contains("@randomRandom"))
    {
      string randomValue = GetRandomPostData(loader, "Random");
      text = text.Replace("@randomRandom", GetIndefiniteArticleForText(randomValue) + " " + randomValue);
    }

    if (text.Contains("@randomDogName"))
    {
      string randomValue = GetRandomPostData(loader, "Dog Names");
      text = text.Replace("@randomDogName", randomValue);
    }

    if (text.Contains("@randomCatName"))
    {
      string randomValue = GetRandomPostData(loader, "Cat Names");
      text = text.Replace("@randomCatName", randomValue);
    }

    // The town name is filled last, after any random value is inserted.
    text = text.Replace("@townName", GameWorld.GameState.townName);
    return text;
  }

  string GetRandomPostData(SpreadsheetTable randomPostDataTable, string columName)
  {
    // A missing column makes the index negative, and an empty string is returned.
    int nameColumn = randomPostDataTable.GetColumnIndexByName(columName);

    if (nameColumn > -1)
    {
      int randomIndex = -1;
      while (randomIndex == -1)
      {
        // Draws a row from 1 to Length - 1, skipping the header. Rows too short to have this
        // column are redrawn.
        randomIndex = UnityEngine.Random.Range(1, randomPostDataTable.arrayData.Length);
        if (randomPostDataTable.arrayData[randomIndex].Length > nameColumn)
        {
          return randomPostDataTable.arrayData[randomIndex][nameColumn];
        }
        randomIndex = -1;
      }
    }

    return string.Empty;
  }

  string GetIndefiniteArticleForText(string text)
  {
    // Vowel-initial text takes #article02 and other text #article01, so "owl" gets #article02.
    return ToolBox.IsCharVowel(text[0]) ? GameText.GetString("#article02") : GameText.GetString("#article01");
  }

  /* Data */
  public void UpdateCommentRewardCoins(int commentNodeId, int rewardCoins)
  {
    // Loads the matching node into dbAccess.nodes, then rewrites each one. A payload without a
    // reward field reads as the default value and is written back with the new value.
    dbAccess.DoGetNodeById(commentNodeId);
    for (int i = 0; i < dbAccess.nodes.Count; i++)
    {
      DBNode node = dbAccess.nodes[i];
      DBRewardCommentData data = JsonUtility.FromJson<DBRewardCommentData>(node.Data);
      data.rewardCoins = rewardCoins;
      node.Data = JsonUtility.ToJson(data);
      dbAccess.UpdateNode(node);
    }
  }
}
