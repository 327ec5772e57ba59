// Stand-in for FullSerializer (namespace FullSerializer): fsObjectProcessor, the hooks that run around
// serializing and deserializing a type named by [fsObject(Processor = ...)].
using System;

namespace FullSerializer
{
    public abstract class fsObjectProcessor
    {
        /// <summary>Runs before the instance is serialized.</summary>
        public virtual void OnBeforeSerialize(Type storageType, object instance)
        {
        }

        /// <summary>Runs after the instance is serialized; data may be changed.</summary>
        public virtual void OnAfterSerialize(Type storageType, object instance, ref fsData data)
        {
        }

        /// <summary>Runs before the data is read into an instance; data may be changed.</summary>
        public virtual void OnBeforeDeserialize(Type storageType, ref fsData data)
        {
        }

        /// <summary>Runs after the instance has been filled from the data.</summary>
        public virtual void OnAfterDeserialize(Type storageType, object instance)
        {
        }
    }
}
