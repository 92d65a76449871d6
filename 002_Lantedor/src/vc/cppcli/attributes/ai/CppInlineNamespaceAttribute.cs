/*
 * Repeatable assembly attribute whose constructor takes a name and keeps none of it.
 */
using System;

namespace vc.cppcli.attributes.ai
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    internal class CppInlineNamespaceAttribute : Attribute
    {
        public CppInlineNamespaceAttribute(string name)
        {
        }
    }
}
