/*
 * Writes and reads save files with FullSerializer. Saving gathers the current game state and view
 * into a SaveData, serializes it, converts it to a string store and writes it as binary under
 * persistentDataPath with a .txt suffix; it can also pass the same bytes to CloudSaves. Loading
 * reverses that path, and when binary parsing or deserializing fails it retries the same file as
 * plain JSON text. LoadBinaryData runs the binary path alone on bytes already in memory.
 */
using FullSerializer;
using System.IO;
using UnityEngine;

public static class SaveHelper
{
    /// <summary>
    /// When this is empty, files go straight into persistentDataPath; a non-empty value adds a
    /// subfolder.
    /// </summary>
    private static string saveFolder = string.Empty;
    public static string autoSaveFilename = "Game_AutoSave_";

    /// <summary>
    /// Top.Instance.SaveSceneData runs before the snapshot is built, so anything it writes into the
    /// game state is captured.
    /// </summary>
    public static void SaveGame(string fileName, bool uploadToCloud = false)
    {
        Top.Instance.SaveSceneData();

        SaveGame(fileName, MakeSaveData(true), uploadToCloud);
    }

    public static void SaveGame (string fileName, SaveData saveData, bool uploadToCloud = false)
    {
        fsSerializer serializer = new fsSerializer();

        fsData serializedData;
        // The save file is only written when serialization succeeds.
        if (serializer.TrySerialize(saveData, out serializedData).Failed)
        {
            return;
        }

        string fullPath = GetFullPath(fileName);
        // The string-store conversion before binary printing is reversed by ConvertFromStringStore
        // in both binary load paths, so the two steps must stay paired.
        serializedData = fsDataStringStore.ConvertToStringStore(serializedData);
        byte[] binaryData = FullSerializer.fsBinaryPrinter.ToBinary(serializedData);
        // WriteAllBytes replaces any existing file with that name, and the cloud copy receives
        // exactly the bytes written locally.
        File.WriteAllBytes(fullPath, binaryData);

        if (uploadToCloud)
        {
            CloudSaves.SaveGame(fileName, binaryData);
        }
    }

    public static void SaveDebugAutosave ()
    {
    }

    /// <summary>
    /// Returns false with saveData null when the file is absent. Otherwise it tries the binary
    /// format first, then JSON, and returns whether either one deserialized.
    /// </summary>
    public static bool LoadGame(string fileName, out SaveData saveData)
    {
        if (!DoesFileExist(fileName))
        {
            saveData = null;
            return false;
        }

        string fullPath = GetFullPath(fileName);

        fsData serializedData = null;
        // Starting from a failed result means that a file which cannot be parsed at all still
        // falls through to the JSON attempt.
        fsResult loadResult = fsResult.Fail("Never had valid data");

        try
        {
            byte[] fileData = File.ReadAllBytes(fullPath);
            serializedData = fsBinaryParser.Parse(fileData);
            // When the conversion yields null, the parsed data is used without conversion.
            fsData converted = fsDataStringStore.ConvertFromStringStore(serializedData);
            if (!converted.IsNull)
            {
                serializedData = converted;
            }
        }
        catch
        {
            // Any read or parse exception is discarded; a null result skips binary deserializing
            // and leads to the JSON retry.
            serializedData = null;
        }

        saveData = new SaveData();
        fsSerializer serializer = new fsSerializer();
        if (serializedData != null)
        {
            loadResult = serializer.TryDeserialize<SaveData>(serializedData, ref saveData);
        }
        
        if (loadResult.Succeeded)
        {
            return true;
        }

        // This second attempt reads the same file as text and parses it as JSON.
        try
        {
            string fileAsString = File.ReadAllText(fullPath);
            serializedData = fsJsonParser.Parse(fileAsString);
        }
        catch
        {
            serializedData = null;
        }

        if (serializedData != null)
        {
            // A fresh SaveData keeps fields set by the failed binary attempt out of the JSON
            // result.
            saveData = new SaveData();
            loadResult = serializer.TryDeserialize<SaveData>(serializedData, ref saveData);
        }

        if (loadResult.Succeeded)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Follows the same binary path as LoadGame but without the JSON fallback; parse exceptions are
    /// logged rather than silently discarded.
    /// </summary>
    public static bool LoadBinaryData(byte[] binaryDataArray, out SaveData saveData)
    {
        fsData serializedData = null;
        fsResult loadResult = fsResult.Fail("Binary data is invalid");

        try
        {
            serializedData = fsBinaryParser.Parse(binaryDataArray);
            fsData converted = fsDataStringStore.ConvertFromStringStore(serializedData);
            if (!converted.IsNull)
            {
                serializedData = converted;
            }
        }
        catch (System.Exception ex)
        {
            UnityEngine.Debug.Log(ex.ToString());

            serializedData = null;
        }

        saveData = new SaveData();
        fsSerializer serializer = new fsSerializer();
        if (serializedData != null)
        {
            loadResult = serializer.TryDeserialize<SaveData>(serializedData, ref saveData);
        }

        if (loadResult.Succeeded)
        {
            return true;
        }

        return false;
    }

    public static void PreGameChange()
    {
        GameWorld.GameState.database.DeleteDBFile();
    }

    public static void ClearDebugData()
    {
        RelationshipDebug.Clear();
        SimulationDebug.Clear();
    }

    private static SaveData MakeSaveData(bool includeDebug)
    {
		// includeDebug is overwritten with false here, so both debug fields stay null whatever the
		// caller passes.
		includeDebug = false;

		SaveData saveData = new SaveData();
        saveData.gameState = GameWorld.GameState;
        saveData.gameView = GameWorld.GameView;

        if (includeDebug)
        {            
            saveData.relationshipDebug = RelationshipDebug.MakeSaveData();
            saveData.simulationDebug = SimulationDebug.MakeSaveData();
        }

        return saveData;
    }

    /// <summary>
    /// Example: with an empty saveFolder, "slot1" becomes persistentDataPath + "/slot1.txt". The
    /// suffix is .txt even though SaveGame writes binary bytes.
    /// </summary>
    public static string GetFullPath(string fileName)
    {
        return GetSaveFolder() + fileName + ".txt";
    }

    public static string GetSaveFolder()
    {
        if (string.IsNullOrEmpty(saveFolder))
        {
            return Application.persistentDataPath + "/";
        }
        else
        {
            return Application.persistentDataPath + "/" + saveFolder + "/";
        }
    }

    public static bool DoesFileExist(string fileName)
    {
        string fullPath = GetFullPath(fileName);

        if (File.Exists(fullPath))
        {
            return true;
        }

        return false;
    }
}
