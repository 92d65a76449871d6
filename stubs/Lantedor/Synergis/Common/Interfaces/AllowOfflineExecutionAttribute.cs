// Stand-in for the SDK's module marking (the framework assembly is not here): a plug-in that runs without a directory
// connection.
using System;

namespace Lantedor.Synergis.Common.Interfaces
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class AllowOfflineExecutionAttribute : Attribute
    {
    }
}
