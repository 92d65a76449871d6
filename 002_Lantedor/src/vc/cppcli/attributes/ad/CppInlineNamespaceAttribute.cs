/*
 * Repeatable assembly attribute; its constructor accepts a name but stores nothing.
 */
using System;

namespace vc.cppcli.attributes.ad
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    internal class CppInlineNamespaceAttribute : Attribute
    {
        public CppInlineNamespaceAttribute(string name)
        {
        }
    }
}
