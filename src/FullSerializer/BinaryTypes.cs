/*
 * Internal tags for serialized value kinds, listed in the same order as fsDataType's members.
 */
namespace FullSerializer {
    internal enum BinaryTypes {
        Array,
        Object,
        Double,
        Int64,
        Boolean,
        String,
        Null
    }
}
