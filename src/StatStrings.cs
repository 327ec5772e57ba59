/*
 * Holds the string keys shared by stat producers and readers: stat IDs used inside a StatGroup,
 * and names of stat groups inside Stats. Stats persists its groups with these strings as
 * dictionary keys, so changing a value leaves counts saved under the old string unreachable.
 */
using UnityEngine;

public static class StatStrings 
{
	public static readonly string errorString = "ERROR";
	
	/// <summary>
	/// Stat IDs; each value is the key under which a count is stored in whichever group it is added
	/// to.
	/// </summary>
	public static readonly string totalCouplesMovedIn = "totalCouples";
	public static readonly string strokedTheCat = "strokeCat";
	public static readonly string pokedCharacters = "poked";
	public static readonly string aPlusLetters = "a+Letters";
	public static readonly string kittyFeedCoins = "feedCoins";
	public static readonly string jobsChanged = "jobsChanged";
	public static readonly string makeovers = "makeovers";
	public static readonly string successfulLies = "lies";
	public static readonly string partnerChatEvents = "partnerChats";
	public static readonly string partnerPanicEvents = "partnerPanics";
	public static readonly string totalEngagements = "totalEngagements";
	public static readonly string totalMarriages = "totalMarriages";
	public static readonly string totalHappyEverAfters = "totalHappyEverAfters";
	public static readonly string totalRelationshipsSaved = "totalRelationshipsSaved";
	public static readonly string totalGayWeddings = "totalGayWeddings";
	public static readonly string problemsSolved = "problemsSolved";
	public static readonly string totalFriends = "totalFriends";
	public static readonly string totalEnemies = "totalEnemies";
	public static readonly string totalFriendsReconciled = "friendsReconciled";
	public static readonly string successfulAffairResolutions = "affairsResolved";
	public static readonly string couplesImportedFromMM = "couplesMM";
	public static readonly string onlineFriendsAchieveTrueLove = "onlineFriendsTrueLove";
	
	public static readonly string promotionPoints = "xp";
	public static readonly string coinsEarned = "coinsEarned";
	
	/// <summary>
	/// Group names, passed as the groupName argument of Stats methods rather than as stat IDs.
	/// </summary>
	public static readonly string currentWeekGroupName = "current_week";
	public static readonly string lastWeekGroupName = "last_week";
	public static readonly string bestWeekGroupName = "best_week";
	
	/// <summary>
	/// A stat ID added to the weekly-missions group completes a mission only if
	/// ToolBox.StringCompare treats it as equal to that mission's "stat name" cell.
	/// </summary>
	public static readonly string newLocationsBuilt = "newLocations";
	public static readonly string successfulLevelUps = "levelUps";
	public static readonly string jobPromotions = "jobPromotions";
	public static readonly string fullMakeovers = "fullMakeovers";
	public static readonly string successfulPartnerPanics = "successfulPartnerPanics";
	public static readonly string enemyRelationshipsAvoided = "enemiesAvoided";
	
	/// <summary>
	/// StatHelper's weekly-mission methods write to and clear this group, and it is the only group
	/// WeeklyMissions watches.
	/// </summary>
	public static readonly string weeklyMissionsGroupName = "weekly_missions";
}
