/*
 * Before serialization, commits and closes the database so the converter reads a complete file.
 * Afterwards, it reopens the same file without truncating it.
 */
using UnityEngine;
using System;
using FullSerializer;

public class DatabaseProcessor : fsObjectProcessor
{
    public DatabaseProcessor()
    {

    }

    public override void OnBeforeSerialize(Type storageType, object instance)
    {
        base.OnBeforeSerialize(storageType, instance);

        Database db = instance as Database;
        db.Commit();
        db.Disconnect();
    }

    public override void OnAfterSerialize(Type storageType, object instance, ref fsData data)
    {
        base.OnAfterSerialize(storageType, instance, ref data);

        Database db = instance as Database;
        db.Connect(false);
    }

}
