// Stand-in for the Unity engine (UnityEngine): JsonUtility, handed on to Newtonsoft.Json with Unity's rules:
// only fields are written and read (public ones and [SerializeField] ones), not properties; [NonSerialized]
// fields are left out; FromJsonOverwrite fills an existing object.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        sealed class FieldsResolver : DefaultContractResolver
        {
            /// <summary>
            /// Field types that Unity's serializer skips, such as dictionaries, are still written
            /// and read here, because the field's value is handed to Newtonsoft.Json as it is.
            /// </summary>
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                List<MemberInfo> members = new List<MemberInfo>();
                for (Type t = objectType; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType))
                        {
                            continue;
                        }
                        if (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                        {
                            members.Add(f);
                        }
                    }
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = true;
                p.Writable = true;
                return p;
            }
        }

        static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsResolver(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return string.Empty;
            }
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, s_Settings);
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            return JsonConvert.DeserializeObject(json, type, s_Settings);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null)
            {
                return;
            }
            JsonConvert.PopulateObject(json, objectToOverwrite, s_Settings);
        }
    }
}
