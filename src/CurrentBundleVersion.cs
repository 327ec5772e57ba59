/// <summary>
/// Exposes fixed version and build strings as read-only static fields.
/// </summary>
public static class CurrentBundleVersion
{
	public static readonly string version = "1.1.6";
    public static readonly string build = string.Empty;
}
