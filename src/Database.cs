/*
 * Wraps one SQLite file in Unity's persistent data path, named by dbName (a new GUID when unset),
 * that holds the DBNode and DBEdge tables. Insert and Update open a transaction on first use and
 * leave it open, so writes reach disk only when Commit, EndTransation or Disconnect runs;
 * PendingChanges reports whether a transaction is open. FullSerializer saves the database through
 * DatabaseProcessor, which commits and disconnects first, and DatabaseConverter, which stores the
 * file's bytes.
 */
using UnityEngine;

using SQLite4Unity3d;

using System.IO;
using System;

using FullSerializer;

[fsObject(Converter = typeof(DatabaseConverter), Processor = typeof(DatabaseProcessor))]
public class Database
{
    private SQLiteConnection dbConnection = null;

    private bool transactionInProgress = false;

    public static readonly string dateTimeFormat = "yyyy-MM-dd HH:mm:ss";

    public Database()
    {

    }

    public string dbName
    {
        get;
        private set;
    }
    public SQLiteConnection Connection
    {
        get
        {
            return dbConnection;
        }
    }

    public bool PendingChanges
    {
        get
        {
            return transactionInProgress;
        }
    }

    /// <summary>
    /// Init always starts from an empty file, because Connect(true) truncates any file already at
    /// this path before the tables are created.
    /// </summary>
    public void Init()
    {
        if (string.IsNullOrEmpty(dbName))
        {
            dbName = MakeUniqueFilename();
        }

        Connect(true);

        dbConnection.CreateTable<DBNode>();
        dbConnection.CreateTable<DBEdge>();
        
    }

    /// <summary>
    /// Does nothing when dbName is empty. With createNew, the file is first overwritten as empty,
    /// which discards any existing data; otherwise an existing file is opened read-write.
    /// </summary>
    public void Connect(bool createNew)
    {
        if (!string.IsNullOrEmpty(dbName))
        {
            string filePath = GetFullPath();
            var flags = SQLiteOpenFlags.ReadWrite;

            if (createNew)
            {
                File.WriteAllText(filePath, string.Empty);
                flags |= SQLiteOpenFlags.Create;
            }

            dbConnection = new SQLiteConnection(filePath, flags, false);
        }
    }

    public void Disconnect()
    {
        if (dbConnection != null)
        {
            // Commits any open transaction before the connection closes.
            Commit();

            dbConnection.Close();
        }
    }

    /// <summary>
    /// Only writes the bytes to disk; Connect(false) must be called before the database can be
    /// queried.
    /// </summary>
    public void CreateFromByteArray(byte[] data)
    {
        if (string.IsNullOrEmpty(dbName))
        {
            dbName = MakeUniqueFilename();
        }

        string filePath = GetFullPath();
        
        File.WriteAllBytes(filePath, data);
    }

    public void DeleteDBFile()
    {
        Disconnect();

        string fullPath = GetFullPath();

        if (File.Exists(fullPath))
        {
            File.Delete(fullPath);
        }
    }

    // This database doesn't perform any rollback or anything, this is just to limit the commit to disk frequency for
    // performance.
    public void BeginTransaction()
    {
        // A call while a transaction is open is ignored, so transactions never nest.
        if (!transactionInProgress)
        {
            transactionInProgress = true;
            dbConnection.BeginTransaction();
        }
    }

    /// <summary>
    /// Same as Commit.
    /// </summary>
    public void EndTransation()
    {
        Commit();
    }

    public int Insert(object obj)
    {
        if (!transactionInProgress)
        {
            transactionInProgress = true;
            dbConnection.BeginTransaction();
        }
        return dbConnection.Insert(obj);
    }

    public int Update(object obj)
    {
        if (!transactionInProgress)
        {
            transactionInProgress = true;
            dbConnection.BeginTransaction();
        }
        return dbConnection.Update(obj);;
    }

    public void Commit()
    {
        if (transactionInProgress)
        {
            dbConnection.Commit();
            transactionInProgress = false;
        }
    }
    
    /// <summary>
    /// A dbName of abc gives the persistent data path followed by /abc.db.
    /// </summary>
    public string GetFullPath()
    {
        return Application.persistentDataPath + "/" + dbName + ".db";        
    }

    private string MakeUniqueFilename()
    {
        return Guid.NewGuid().ToString();
    }

}
