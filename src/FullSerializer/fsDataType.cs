using System;
using System.Collections.Generic;

namespace FullSerializer {
    /// <summary>
    /// Basic JSON data types that are directly supported.
    /// </summary>
    public enum fsDataType {
        /// <summary>
        /// fsArrays are known as &quot;[ ... ]&quot; in JSON, and represent IList. The subelements are fsData entries.
        /// </summary>
        Array,

        /// <summary>
        /// fsObjects are known as &quot;{ ... }&quot; in JSON, and represent IDictionary. The subelements are key/fsData pairs.
        /// </summary>
        Object,

        /// <summary>
        /// fsDoubles are known as &quot;123.0&quot; in JSON.
        /// </summary>
        Double,

        /// <summary>
        /// Int64's are known as &quot;123&quot; in JSON.
        /// </summary>
        Int64,

        /// <summary>
        /// fsBools are known as &quot;true&quot; and &quot;false&quot; in JSON.
        /// </summary>
        Boolean,

        /// <summary>
        /// fsStrings are known as "&quot;lalala&quot;" in JSON.
        /// </summary>
        String,

        /// <summary>
        /// Null entries are known as "null" in JSON.
        /// </summary>
        Null
    }
}
