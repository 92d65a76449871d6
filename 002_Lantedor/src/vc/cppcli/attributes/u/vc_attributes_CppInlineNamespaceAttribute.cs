/*
 * Declares the same small attribute class in each of twenty-two vc.cppcli.attributes
 * sub-namespaces, so every copy is a separate type. Each can be placed on an assembly any number
 * of times, and none keeps the string it is given; the argument survives only in the assembly's
 * attribute metadata.
 */
using System;

namespace vc.cppcli.attributes.u
{
    /// <summary>
    /// Limited to assembly targets; AllowMultiple lets one assembly list several instances, for
    /// example one per string value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    class CppInlineNamespaceAttribute : Attribute
    {
        /// <summary>
        /// The value parameter is discarded, so reading it back needs CustomAttributeData rather
        /// than an instance property.
        /// </summary>
        public CppInlineNamespaceAttribute(string value) { }
    }

}
namespace vc.cppcli.attributes.ag
{
    /// <summary>
    /// Same usage rule as above, but a distinct type because of its namespace.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    class CppInlineNamespaceAttribute : Attribute
    {
        public CppInlineNamespaceAttribute(string value) { }
    }

}
namespace vc.cppcli.attributes.ac
{
    /// <summary>
    /// Assembly-only and repeatable, like every other copy.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    class CppInlineNamespaceAttribute : Attribute
    {
        public CppInlineNamespaceAttribute(string value) { }
    }

}
namespace vc.cppcli.attributes.o
{
    /// <summary>
    /// Another separate type with the identical shape and usage.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    class CppInlineNamespaceAttribute : Attribute
    {
        public CppInlineNamespaceAttribute(string value) { }
    }

}
namespace vc.cppcli.attributes.f
{
    /// <summary>
    /// Same constructor behaviour: the string is accepted and dropped.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    class CppInlineNamespaceAttribute : Attribute
    {
        public CppInlineNamespaceAttribute(string value) { }
    }

}
namespace vc.cppcli.attributes.q
{
    /// <summary>
    /// Distinct from the same-named class in the other namespaces.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    class CppInlineNamespaceAttribute : Attribute
    {
        public CppInlineNamespaceAttribute(string value) { }
    }

}
namespace vc.cppcli.attributes.aj
{
    /// <summary>
    /// Applies only to assemblies; may appear many times.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    class CppInlineNamespaceAttribute : Attribute
    {
        public CppInlineNamespaceAttribute(string value) { }
    }

}
namespace vc.cppcli.attributes.g
{
    /// <summary>
    /// Identical shape; only the enclosing namespace differs.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    class CppInlineNamespaceAttribute : Attribute
    {
        public CppInlineNamespaceAttribute(string value) { }
    }

}
namespace vc.cppcli.attributes.ab
{
    /// <summary>
    /// Separate type, so its instances are listed apart from the others.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    class CppInlineNamespaceAttribute : Attribute
    {
        public CppInlineNamespaceAttribute(string value) { }
    }

}
namespace vc.cppcli.attributes.ak
{
    /// <summary>
    /// Same rule: assembly targets, multiple uses allowed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    class CppInlineNamespaceAttribute : Attribute
    {
        public CppInlineNamespaceAttribute(string value) { }
    }

}
namespace vc.cppcli.attributes.j
{
    /// <summary>
    /// The constructor argument again exists only in metadata.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    class CppInlineNamespaceAttribute : Attribute
    {
        public CppInlineNamespaceAttribute(string value) { }
    }

}
namespace vc.cppcli.attributes.aq
{
    /// <summary>
    /// Another namespace-specific copy of the same attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    class CppInlineNamespaceAttribute : Attribute
    {
        public CppInlineNamespaceAttribute(string value) { }
    }

}
namespace vc.cppcli.attributes.an
{
    /// <summary>
    /// Assembly-only, repeatable, stores nothing.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    class CppInlineNamespaceAttribute : Attribute
    {
        public CppInlineNamespaceAttribute(string value) { }
    }

}
namespace vc.cppcli.attributes.z
{
    /// <summary>
    /// Same shape, separate type for reflection lookups.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    class CppInlineNamespaceAttribute : Attribute
    {
        public CppInlineNamespaceAttribute(string value) { }
    }

}
namespace vc.cppcli.attributes.k
{
    /// <summary>
    /// Identical to the others apart from its namespace.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    class CppInlineNamespaceAttribute : Attribute
    {
        public CppInlineNamespaceAttribute(string value) { }
    }

}
namespace vc.cppcli.attributes.ae
{
    /// <summary>
    /// Distinct type; the usage rule is unchanged.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    class CppInlineNamespaceAttribute : Attribute
    {
        public CppInlineNamespaceAttribute(string value) { }
    }

}
namespace vc.cppcli.attributes.ao
{
    /// <summary>
    /// Repeatable on an assembly; the value is not kept.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    class CppInlineNamespaceAttribute : Attribute
    {
        public CppInlineNamespaceAttribute(string value) { }
    }

}
namespace vc.cppcli.attributes.ah
{
    /// <summary>
    /// Another copy with the same constructor and usage.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    class CppInlineNamespaceAttribute : Attribute
    {
        public CppInlineNamespaceAttribute(string value) { }
    }

}
namespace vc.cppcli.attributes.aa
{
    /// <summary>
    /// Separate type with identical assembly-only usage.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    class CppInlineNamespaceAttribute : Attribute
    {
        public CppInlineNamespaceAttribute(string value) { }
    }

}
namespace vc.cppcli.attributes.v
{
    /// <summary>
    /// Same shape; reflection sees it as its own type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    class CppInlineNamespaceAttribute : Attribute
    {
        public CppInlineNamespaceAttribute(string value) { }
    }

}
namespace vc.cppcli.attributes.am
{
    /// <summary>
    /// Assembly-only and repeatable, like the rest.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    class CppInlineNamespaceAttribute : Attribute
    {
        public CppInlineNamespaceAttribute(string value) { }
    }

}
namespace vc.cppcli.attributes.ap
{
    /// <summary>
    /// The last copy, identical apart from its namespace.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    class CppInlineNamespaceAttribute : Attribute
    {
        public CppInlineNamespaceAttribute(string value) { }
    }

}
