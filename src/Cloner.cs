/*
 * Deep-copies an object by serializing it with a new fsSerializer and deserializing that data into
 * the copy; the generic overload returns default(T) if deserialization fails.
 */
using FullSerializer;

public static class Cloner
{
	public static T DeepCopy<T>(T original) where T : new()
	{
		T copy = new T();

		if (DeepCopy(original, ref copy))
		{
			return copy;
		}
		else
		{
			return default(T);
		}
	}

	public static bool DeepCopy<T>(T original, ref T copy)
	{
		FullSerializer.fsSerializer serializer = new FullSerializer.fsSerializer();
		FullSerializer.fsData data;

		serializer.TrySerialize(original, out data);

		if (serializer.TryDeserialize(data, ref copy).Failed)
		{
			return false;
		}
		else
		{
			return true;
		}
	}
}
