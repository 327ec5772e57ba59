/*
 * A FullSerializer converter for enumerable types that declare an Add method, written as lists.
 * Serializing walks the collection and serializes each item as the element type from
 * GetElementType. Deserializing clears the target list and adds each item back through reflection.
 * Items that fail are skipped, but their messages are still collected in the returned result.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using FullSerializer;
using FullSerializer.Internal;
using System.Reflection;

public class BetterListConverter : fsConverter
{
	/// <summary>
	/// Finds the item type: arrays use their element type, other types use the first generic
	/// argument of the IEnumerable&lt;T&gt; they implement, and anything else falls back to object.
	/// </summary>
	private static Type GetElementType(Type objectType)
	{
		if (objectType.HasElementType) { return objectType.GetElementType(); }

		Type interfaceType = fsReflectionUtility.GetInterface(objectType, typeof(IEnumerable<>));
		if (interfaceType != null) { return interfaceType.GetGenericArguments()[0]; }

		return typeof(object);
	}

	public override bool CanProcess(Type type)
	{
		if (!typeof(IEnumerable).IsAssignableFrom(type)) { return false; }

		var addMethod = fsPortableReflection.GetDeclaredMethod(type, "Add");
		return (addMethod != null);
	}

	public override object CreateInstance(fsData data, Type storageType)
	{
		return fsMetaType.Get(Serializer.Config, storageType).CreateInstance();
	}

	public override fsResult TrySerialize(object instance, out fsData serialized, Type storageType)
	{
		var collection = instance as IEnumerable;
		var betterList = collection as IBetterList;
		fsResult result = fsResult.Success;

		Type elementType = GetElementType(storageType);

		// The output list is preallocated to the collection's Count, but items that fail to
		// serialize are left out, so the written list can be shorter.
		serialized = fsData.CreateList(betterList.Count);
		List<fsData> serializedList = serialized.AsList;

		foreach (object item in collection)
		{
			fsData itemData;
			fsResult itemResult = Serializer.TrySerialize(elementType, item, out itemData);
			result.AddMessages(itemResult);
			if (itemResult.Failed)
			{
				continue;
			}

			serializedList.Add(itemData);
		}

		return result;
	}

	public override fsResult TryDeserialize(fsData data, ref object instance, Type storageType)
	{
		if (!data.IsList) { return fsResult.Fail("Expected list in " + data); }

		fsResult result = fsResult.Success;

		var collection = instance as IEnumerable;
		var betterList = collection as IBetterList;
		Type elementType = GetElementType(storageType);

		// Add, Get and Set are found by name on the storage type. Get and Set are used only for
		// indexes below originalSize, where they reuse and overwrite an existing element instead
		// of appending a new one.
		var addMethod = fsPortableReflection.GetDeclaredMethod(storageType, "Add");
		var getMethod = fsPortableReflection.GetDeclaredMethod(storageType, "Get");
		var setMethod = fsPortableReflection.GetDeclaredMethod(storageType, "Set");

		betterList.Clear();

		int originalSize = betterList.Count;
		var serializedList = data.AsList;
		for (int i = 0; i < serializedList.Count; ++i)
		{
			var itemData = serializedList[i];

			object itemInstance = null;
			if (getMethod != null && i < originalSize)
			{
				itemInstance = getMethod.Invoke(instance, new object[] { i });
			}

			fsResult itemResult = Serializer.TryDeserialize(itemData, elementType, ref itemInstance);
			result.AddMessages(itemResult);
			if (itemResult.Failed) { continue; }

			if (setMethod != null && i < originalSize)
			{
				setMethod.Invoke(instance, new object[] { i, itemInstance });
			}
			else
			{
				addMethod.Invoke(instance, new object[] { itemInstance });
			}
		}

		return result;
	}
}
