// Stand-in for FullSerializer (namespace FullSerializer): the converter bases the game derives from:
// fsBaseConverter, fsConverter (chosen by CanProcess) and fsDirectConverter<TModel> (one model type).
using System;
using System.Collections.Generic;

namespace FullSerializer
{
    public abstract class fsBaseConverter
    {
        /// <summary>The serializer that uses this converter; set when the serializer takes it on.</summary>
        public fsSerializer Serializer;

        /// <summary>Makes the instance that TryDeserialize fills.</summary>
        public virtual object CreateInstance(fsData data, Type storageType)
        {
            return fsMetaType.Get(Serializer == null ? null : Serializer.Config, storageType).CreateInstance();
        }

        public abstract fsResult TrySerialize(object instance, out fsData serialized, Type storageType);

        public abstract fsResult TryDeserialize(fsData data, ref object instance, Type storageType);

        protected fsResult CheckKey(Dictionary<string, fsData> data, string key, out fsData subitem)
        {
            if (!data.TryGetValue(key, out subitem))
            {
                return fsResult.Fail("Missing key \"" + key + "\"");
            }
            return fsResult.Success;
        }

        protected fsResult CheckType(fsData data, fsDataType type)
        {
            if (data.Type != type)
            {
                return fsResult.Fail(GetType().Name + " expected " + type + " but got " + data.Type + " in " + data);
            }
            return fsResult.Success;
        }
    }

    public abstract class fsConverter : fsBaseConverter
    {
        /// <summary>True when this converter handles values of the given type.</summary>
        public abstract bool CanProcess(Type type);
    }

    public abstract class fsDirectConverter : fsBaseConverter
    {
        public abstract Type ModelType { get; }
    }

    /// <summary>Converts one model type to and from an object (dictionary) of named values.</summary>
    public abstract class fsDirectConverter<TModel> : fsDirectConverter
    {
        public override Type ModelType
        {
            get { return typeof(TModel); }
        }

        public sealed override fsResult TrySerialize(object instance, out fsData serialized, Type storageType)
        {
            fsData data = fsData.CreateDictionary();
            fsResult result = DoSerialize((TModel)instance, data.AsDictionary);
            serialized = data;
            return result;
        }

        public sealed override fsResult TryDeserialize(fsData data, ref object instance, Type storageType)
        {
            fsResult result = CheckType(data, fsDataType.Object);
            if (result.Failed)
            {
                return result;
            }
            TModel model = (TModel)instance;
            result = DoDeserialize(data.AsDictionary, ref model);
            instance = model;
            return result;
        }

        protected abstract fsResult DoSerialize(TModel model, Dictionary<string, fsData> serialized);

        protected abstract fsResult DoDeserialize(Dictionary<string, fsData> data, ref TModel model);
    }
}
