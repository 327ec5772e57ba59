/*
 * Deep structural equality for fsData trees. Two values must share a type. Scalars compare by
 * value, objects by key set and per-key values, and arrays element by element in order, recursing
 * into nested containers.
 */
using System;
using System.Collections.Generic;

public static class fsDataComparer
{
    public static bool Equal(FullSerializer.fsData dataA, FullSerializer.fsData dataB)
    {
        FullSerializer.fsDataType typeA = dataA.Type;
        FullSerializer.fsDataType typeB = dataB.Type;
        // An Int64 5 and a Double 5.0 are unequal, because the types must match first.
        if (typeA != typeB)
        {
            return false;
        }
        switch (typeA)
        {
            case FullSerializer.fsDataType.Null:
                return true;
            case FullSerializer.fsDataType.Boolean:
                return dataA.AsBool == dataB.AsBool;
            case FullSerializer.fsDataType.Int64:
                {
                    Int64 a = dataA.AsInt64;
                    return (a.CompareTo(dataB.AsInt64) == 0);
                }
            case FullSerializer.fsDataType.Double:
                {
                    Double a = dataA.AsDouble;
                    // Double.CompareTo treats NaN as equal to NaN, so two NaN values compare equal
                    // here.
                    return (a.CompareTo(dataB.AsDouble) == 0);
                }
            case FullSerializer.fsDataType.String:
                // String.CompareTo uses the current culture's ordering rather than an ordinal
                // comparison.
                return (dataA.AsString.CompareTo(dataB.AsString) == 0);
            case FullSerializer.fsDataType.Object:
                // With equal counts, finding every key of A in B proves both hold the same key
                // set; key order does not matter.
                if (dataA.AsDictionary.Count != dataB.AsDictionary.Count)
                {
                    return false;
                }
                foreach(KeyValuePair<string, FullSerializer.fsData> pair in dataA.AsDictionary)
                {
                    if (!dataB.AsDictionary.ContainsKey(pair.Key)) {
                        return false;
                    }
                    FullSerializer.fsData vB = dataB.AsDictionary[pair.Key];
                    bool cmp = fsDataComparer.Equal(pair.Value, vB);
                    // If any is not Equal then the dictionaries are different
                    if (!cmp)
                    {
                        return false;
                    }
                }
                break;
            case FullSerializer.fsDataType.Array:
                // Arrays are order-sensitive: [1,2] and [2,1] are unequal.
                if (dataA.AsList.Count != dataB.AsList.Count)
                {
                    return false;
                }
                // Test the lists
                for (int i=0; i < dataA.AsList.Count; i++)
                {
                    bool cmp = fsDataComparer.Equal(dataA.AsList[i], dataB.AsList[i]);
                    if (!cmp)
                    {
                        return false;
                    }
                }
                break;
        }
        // Objects and arrays reach this line only after every child has matched, so empty
        // containers of the same type are equal.
        return true;
    }
}
