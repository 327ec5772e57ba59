// Stand-in for FullSerializer (namespace FullSerializer): the attributes the game puts on its saved
// classes: [fsObject(Converter=..., Processor=...)], [fsProperty] / [fsProperty("name")], [fsIgnore].
using System;

namespace FullSerializer
{
    /// <summary>Chooses the converter and/or the processor the serializer uses for this type.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface, Inherited = true)]
    public sealed class fsObjectAttribute : Attribute
    {
        /// <summary>An fsBaseConverter subclass that reads and writes the whole type.</summary>
        public Type Converter;

        /// <summary>An fsObjectProcessor subclass whose hooks run around serializing the type.</summary>
        public Type Processor;

        public fsObjectAttribute()
        {
        }
    }

    /// <summary>Serializes this member even if it is not public, under the given name if one is given.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class fsPropertyAttribute : Attribute
    {
        public string Name;

        public fsPropertyAttribute()
            : this(string.Empty)
        {
        }

        public fsPropertyAttribute(string name)
        {
            Name = name;
        }
    }

    /// <summary>Leaves this member out of serialization.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class fsIgnoreAttribute : Attribute
    {
    }
}
