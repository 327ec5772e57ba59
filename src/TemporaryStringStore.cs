using System;
using UnityEngine;

// Helper class when restoring an object using string store data
[Serializable]
public class TemporaryStringKeyValue
{
    public string key;
    public string value;
}


public class TemporaryStringStore :MonoBehaviour {


    public TemporaryStringKeyValue[] strings;

    /// <summary>
    /// Linear search: the first matching key wins, and null means no match.
    /// </summary>
    public string GetString(string key)
    {
        // Get the string from the array matching the key
        for (int i = 0; i < strings.Length; i++)
        {
            if (ToolBox.StringCompare(strings[i].key, key))
            {
                return strings[i].value;
            }
        }
        return null;
    }
}
