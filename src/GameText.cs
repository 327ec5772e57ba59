/// <summary>
/// Looks up display text by key. GetStringOrNull returns null for a null or empty key; otherwise it
/// tries the spreadsheet database first and then, when one is set, tempStringStore. GetString turns
/// a miss into "ERROR: " followed by the key, and Hardcoded returns its argument unchanged.
/// </summary>
public static class GameText
{
    public static TemporaryStringStore tempStringStore = null;

    public static string GetString(string key)
    {
        string retString = GetStringOrNull(key);

        if (retString == null)
        {
            return "ERROR: " + key;
        }

        return retString;
    }

    public static string GetStringOrNull(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            return null;
        }

        string stringValue = SpreadsheetDatabase.Instance.GetGameText(key);

        if (tempStringStore != null && stringValue == null)
        {
            stringValue = tempStringStore.GetString(key);
        }

        return stringValue;
    }

    public static string Hardcoded(string text)
    {
        return text;
    }
}
