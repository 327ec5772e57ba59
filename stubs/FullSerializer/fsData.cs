// Stand-in for FullSerializer (namespace FullSerializer): fsData, one JSON-like value of one of the
// seven kinds of the game's fsDataType, written from the game's callers.
using System;
using System.Collections.Generic;

namespace FullSerializer
{
    public sealed class fsData
    {
        private object _value;

        /// <summary>A Null value. Each read gives a fresh instance, since Set changes a value in place.</summary>
        public static fsData Null
        {
            get { return new fsData(); }
        }

        public fsData()
        {
            _value = null;
        }

        public fsData(bool boolean)
        {
            _value = boolean;
        }

        public fsData(double f)
        {
            _value = f;
        }

        public fsData(long i)
        {
            _value = i;
        }

        public fsData(string str)
        {
            _value = str;
        }

        /// <summary>A deep copy of another value, so changes to one never reach the other.</summary>
        public fsData(fsData other)
        {
            _value = CopyValue(other._value);
        }

        private fsData(Dictionary<string, fsData> dict)
        {
            _value = dict;
        }

        private fsData(List<fsData> list)
        {
            _value = list;
        }

        public static fsData CreateDictionary()
        {
            return new fsData(new Dictionary<string, fsData>(StringComparer.Ordinal));
        }

        public static fsData CreateList()
        {
            return new fsData(new List<fsData>());
        }

        public static fsData CreateList(int capacity)
        {
            return new fsData(new List<fsData>(capacity));
        }

        public fsDataType Type
        {
            get
            {
                if (_value == null) return fsDataType.Null;
                if (_value is double) return fsDataType.Double;
                if (_value is long) return fsDataType.Int64;
                if (_value is bool) return fsDataType.Boolean;
                if (_value is string) return fsDataType.String;
                if (_value is Dictionary<string, fsData>) return fsDataType.Object;
                return fsDataType.Array;
            }
        }

        public bool IsNull { get { return _value == null; } }
        public bool IsDouble { get { return _value is double; } }
        public bool IsInt64 { get { return _value is long; } }
        public bool IsBool { get { return _value is bool; } }
        public bool IsString { get { return _value is string; } }
        public bool IsDictionary { get { return _value is Dictionary<string, fsData>; } }
        public bool IsList { get { return _value is List<fsData>; } }

        public double AsDouble { get { return Cast<double>(); } }
        public long AsInt64 { get { return Cast<long>(); } }
        public bool AsBool { get { return Cast<bool>(); } }
        public string AsString { get { return Cast<string>(); } }
        public Dictionary<string, fsData> AsDictionary { get { return Cast<Dictionary<string, fsData>>(); } }
        public List<fsData> AsList { get { return Cast<List<fsData>>(); } }

        private T Cast<T>()
        {
            if (_value is T)
            {
                return (T)_value;
            }
            throw new InvalidCastException("Unable to cast <" + this + "> (with type = " + Type + ") to type " + typeof(T).Name);
        }

        /// <summary>The text of the value under key in this dictionary (a string as it is, other kinds
        /// as ToString gives them); empty when the key is missing.</summary>
        public string GetDictionaryString(string key)
        {
            fsData value;
            if (AsDictionary.TryGetValue(key, out value) && value != null)
            {
                return value.ToString();
            }
            return string.Empty;
        }

        // Set changes the value in place, so every holder of this instance sees the new value.
        public void Set(bool value)
        {
            _value = value;
        }

        public void Set(double value)
        {
            _value = value;
        }

        public void Set(long value)
        {
            _value = value;
        }

        public void Set(string value)
        {
            _value = value;
        }

        public void Set(fsData value)
        {
            _value = CopyValue(value._value);
        }

        private static object CopyValue(object value)
        {
            Dictionary<string, fsData> dict = value as Dictionary<string, fsData>;
            if (dict != null)
            {
                Dictionary<string, fsData> copy = new Dictionary<string, fsData>(dict.Count, StringComparer.Ordinal);
                foreach (KeyValuePair<string, fsData> pair in dict)
                {
                    copy.Add(pair.Key, pair.Value == null ? null : new fsData(pair.Value));
                }
                return copy;
            }
            List<fsData> list = value as List<fsData>;
            if (list != null)
            {
                List<fsData> copy = new List<fsData>(list.Count);
                foreach (fsData item in list)
                {
                    copy.Add(item == null ? null : new fsData(item));
                }
                return copy;
            }
            return value;
        }

        /// <summary>
        /// A string gives its text as it is (the story code puts it into dialogue text); numbers and
        /// booleans give their JSON text ("12", "1.5", "true"); objects, lists and Null give compact JSON.
        /// </summary>
        public override string ToString()
        {
            string s = _value as string;
            if (s != null)
            {
                return s;
            }
            return fsJsonPrinter.CompressedJson(this);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as fsData);
        }

        public bool Equals(fsData other)
        {
            if ((object)other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            if (Type != other.Type) return false;

            switch (Type)
            {
                case fsDataType.Null:
                    return true;
                case fsDataType.Object:
                {
                    Dictionary<string, fsData> a = AsDictionary;
                    Dictionary<string, fsData> b = other.AsDictionary;
                    if (a.Count != b.Count) return false;
                    foreach (KeyValuePair<string, fsData> pair in a)
                    {
                        fsData otherValue;
                        if (!b.TryGetValue(pair.Key, out otherValue)) return false;
                        if (pair.Value != otherValue) return false;
                    }
                    return true;
                }
                case fsDataType.Array:
                {
                    List<fsData> a = AsList;
                    List<fsData> b = other.AsList;
                    if (a.Count != b.Count) return false;
                    for (int i = 0; i < a.Count; i++)
                    {
                        if (a[i] != b[i]) return false;
                    }
                    return true;
                }
                default:
                    return _value.Equals(other._value);
            }
        }

        /// <summary>
        /// Null hashes to 0, and objects and lists hash by their entry count alone, so values that
        /// Equals finds equal also hash alike; FullSerializer hashes the stored value itself, which
        /// for a dictionary or list is its reference and for Null throws.
        /// </summary>
        public override int GetHashCode()
        {
            switch (Type)
            {
                case fsDataType.Null: return 0;
                case fsDataType.Object: return AsDictionary.Count * 31 + 1;
                case fsDataType.Array: return AsList.Count * 31 + 2;
                default: return _value.GetHashCode();
            }
        }

        public static bool operator ==(fsData a, fsData b)
        {
            if (ReferenceEquals(a, b)) return true;
            if ((object)a == null || (object)b == null) return false;
            return a.Equals(b);
        }

        public static bool operator !=(fsData a, fsData b)
        {
            return !(a == b);
        }
    }
}
