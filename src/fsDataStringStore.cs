using FullSerializer;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

// Additional class for converting fsData files users the string store parser,
// which trades human readability for space efficiency.
public static class fsDataStringStore {

    /// <summary>
    /// Converts fsData to use the string store parser
    /// </summary>
    /// <param name="data">The fsData instance to convert.</param>
    public static fsData ConvertToStringStore( fsData data )
    {
        // build a flat string store as a list of key/value pairs
        Dictionary<string, string> stringStore = new Dictionary<string, string>();
        // The input tree is rewritten in place: keys and string values become short codes, and
        // that same instance is returned under "object".
        BuildStringStore( data, stringStore );
        // now make it into data
        fsData stringStoreData = fsData.CreateDictionary();
        foreach ( KeyValuePair<string, string> entry in stringStore )
        {
            // The builder maps text to code, and the output flips this to code to text, e.g. "A"
            // -> "name".
            stringStoreData.AsDictionary.Add( entry.Value, new fsData(entry.Key) );
        }
        // wrap it in a dictionary containing string store data and object data
        fsData convertedData = fsData.CreateDictionary();
        convertedData.AsDictionary["strings"] = stringStoreData;
        convertedData.AsDictionary["object"] = data; // store the object graph as is
        return convertedData;
    }

    /// <summary>
    /// One table serves both object keys and string values, so a text used as both gets a single
    /// code. Codes come from the table size at the moment a new text is first seen.
    /// </summary>
    static void BuildStringStore( fsData data, Dictionary<string, string> stringStore )
    {
        string embeddedKey = string.Empty;
        fsDataType type = data.Type;
        switch (type)
        {
            case fsDataType.Double:
            case fsDataType.Int64:
            case fsDataType.Boolean:
            case fsDataType.Null:
                // no-op
                break;
            case fsDataType.String:
                // build the string store
                string val = data.AsString;
                // Check if we already have this val
                if (!stringStore.ContainsKey(val))
                {
                    embeddedKey = GetStringStoreKeyFromNumber(stringStore.Count);
                    // we don't have this value, add it
                    stringStore.Add(val, embeddedKey);
                }
                else
                {
                    // we found it, use it
                    embeddedKey = stringStore[val];
                }
                // replace the data with a reference to the string store
                data.Set(embeddedKey);
                break;
            case fsDataType.Object:
                // we need the keys first, so we can remove as we go
                BetterList<string> keys = new BetterList<string>();
                // Keys are copied out first because the dictionary cannot change while it is
                // enumerated. Coded keys are collected in the loop and added only after the
                // originals are removed.
                Dictionary<string, fsData> codedEntries = new Dictionary<string, fsData>();
                foreach ( KeyValuePair<string, fsData> entry in data.AsDictionary )
                {
                    keys.Add(entry.Key);
                }
                // go thru all keys
                for (int i = 0; i < keys.Count; i++)
                {
                    // check if key exists in string store
                    string key = keys[i];
                    if (!stringStore.ContainsKey(key))
                    {
                        embeddedKey = GetStringStoreKeyFromNumber(stringStore.Count);
                        stringStore.Add(key, embeddedKey);
                    }
                    else
                    {
                        embeddedKey = stringStore[key];
                    }
                    // remove the old value, reset the key to the embedded string store index
                    fsData objectData = data.AsDictionary[keys[i]];
                    codedEntries.Add(embeddedKey, objectData);
                    // Nested values are encoded after re-keying, so codes follow depth-first visit
                    // order.
                    BuildStringStore( objectData, stringStore );
                }
                // Clear rather than remove one by one, so the coded keys keep the original order.
                data.AsDictionary.Clear();
                foreach ( KeyValuePair<string, fsData> entry in codedEntries )
                {
                    data.AsDictionary.Add(entry.Key, entry.Value);
                }
                break;
            case fsDataType.Array:
                foreach( fsData dataEntry in data.AsList )
                {
                    BuildStringStore( dataEntry, stringStore );
                }
                break;
        }
    }

    /// <summary>
    /// Converts fsData from a string store based parser to the normal format
    /// </summary>
    /// <param name="data">fsData representing string store and object graph</param>
    public static fsData ConvertFromStringStore( fsData data )
    {
        // Both "strings" and "object" must be present. Otherwise fsData.Null is returned, not the
        // input.
        if ( !data.AsDictionary.ContainsKey( "strings" ) || !data.AsDictionary.ContainsKey( "object" ) )
        {
            Debug.Log("Trying to convert from string store data but no string store is found.");
            return fsData.Null;
        }
        fsData stringStoreData = data.AsDictionary["strings"];
        Dictionary<string, fsData> stringStoreDict = stringStoreData.AsDictionary;
        fsData objectData = data.AsDictionary["object"];
        // Decoding rewrites the "object" node in place and returns it.
        UpdateObjectFromStringStore(objectData, stringStoreDict);
        return objectData;
    }

    static void UpdateObjectFromStringStore( fsData data, Dictionary<string, fsData> stringStoreDict )
    {
        string key = string.Empty;
        fsDataType type = data.Type;
        switch (type)
        {
        case fsDataType.Double:
        case fsDataType.Int64:
        case fsDataType.Boolean:
        case fsDataType.Null:
            // no-op
            break;
        case fsDataType.String:
            // Check if exists in string tble
            string val = data.AsString;
            // String values without a table entry are left unchanged.
            if (stringStoreDict.ContainsKey(val))
            {
                key = stringStoreDict[val].AsString;
                // replace the data with a reference to the string store
                data.Set(key);
            }
            break;
        case fsDataType.Object:
            // Same pattern as the encoder: decoded keys are collected, then added once the coded
            // keys are cleared.
            BetterList<string> keys = new BetterList<string>();
            Dictionary<string, fsData> decodedEntries = new Dictionary<string, fsData>();
            foreach ( KeyValuePair<string, fsData> entry in data.AsDictionary )
            {
                keys.Add(entry.Key);
            }
            // go thru all keys
            for (int i = 0; i < keys.Count; i++)
            {
                string embeddedKey = keys[i];
                if (stringStoreDict.ContainsKey(embeddedKey))
                {
                    key = stringStoreDict[embeddedKey].AsString;
                }
                fsData objectData = data.AsDictionary[keys[i]];
                decodedEntries.Add(key, objectData);
                UpdateObjectFromStringStore(objectData, stringStoreDict);
            }
            data.AsDictionary.Clear();
            foreach ( KeyValuePair<string, fsData> entry in decodedEntries )
            {
                data.AsDictionary.Add(entry.Key, entry.Value);
            }
                break;
        case fsDataType.Array:
                foreach( fsData dataEntry in data.AsList )
                {
                    UpdateObjectFromStringStore( dataEntry, stringStoreDict );
                }
                break;
        }
    }

    /// <summary>
    /// One buffer is shared across calls; ToString copies the result out.
    /// </summary>
    private static StringBuilder keyStringBuilder = new StringBuilder(16);
    /// <summary>
    /// Each decimal digit is shifted by 17 in character code, turning '0'-'9' into 'A'-'J'.
    /// Example: 0 gives "A", 25 gives "CF".
    /// </summary>
    static string GetStringStoreKeyFromNumber(int number)
    {
        ToolBox.Clear(keyStringBuilder);
        keyStringBuilder.Append(number);
        for (int i = 0; i < keyStringBuilder.Length; i++)
        {
            // total hack to generate a more visible key
            keyStringBuilder[i] = (char)((int)keyStringBuilder[i] + 17);
        }
        return keyStringBuilder.ToString();
    }
}
