// Stand-in for the framework's reflection helpers (the framework assembly is not here).
using System;

namespace Lantedor
{
    public static class TypeExtensions
    {
        /// <summary>
        /// Whether the type is a class or structure that implements, or derives from, the given type.
        /// </summary>
        public static bool IsImplementationOf(this Type type, Type baseType)
        {
            return !type.IsInterface && baseType.IsAssignableFrom(type);
        }

        /// <summary>
        /// Gets the first attribute of type <typeparamref name="T"/> of the type (or of its base types); false when it has none.
        /// </summary>
        public static bool TryGetFirstAttribute<T>(this Type type, out T attribute) where T : Attribute
        {
            object[] attributes = type.GetCustomAttributes(typeof(T), true);
            attribute = attributes.Length > 0 ? (T)attributes[0] : null;
            return attribute != null;
        }

        /// <summary>
        /// Whether the type is, or derives from, a construction of the given open generic type
        /// (for example List&lt;int&gt; against List&lt;&gt;).
        /// </summary>
        public static bool IsSubclassOfRawGeneric(this Type type, Type genericType)
        {
            for (Type current = type; current != null && current != typeof(object); current = current.BaseType)
            {
                Type raw = current.IsGenericType ? current.GetGenericTypeDefinition() : current;
                if (raw == genericType)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
