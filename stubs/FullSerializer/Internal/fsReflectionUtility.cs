// Stand-in for FullSerializer (namespace FullSerializer.Internal): fsReflectionUtility, the interface
// look-up the game's BetterListConverter calls.
using System;

namespace FullSerializer.Internal
{
    public static class fsReflectionUtility
    {
        /// <summary>
        /// The interface of the type that matches interfaceType; a generic type definition such as
        /// IEnumerable&lt;&gt; matches any of its constructed forms. Null when the type has none.
        /// </summary>
        public static Type GetInterface(Type type, Type interfaceType)
        {
            if (type.IsInterface && Matches(type, interfaceType))
            {
                return type;
            }
            foreach (Type candidate in type.GetInterfaces())
            {
                if (Matches(candidate, interfaceType))
                {
                    return candidate;
                }
            }
            return null;
        }

        private static bool Matches(Type candidate, Type interfaceType)
        {
            if (interfaceType.IsGenericTypeDefinition)
            {
                return candidate.IsGenericType && candidate.GetGenericTypeDefinition() == interfaceType;
            }
            return candidate == interfaceType;
        }
    }
}
