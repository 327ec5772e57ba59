// Stand-in for FullSerializer (namespace FullSerializer): fsSerializer, which turns objects into fsData
// trees and back by reflection, with converters, processors and the serialization callbacks.
// Written from the game's callers. Data layout: an object is a dictionary of its saved members; a value
// whose type differs from the declared type carries "$type" (wrapped as {"$type", "$content"} when it is
// not a dictionary); an object met a second time in one call is written as {"$ref": id} and its first
// copy gets "$id".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace FullSerializer
{
    public class fsSerializer
    {
        /// <summary>
        /// FullSerializer also keeps a "$version" key for versioned types and migrates older data
        /// through it; this stub neither writes nor reads that key, only these four.
        /// </summary>
        private const string KeyType = "$type";
        private const string KeyContent = "$content";
        private const string KeyId = "$id";
        private const string KeyRef = "$ref";

        private readonly fsConfig config = new fsConfig();

        /// <summary>
        /// FullSerializer fills its user converters through fsSerializer.AddConverter; this stub
        /// has no such method, so both user tables stay empty. Lookups then go to the [fsObject]
        /// converter, the built-in list or the reflected converter.
        /// </summary>
        private readonly List<fsConverter> userConverters = new List<fsConverter>();
        private readonly Dictionary<Type, fsDirectConverter> userDirectConverters = new Dictionary<Type, fsDirectConverter>();
        private readonly Dictionary<Type, fsBaseConverter> converterCache = new Dictionary<Type, fsBaseConverter>();
        private readonly Dictionary<Type, fsBaseConverter> attributeConverters = new Dictionary<Type, fsBaseConverter>();
        private readonly Dictionary<Type, fsObjectProcessor> processorCache = new Dictionary<Type, fsObjectProcessor>();
        private readonly List<fsConverter> builtInConverters;
        private readonly ReflectedConverter reflectedConverter;

        // References of the current top-level call (nested calls from converters share them).
        private int depth;
        private Dictionary<object, RefEntry> writtenObjects;
        private Dictionary<string, object> readObjects;

        private sealed class RefEntry
        {
            public string Id;
            public fsData Data;
        }

        public fsSerializer()
        {
            reflectedConverter = new ReflectedConverter { Serializer = this };
            builtInConverters = new List<fsConverter>
            {
                new DataConverter(),
                new PrimitiveConverter(),
                new EnumConverter(),
                new DateConverter(),
                new ArrayConverter(),
                new DictionaryConverter(),
                new CollectionConverter(),
            };
            foreach (fsConverter converter in builtInConverters)
            {
                converter.Serializer = this;
            }
        }

        public fsConfig Config
        {
            get { return config; }
        }

        // ---------------------------------------------------------------- serialize

        public fsResult TrySerialize<T>(T instance, out fsData data)
        {
            return TrySerialize(typeof(T), instance, out data);
        }

        public fsResult TrySerialize(Type storageType, object instance, out fsData data)
        {
            Enter();
            try
            {
                return InternalSerialize(storageType, instance, out data);
            }
            finally
            {
                Leave();
            }
        }

        private fsResult InternalSerialize(Type storageType, object instance, out fsData data)
        {
            if (instance == null)
            {
                data = fsData.Null;
                return fsResult.Success;
            }

            storageType = Nullable.GetUnderlyingType(storageType) ?? storageType;
            Type instanceType = instance.GetType();
            fsBaseConverter converter = GetConverter(instanceType);

            RefEntry entry;
            if (converter == reflectedConverter && !instanceType.IsValueType && writtenObjects.TryGetValue(instance, out entry))
            {
                entry.Data.AsDictionary[KeyId] = new fsData(entry.Id);
                data = fsData.CreateDictionary();
                data.AsDictionary[KeyRef] = new fsData(entry.Id);
                return fsResult.Success;
            }

            fsObjectProcessor processor = GetProcessor(instanceType);
            fsISerializationCallbacks callbacks = instance as fsISerializationCallbacks;
            if (processor != null)
            {
                processor.OnBeforeSerialize(storageType, instance);
            }
            if (callbacks != null)
            {
                callbacks.OnBeforeSerialize(storageType);
            }

            fsResult result = converter.TrySerialize(instance, out data, instanceType);
            if (result.Failed)
            {
                return result;
            }

            if (instanceType != storageType && !IsNaturalObjectValue(storageType, instanceType))
            {
                if (data.IsDictionary)
                {
                    data.AsDictionary[KeyType] = new fsData(instanceType.FullName);
                }
                else
                {
                    fsData wrapped = fsData.CreateDictionary();
                    wrapped.AsDictionary[KeyType] = new fsData(instanceType.FullName);
                    wrapped.AsDictionary[KeyContent] = data;
                    data = wrapped;
                }
            }

            if (callbacks != null)
            {
                callbacks.OnAfterSerialize(storageType, ref data);
            }
            if (processor != null)
            {
                processor.OnAfterSerialize(storageType, instance, ref data);
            }
            return result;
        }

        /// <summary>Values that come back as themselves from plain data when the declared type is object.</summary>
        private static bool IsNaturalObjectValue(Type storageType, Type instanceType)
        {
            return storageType == typeof(object) &&
                (instanceType == typeof(string) || instanceType == typeof(bool) || instanceType == typeof(long) || instanceType == typeof(double));
        }

        // ---------------------------------------------------------------- deserialize

        public fsResult TryDeserialize<T>(fsData data, ref T instance)
        {
            object boxed = instance;
            fsResult result = TryDeserialize(data, typeof(T), ref boxed);
            if (result.Succeeded)
            {
                instance = (T)boxed;
            }
            return result;
        }

        public fsResult TryDeserialize(fsData data, Type storageType, ref object result)
        {
            Enter();
            try
            {
                return InternalDeserialize(data, storageType, ref result);
            }
            finally
            {
                Leave();
            }
        }

        private fsResult InternalDeserialize(fsData data, Type storageType, ref object result)
        {
            storageType = Nullable.GetUnderlyingType(storageType) ?? storageType;

            if (data == null || data.IsNull)
            {
                result = storageType.IsValueType ? Activator.CreateInstance(storageType) : null;
                return fsResult.Success;
            }

            Type type = storageType;
            if (data.IsDictionary)
            {
                Dictionary<string, fsData> dict = data.AsDictionary;
                fsData refData;
                if (dict.TryGetValue(KeyRef, out refData))
                {
                    object target;
                    if (refData.IsString && readObjects.TryGetValue(refData.AsString, out target))
                    {
                        result = target;
                        return fsResult.Success;
                    }
                    return fsResult.Fail("Unknown reference " + refData);
                }

                fsData typeData;
                if (dict.TryGetValue(KeyType, out typeData) && typeData.IsString)
                {
                    Type savedType = ResolveType(typeData.AsString);
                    if (savedType == null)
                    {
                        return fsResult.Fail("Unknown saved type " + typeData.AsString);
                    }
                    if (!storageType.IsAssignableFrom(savedType))
                    {
                        return fsResult.Fail("Saved type " + savedType + " is not a " + storageType);
                    }
                    type = savedType;

                    fsData content;
                    if (dict.TryGetValue(KeyContent, out content))
                    {
                        data = content;
                    }
                }
            }

            if (type == typeof(object) && !data.IsDictionary && !data.IsList)
            {
                // Plain values under a declared type of object come back as their natural type.
                if (data.IsString) result = data.AsString;
                else if (data.IsBool) result = data.AsBool;
                else if (data.IsInt64) result = data.AsInt64;
                else result = data.AsDouble;
                return fsResult.Success;
            }

            fsObjectProcessor processor = GetProcessor(type);
            if (processor != null)
            {
                processor.OnBeforeDeserialize(type, ref data);
            }

            fsBaseConverter converter = GetConverter(type);
            if (result == null || result.GetType() != type)
            {
                result = converter.CreateInstance(data, type);
            }

            if (converter == reflectedConverter && data.IsDictionary)
            {
                fsData idData;
                if (data.AsDictionary.TryGetValue(KeyId, out idData) && idData.IsString)
                {
                    readObjects[idData.AsString] = result;
                }
            }

            fsISerializationCallbacks callbacks = result as fsISerializationCallbacks;
            if (callbacks != null)
            {
                callbacks.OnBeforeDeserialize(type, ref data);
            }

            fsResult converted = converter.TryDeserialize(data, ref result, type);
            if (converted.Failed)
            {
                return converted;
            }

            if (callbacks != null)
            {
                callbacks.OnAfterDeserialize(type);
            }
            if (processor != null)
            {
                processor.OnAfterDeserialize(type, result);
            }
            return converted;
        }

        // ---------------------------------------------------------------- lookups

        private void Enter()
        {
            if (depth == 0)
            {
                writtenObjects = new Dictionary<object, RefEntry>(ReferenceEqualityComparer.Instance);
                readObjects = new Dictionary<string, object>(StringComparer.Ordinal);
            }
            depth++;
        }

        private void Leave()
        {
            depth--;
            if (depth == 0)
            {
                writtenObjects = null;
                readObjects = null;
            }
        }

        private void RegisterWritten(object instance, fsData data)
        {
            if (!instance.GetType().IsValueType)
            {
                writtenObjects[instance] = new RefEntry { Id = writtenObjects.Count.ToString(CultureInfo.InvariantCulture), Data = data };
            }
        }

        private fsBaseConverter GetConverter(Type type)
        {
            fsBaseConverter converter;
            if (converterCache.TryGetValue(type, out converter))
            {
                return converter;
            }

            fsObjectAttribute attr = type.GetCustomAttribute<fsObjectAttribute>(true);
            if (attr != null && attr.Converter != null)
            {
                if (!attributeConverters.TryGetValue(attr.Converter, out converter))
                {
                    converter = (fsBaseConverter)Activator.CreateInstance(attr.Converter, true);
                    converter.Serializer = this;
                    attributeConverters[attr.Converter] = converter;
                }
            }
            else
            {
                fsDirectConverter direct;
                if (userDirectConverters.TryGetValue(type, out direct))
                {
                    converter = direct;
                }
                else
                {
                    converter = (fsBaseConverter)FindConverter(userConverters, type) ?? (fsBaseConverter)FindConverter(builtInConverters, type) ?? reflectedConverter;
                }
            }

            converterCache[type] = converter;
            return converter;
        }

        private static fsConverter FindConverter(List<fsConverter> converters, Type type)
        {
            foreach (fsConverter converter in converters)
            {
                if (converter.CanProcess(type))
                {
                    return converter;
                }
            }
            return null;
        }

        private fsObjectProcessor GetProcessor(Type type)
        {
            fsObjectProcessor processor;
            if (!processorCache.TryGetValue(type, out processor))
            {
                fsObjectAttribute attr = type.GetCustomAttribute<fsObjectAttribute>(true);
                if (attr != null && attr.Processor != null)
                {
                    processor = (fsObjectProcessor)Activator.CreateInstance(attr.Processor, true);
                }
                processorCache[type] = processor;
            }
            return processor;
        }

        private static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        private static Type ResolveType(string name)
        {
            lock (typeCache)
            {
                Type type;
                if (typeCache.TryGetValue(name, out type))
                {
                    return type;
                }
                type = Type.GetType(name, false);
                if (type == null)
                {
                    foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        type = assembly.GetType(name, false);
                        if (type != null)
                        {
                            break;
                        }
                    }
                }
                if (type != null)
                {
                    typeCache[name] = type;
                }
                return type;
            }
        }

        private static Type GetEnumerableElementType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetElementType();
            }
            Type enumerable = Internal.fsReflectionUtility.GetInterface(type, typeof(IEnumerable<>));
            return enumerable != null ? enumerable.GetGenericArguments()[0] : typeof(object);
        }

        // ---------------------------------------------------------------- built-in converters

        /// <summary>Objects by reflection over their saved members (see fsMetaType).</summary>
        private sealed class ReflectedConverter : fsBaseConverter
        {
            public override fsResult TrySerialize(object instance, out fsData serialized, Type storageType)
            {
                serialized = fsData.CreateDictionary();
                Serializer.RegisterWritten(instance, serialized);

                fsResult result = fsResult.Success;
                foreach (fsMetaProperty property in fsMetaType.Get(Serializer.Config, instance.GetType()).Properties)
                {
                    fsData memberData;
                    fsResult memberResult = Serializer.InternalSerialize(property.StorageType, property.Read(instance), out memberData);
                    result.AddMessages(memberResult);
                    if (memberResult.Failed)
                    {
                        continue;
                    }
                    serialized.AsDictionary[property.JsonName] = memberData;
                }
                return result;
            }

            public override fsResult TryDeserialize(fsData data, ref object instance, Type storageType)
            {
                fsResult result = CheckType(data, fsDataType.Object);
                if (result.Failed)
                {
                    return result;
                }

                Dictionary<string, fsData> dict = data.AsDictionary;
                foreach (fsMetaProperty property in fsMetaType.Get(Serializer.Config, instance.GetType()).Properties)
                {
                    fsData memberData;
                    if (!dict.TryGetValue(property.JsonName, out memberData))
                    {
                        continue;
                    }
                    // The current value is filled in place where it fits, as FullSerializer does.
                    object value = property.Read(instance);
                    fsResult memberResult = Serializer.InternalDeserialize(memberData, property.StorageType, ref value);
                    result.AddMessages(memberResult);
                    if (memberResult.Failed)
                    {
                        continue;
                    }
                    property.Write(instance, value);
                }
                return result;
            }
        }

        /// <summary>fsData members are kept as a copy of their data.</summary>
        private sealed class DataConverter : fsConverter
        {
            public override bool CanProcess(Type type)
            {
                return type == typeof(fsData);
            }

            public override object CreateInstance(fsData data, Type storageType)
            {
                return null;
            }

            public override fsResult TrySerialize(object instance, out fsData serialized, Type storageType)
            {
                serialized = new fsData((fsData)instance);
                return fsResult.Success;
            }

            public override fsResult TryDeserialize(fsData data, ref object instance, Type storageType)
            {
                instance = new fsData(data);
                return fsResult.Success;
            }
        }

        /// <summary>bool, the number types, char and string.</summary>
        private sealed class PrimitiveConverter : fsConverter
        {
            public override bool CanProcess(Type type)
            {
                return type.IsPrimitive || type == typeof(string) || type == typeof(decimal);
            }

            public override object CreateInstance(fsData data, Type storageType)
            {
                return null;
            }

            public override fsResult TrySerialize(object instance, out fsData serialized, Type storageType)
            {
                Type type = instance.GetType();
                if (instance is bool)
                {
                    serialized = new fsData((bool)instance);
                }
                else if (instance is string)
                {
                    serialized = new fsData((string)instance);
                }
                else if (instance is char)
                {
                    serialized = new fsData(instance.ToString());
                }
                else if (instance is float)
                {
                    float f = (float)instance;
                    // Through decimal, so 0.1f is saved as 0.1 rather than 0.100000001490116.
                    serialized = new fsData(float.IsNaN(f) || float.IsInfinity(f) ? f : (double)(decimal)f);
                }
                else if (instance is double || instance is decimal)
                {
                    serialized = new fsData(Convert.ToDouble(instance, CultureInfo.InvariantCulture));
                }
                else if (instance is ulong)
                {
                    serialized = new fsData(unchecked((long)(ulong)instance));
                }
                else if (type.IsPrimitive)
                {
                    serialized = new fsData(Convert.ToInt64(instance, CultureInfo.InvariantCulture));
                }
                else
                {
                    serialized = null;
                    return fsResult.Fail("Not a primitive: " + type);
                }
                return fsResult.Success;
            }

            public override fsResult TryDeserialize(fsData data, ref object instance, Type storageType)
            {
                if (storageType == typeof(string))
                {
                    if (!data.IsString)
                    {
                        return CheckType(data, fsDataType.String);
                    }
                    instance = data.AsString;
                    return fsResult.Success;
                }
                if (storageType == typeof(bool))
                {
                    if (!data.IsBool)
                    {
                        return CheckType(data, fsDataType.Boolean);
                    }
                    instance = data.AsBool;
                    return fsResult.Success;
                }
                if (storageType == typeof(char))
                {
                    if (!data.IsString || data.AsString.Length == 0)
                    {
                        return CheckType(data, fsDataType.String);
                    }
                    instance = data.AsString[0];
                    return fsResult.Success;
                }

                // Numbers: from either number kind, or from text (dictionary keys are text).
                if (data.IsInt64)
                {
                    instance = storageType == typeof(ulong)
                        ? (object)unchecked((ulong)data.AsInt64)
                        : Convert.ChangeType(data.AsInt64, storageType, CultureInfo.InvariantCulture);
                }
                else if (data.IsDouble)
                {
                    instance = Convert.ChangeType(data.AsDouble, storageType, CultureInfo.InvariantCulture);
                }
                else if (data.IsString)
                {
                    instance = Convert.ChangeType(data.AsString, storageType, CultureInfo.InvariantCulture);
                }
                else
                {
                    return fsResult.Fail("Expected a number for " + storageType + " but got " + data.Type);
                }
                return fsResult.Success;
            }
        }

        /// <summary>Enums by name ("A, B" for combined flags; a number for a value without a name).</summary>
        private sealed class EnumConverter : fsConverter
        {
            public override bool CanProcess(Type type)
            {
                return type.IsEnum;
            }

            public override object CreateInstance(fsData data, Type storageType)
            {
                return null;
            }

            public override fsResult TrySerialize(object instance, out fsData serialized, Type storageType)
            {
                serialized = new fsData(instance.ToString());
                return fsResult.Success;
            }

            public override fsResult TryDeserialize(fsData data, ref object instance, Type storageType)
            {
                if (data.IsString)
                {
                    object value;
                    if (!Enum.TryParse(storageType, data.AsString, false, out value))
                    {
                        return fsResult.Fail(data.AsString + " is not a value of " + storageType);
                    }
                    instance = value;
                    return fsResult.Success;
                }
                if (data.IsInt64)
                {
                    instance = Enum.ToObject(storageType, data.AsInt64);
                    return fsResult.Success;
                }
                return fsResult.Fail("Expected an enum name for " + storageType + " but got " + data.Type);
            }
        }

        /// <summary>DateTime, DateTimeOffset and TimeSpan as round-trip text.</summary>
        private sealed class DateConverter : fsConverter
        {
            public override bool CanProcess(Type type)
            {
                return type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(TimeSpan);
            }

            public override object CreateInstance(fsData data, Type storageType)
            {
                return null;
            }

            public override fsResult TrySerialize(object instance, out fsData serialized, Type storageType)
            {
                if (instance is DateTime)
                {
                    serialized = new fsData(((DateTime)instance).ToString("o", CultureInfo.InvariantCulture));
                }
                else if (instance is DateTimeOffset)
                {
                    serialized = new fsData(((DateTimeOffset)instance).ToString("o", CultureInfo.InvariantCulture));
                }
                else
                {
                    serialized = new fsData(((TimeSpan)instance).ToString("c", CultureInfo.InvariantCulture));
                }
                return fsResult.Success;
            }

            public override fsResult TryDeserialize(fsData data, ref object instance, Type storageType)
            {
                if (!data.IsString)
                {
                    return CheckType(data, fsDataType.String);
                }
                string text = data.AsString;
                if (storageType == typeof(DateTime))
                {
                    DateTime value;
                    if (!DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out value))
                    {
                        return fsResult.Fail("Not a date: " + text);
                    }
                    instance = value;
                }
                else if (storageType == typeof(DateTimeOffset))
                {
                    DateTimeOffset value;
                    if (!DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out value))
                    {
                        return fsResult.Fail("Not a date: " + text);
                    }
                    instance = value;
                }
                else
                {
                    TimeSpan value;
                    if (!TimeSpan.TryParse(text, CultureInfo.InvariantCulture, out value))
                    {
                        return fsResult.Fail("Not a time span: " + text);
                    }
                    instance = value;
                }
                return fsResult.Success;
            }
        }

        /// <summary>One-dimensional arrays as lists.</summary>
        private sealed class ArrayConverter : fsConverter
        {
            public override bool CanProcess(Type type)
            {
                return type.IsArray && type.GetArrayRank() == 1;
            }

            public override object CreateInstance(fsData data, Type storageType)
            {
                return null;
            }

            public override fsResult TrySerialize(object instance, out fsData serialized, Type storageType)
            {
                Array array = (Array)instance;
                Type elementType = storageType.GetElementType();
                fsResult result = fsResult.Success;
                serialized = fsData.CreateList(array.Length);
                foreach (object item in array)
                {
                    fsData itemData;
                    fsResult itemResult = Serializer.InternalSerialize(elementType, item, out itemData);
                    result.AddMessages(itemResult);
                    serialized.AsList.Add(itemResult.Failed ? fsData.Null : itemData);
                }
                return result;
            }

            public override fsResult TryDeserialize(fsData data, ref object instance, Type storageType)
            {
                fsResult result = CheckType(data, fsDataType.Array);
                if (result.Failed)
                {
                    return result;
                }
                Type elementType = storageType.GetElementType();
                List<fsData> list = data.AsList;
                Array array = Array.CreateInstance(elementType, list.Count);
                for (int i = 0; i < list.Count; i++)
                {
                    object item = null;
                    fsResult itemResult = Serializer.InternalDeserialize(list[i], elementType, ref item);
                    result.AddMessages(itemResult);
                    if (itemResult.Succeeded)
                    {
                        array.SetValue(item, i);
                    }
                }
                instance = array;
                return result;
            }
        }

        /// <summary>
        /// Dictionaries (and Hashtable): an object keyed by the keys' text when every key saves as text,
        /// otherwise a list of {"Key", "Value"} entries.
        /// </summary>
        private sealed class DictionaryConverter : fsConverter
        {
            public override bool CanProcess(Type type)
            {
                return typeof(IDictionary).IsAssignableFrom(type);
            }

            private static void GetTypes(Type type, out Type keyType, out Type valueType)
            {
                Type generic = Internal.fsReflectionUtility.GetInterface(type, typeof(IDictionary<,>));
                if (generic != null)
                {
                    Type[] args = generic.GetGenericArguments();
                    keyType = args[0];
                    valueType = args[1];
                }
                else
                {
                    keyType = typeof(object);
                    valueType = typeof(object);
                }
            }

            public override fsResult TrySerialize(object instance, out fsData serialized, Type storageType)
            {
                Type keyType, valueType;
                GetTypes(storageType, out keyType, out valueType);
                fsResult result = fsResult.Success;

                List<fsData> keys = new List<fsData>();
                List<fsData> values = new List<fsData>();
                bool allKeysText = true;
                foreach (DictionaryEntry entry in (IDictionary)instance)
                {
                    fsData keyData, valueData;
                    fsResult keyResult = Serializer.InternalSerialize(keyType, entry.Key, out keyData);
                    fsResult valueResult = Serializer.InternalSerialize(valueType, entry.Value, out valueData);
                    result.AddMessages(keyResult);
                    result.AddMessages(valueResult);
                    if (keyResult.Failed || valueResult.Failed)
                    {
                        continue;
                    }
                    allKeysText &= keyData.IsString;
                    keys.Add(keyData);
                    values.Add(valueData);
                }

                if (allKeysText)
                {
                    serialized = fsData.CreateDictionary();
                    for (int i = 0; i < keys.Count; i++)
                    {
                        serialized.AsDictionary[keys[i].AsString] = values[i];
                    }
                }
                else
                {
                    serialized = fsData.CreateList(keys.Count);
                    for (int i = 0; i < keys.Count; i++)
                    {
                        fsData pair = fsData.CreateDictionary();
                        pair.AsDictionary["Key"] = keys[i];
                        pair.AsDictionary["Value"] = values[i];
                        serialized.AsList.Add(pair);
                    }
                }
                return result;
            }

            public override fsResult TryDeserialize(fsData data, ref object instance, Type storageType)
            {
                Type keyType, valueType;
                GetTypes(storageType, out keyType, out valueType);
                IDictionary dict = (IDictionary)instance;
                dict.Clear();
                fsResult result = fsResult.Success;

                if (data.IsDictionary)
                {
                    foreach (KeyValuePair<string, fsData> pair in data.AsDictionary)
                    {
                        AddEntry(dict, new fsData(pair.Key), pair.Value, keyType, valueType, ref result);
                    }
                }
                else if (data.IsList)
                {
                    foreach (fsData entry in data.AsList)
                    {
                        fsData keyData, valueData;
                        if (!entry.IsDictionary || !entry.AsDictionary.TryGetValue("Key", out keyData) || !entry.AsDictionary.TryGetValue("Value", out valueData))
                        {
                            result.AddMessages(fsResult.Warn("Dictionary entry without Key and Value: " + entry));
                            continue;
                        }
                        AddEntry(dict, keyData, valueData, keyType, valueType, ref result);
                    }
                }
                else
                {
                    return fsResult.Fail("Expected an object or a list for " + storageType + " but got " + data.Type);
                }
                return result;
            }

            private void AddEntry(IDictionary dict, fsData keyData, fsData valueData, Type keyType, Type valueType, ref fsResult result)
            {
                object key = null;
                object value = null;
                fsResult keyResult = Serializer.InternalDeserialize(keyData, keyType, ref key);
                result.AddMessages(keyResult);
                if (keyResult.Failed || key == null)
                {
                    return;
                }
                fsResult valueResult = Serializer.InternalDeserialize(valueData, valueType, ref value);
                result.AddMessages(valueResult);
                if (valueResult.Failed)
                {
                    return;
                }
                dict[key] = value;
            }
        }

        /// <summary>Collections that can be walked and that have an Add method (List, HashSet, ...), as lists.</summary>
        private sealed class CollectionConverter : fsConverter
        {
            public override bool CanProcess(Type type)
            {
                return typeof(IEnumerable).IsAssignableFrom(type) && type != typeof(string) && !type.IsArray && GetAddMethod(type) != null;
            }

            private static MethodInfo GetAddMethod(Type type)
            {
                Type elementType = GetEnumerableElementType(type);
                MethodInfo add = type.GetMethod("Add", BindingFlags.Instance | BindingFlags.Public, null, new[] { elementType }, null);
                if (add == null)
                {
                    foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public))
                    {
                        if (method.Name == "Add" && method.GetParameters().Length == 1)
                        {
                            return method;
                        }
                    }
                }
                return add;
            }

            public override fsResult TrySerialize(object instance, out fsData serialized, Type storageType)
            {
                Type elementType = GetEnumerableElementType(storageType);
                fsResult result = fsResult.Success;
                serialized = fsData.CreateList();
                foreach (object item in (IEnumerable)instance)
                {
                    fsData itemData;
                    fsResult itemResult = Serializer.InternalSerialize(elementType, item, out itemData);
                    result.AddMessages(itemResult);
                    if (itemResult.Failed)
                    {
                        continue;
                    }
                    serialized.AsList.Add(itemData);
                }
                return result;
            }

            public override fsResult TryDeserialize(fsData data, ref object instance, Type storageType)
            {
                fsResult result = CheckType(data, fsDataType.Array);
                if (result.Failed)
                {
                    return result;
                }
                Type elementType = GetEnumerableElementType(storageType);
                MethodInfo clear = storageType.GetMethod("Clear", BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null);
                if (clear != null)
                {
                    clear.Invoke(instance, null);
                }
                else
                {
                    instance = CreateInstance(data, storageType);
                }
                MethodInfo add = GetAddMethod(storageType);
                foreach (fsData itemData in data.AsList)
                {
                    object item = null;
                    fsResult itemResult = Serializer.InternalDeserialize(itemData, elementType, ref item);
                    result.AddMessages(itemResult);
                    if (itemResult.Failed)
                    {
                        continue;
                    }
                    add.Invoke(instance, new[] { item });
                }
                return result;
            }
        }
    }
}
