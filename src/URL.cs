/// <summary>
/// Holds five fixed web locations as read-only static strings, kept in one place so other code can
/// refer to them by field.
/// </summary>
public static class URL
{
	public static readonly string matchmakerImportDB = "https://docs.example/mm-2-ll/";
	public static readonly string avatarDB = "https://docs.example/lovelife/";
	public static readonly string playerStatsDB = "https://docs.example/ll-playerstats-mobile/";
	public static readonly string configFile = "https://docs.example/ll-config/google-play-config";
	public static readonly string privacyPolicy = "http://www.studio.example/privacy-policy";
}
