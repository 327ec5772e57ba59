using System;

namespace FullSerializer {
    /// <summary>
    /// If you want additional functionality for serialized objects, then you can
    /// implement this interface. The benefit of using an interface is that it
    /// *does* translate to other languages, such as observing properties in
    /// editors.
    /// </summary>
    public interface fsISerializationCallbacks {
        /// <summary>
        /// Called before the object is serialized.
        /// </summary>
        /// <param name="storageType">The type used when serializing the value, as returned by GetType().</param>
        void OnBeforeSerialize(Type storageType);

        /// <summary>
        /// Called after the object has been serialized.
        /// </summary>
        /// <param name="storageType">The type used when serializing the value, as returned by GetType().</param>
        /// <param name="data">The serialized data. This is guaranteed to be non-null.</param>
        void OnAfterSerialize(Type storageType, ref fsData data);

        /// <summary>
        /// Called before the object is deserialized.
        /// </summary>
        /// <param name="storageType">The type used when serializing the value, as returned by GetType().</param>
        /// <param name="data">The data that is about to be deserialized into the object.</param>
        void OnBeforeDeserialize(Type storageType, ref fsData data);

        /// <summary>
        /// Called after the object has been deserialized.
        /// </summary>
        /// <param name="storageType">The type used when serializing the value, as returned by GetType().</param>
        void OnAfterDeserialize(Type storageType);
    }
}
