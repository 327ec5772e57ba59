using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Typed reads from a JSON object held as a dictionary (values as a JSON parser or the SaveJSON
/// methods leave them: numbers of any numeric type, strings, lists and nested dictionaries).
/// A missing key reads as 0, an empty string or an empty list.
/// </summary>
public static class JSONHelper
{
    public static int AsInt(Dictionary<string, object> json, string key)
    {
        object value;
        if (json == null || !json.TryGetValue(key, out value) || value == null)
        {
            return 0;
        }
        return Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture);
    }

    public static string AsString(Dictionary<string, object> json, string key)
    {
        object value;
        if (json == null || !json.TryGetValue(key, out value) || value == null)
        {
            return string.Empty;
        }
        return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
    }

    public static List<object> AsList(Dictionary<string, object> json, string key)
    {
        object value;
        if (json == null || !json.TryGetValue(key, out value) || value == null)
        {
            return new List<object>();
        }

        List<object> list = value as List<object>;
        if (list != null)
        {
            return list;
        }

        list = new List<object>();
        IEnumerable items = value as IEnumerable;
        if (items != null && !(value is string))
        {
            foreach (object item in items)
            {
                list.Add(item);
            }
        }
        return list;
    }
}
