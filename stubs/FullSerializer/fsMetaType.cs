// Stand-in for FullSerializer (namespace FullSerializer): fsMetaType, what the serializer knows of a
// type: how to make an instance and which members it saves, found by reflection.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace FullSerializer
{
    /// <summary>Settings of one serializer. The stand-in keeps FullSerializer's defaults and has no options.</summary>
    public sealed class fsConfig
    {
    }

    public sealed class fsMetaType
    {
        private static readonly ConcurrentDictionary<Type, fsMetaType> cache = new ConcurrentDictionary<Type, fsMetaType>();

        private readonly Type reflectedType;
        private List<fsMetaProperty> properties;

        private fsMetaType(Type type)
        {
            reflectedType = type;
        }

        public static fsMetaType Get(fsConfig config, Type type)
        {
            return cache.GetOrAdd(type, t => new fsMetaType(t));
        }

        /// <summary>
        /// A new instance through the parameterless constructor (public or not); a type without one is
        /// made without running a constructor.
        /// </summary>
        public object CreateInstance()
        {
            if (reflectedType.IsInterface || reflectedType.IsAbstract)
            {
                throw new InvalidOperationException("Cannot create an instance of the interface or abstract type " + reflectedType);
            }
            if (reflectedType.IsValueType)
            {
                return Activator.CreateInstance(reflectedType);
            }
            if (reflectedType == typeof(string))
            {
                return string.Empty;
            }
            if (reflectedType.IsArray)
            {
                return Array.CreateInstance(reflectedType.GetElementType(), 0);
            }
            ConstructorInfo ctor = reflectedType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor != null)
            {
                return ctor.Invoke(null);
            }
            return RuntimeHelpers.GetUninitializedObject(reflectedType);
        }

        /// <summary>
        /// The saved members: public fields, public auto-properties, and non-public fields and
        /// properties marked [fsProperty] (under its name if given); [fsIgnore] and [NonSerialized]
        /// members, delegates and engine objects are left out.
        /// </summary>
        internal List<fsMetaProperty> Properties
        {
            get
            {
                if (properties == null)
                {
                    properties = CollectProperties(reflectedType);
                }
                return properties;
            }
        }

        private const BindingFlags MemberFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static List<fsMetaProperty> CollectProperties(Type type)
        {
            List<fsMetaProperty> result = new List<fsMetaProperty>();
            HashSet<string> seenNames = new HashSet<string>();

            // Most derived first, so a member hidden by a subclass's member of the same name is skipped.
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (MemberInfo member in t.GetMembers(MemberFlags))
                {
                    fsMetaProperty property = null;
                    FieldInfo field = member as FieldInfo;
                    PropertyInfo prop = member as PropertyInfo;
                    if (field != null && CanSerializeField(field))
                    {
                        property = new fsMetaProperty(field, GetName(field));
                    }
                    else if (prop != null && CanSerializeProperty(prop))
                    {
                        property = new fsMetaProperty(prop, GetName(prop));
                    }

                    if (property != null && seenNames.Add(property.JsonName))
                    {
                        result.Add(property);
                    }
                }
            }
            return result;
        }

        private static string GetName(MemberInfo member)
        {
            fsPropertyAttribute attr = member.GetCustomAttribute<fsPropertyAttribute>();
            if (attr != null && !string.IsNullOrEmpty(attr.Name))
            {
                return attr.Name;
            }
            return member.Name;
        }

        private static bool IsIgnored(MemberInfo member)
        {
            return member.IsDefined(typeof(fsIgnoreAttribute), true) || member.IsDefined(typeof(NonSerializedAttribute), true);
        }

        private static bool HasSerializeAttribute(MemberInfo member)
        {
            if (member.IsDefined(typeof(fsPropertyAttribute), true))
            {
                return true;
            }
            // Unity's [SerializeField] also opts a member in, as in FullSerializer's default settings.
            foreach (CustomAttributeData attr in member.CustomAttributes)
            {
                if (attr.AttributeType.FullName == "UnityEngine.SerializeField")
                {
                    return true;
                }
            }
            return false;
        }

        private static bool CanSerializeField(FieldInfo field)
        {
            if (field.IsStatic || field.IsLiteral || field.Name.IndexOf('<') >= 0)
            {
                return false;
            }
            if (IsIgnored(field) || !IsSerializableMemberType(field.FieldType))
            {
                return false;
            }
            return field.IsPublic || HasSerializeAttribute(field);
        }

        private static bool CanSerializeProperty(PropertyInfo prop)
        {
            if (prop.GetIndexParameters().Length > 0 || !prop.CanRead || !prop.CanWrite)
            {
                return false;
            }
            MethodInfo getter = prop.GetGetMethod(true);
            if (getter == null || getter.IsStatic)
            {
                return false;
            }
            if (IsIgnored(prop) || !IsSerializableMemberType(prop.PropertyType))
            {
                return false;
            }
            if (HasSerializeAttribute(prop))
            {
                return true;
            }
            // A public auto-property is saved (its setter may be private); a property with its own
            // get/set code is saved only when marked.
            return getter.IsPublic && IsAutoProperty(prop);
        }

        private static bool IsAutoProperty(PropertyInfo prop)
        {
            FieldInfo backing = prop.DeclaringType.GetField("<" + prop.Name + ">k__BackingField", MemberFlags);
            return backing != null;
        }

        private static bool IsSerializableMemberType(Type type)
        {
            if (typeof(Delegate).IsAssignableFrom(type) || type.IsPointer || type.IsByRef)
            {
                return false;
            }
            return !IsEngineObject(type);
        }

        /// <summary>Engine objects (UnityEngine.Object and its subclasses) are scene data, not save data.</summary>
        internal static bool IsEngineObject(Type type)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                if (t.FullName == "UnityEngine.Object")
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>One saved member of a type: its name in the data, its declared type, and access to it.</summary>
    internal sealed class fsMetaProperty
    {
        private readonly FieldInfo field;
        private readonly PropertyInfo property;

        public fsMetaProperty(FieldInfo field, string jsonName)
        {
            this.field = field;
            JsonName = jsonName;
            StorageType = field.FieldType;
        }

        public fsMetaProperty(PropertyInfo property, string jsonName)
        {
            this.property = property;
            JsonName = jsonName;
            StorageType = property.PropertyType;
        }

        public string JsonName { get; private set; }

        public Type StorageType { get; private set; }

        public object Read(object instance)
        {
            return field != null ? field.GetValue(instance) : property.GetValue(instance, null);
        }

        public void Write(object instance, object value)
        {
            if (field != null)
            {
                field.SetValue(instance, value);
            }
            else
            {
                property.SetValue(instance, value, null);
            }
        }
    }
}
