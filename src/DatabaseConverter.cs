/*
 * Serializes a Database as the Base64 text of its file's bytes under the key data, and writes no
 * key when the file is missing. Deserializing decodes that text, or an empty string when the key
 * is absent, which gives an empty file. It writes the bytes through CreateFromByteArray and does
 * not reconnect the database.
 */
using UnityEngine;
using FullSerializer;
using System.IO;
using System;

public class DatabaseConverter : fsDirectConverter<Database>
{
    public DatabaseConverter()
    {

    }

    protected override fsResult DoSerialize(Database model, System.Collections.Generic.Dictionary<string, fsData> serialized)
    {       
        string filePath = model.GetFullPath();

        if (File.Exists(filePath))
        {
            byte[] data = File.ReadAllBytes(filePath);
            string dataString = Convert.ToBase64String(data);
            serialized["data"] = new fsData(dataString);
        }
        return fsResult.Success;
    }
    protected override fsResult DoDeserialize(System.Collections.Generic.Dictionary<string, fsData> data, ref Database model)
    {
        fsResult result = fsResult.Success;

        string dataString = string.Empty;

        fsData dataData;

        if (CheckKey(data, "data", out dataData).Succeeded)
        {
            dataString = dataData.AsString;
        }
    
        byte[] dbData = Convert.FromBase64String(dataString);
        
        model.CreateFromByteArray(dbData);

        return result;
    }

}
