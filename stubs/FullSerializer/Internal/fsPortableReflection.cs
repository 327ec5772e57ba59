// Stand-in for FullSerializer (namespace FullSerializer.Internal): fsPortableReflection, the reflection
// helper the game's BetterListConverter calls.
using System;
using System.Reflection;

namespace FullSerializer.Internal
{
    public static class fsPortableReflection
    {
        private const BindingFlags DeclaredFlags =
            BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;

        /// <summary>The first method of that name declared by the type itself (not inherited), or null.</summary>
        public static MethodInfo GetDeclaredMethod(Type type, string methodName)
        {
            foreach (MethodInfo method in type.GetMethods(DeclaredFlags))
            {
                if (method.Name == methodName)
                {
                    return method;
                }
            }
            return null;
        }
    }
}
