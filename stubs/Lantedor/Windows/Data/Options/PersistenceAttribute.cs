// Stand-in for the UI framework's options persistence (the framework assembly is not here): marks an option (a
// property of an options extension) as saved; the derived attribute tells where.
using System;

namespace Lantedor.Windows.Data.Options
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
    public abstract class PersistenceAttribute : Attribute
    {
    }
}
