// Stand-in for the platform's plug-in contract (the framework assembly is not here): the ids of the kinds of shared
// components of a monitor.
using System;

namespace Lantedor.Epsilon.Common.Interfaces.SharedComponents
{
    public static class SharedComponents
    {
        public static readonly Guid MappingEngine = new Guid("{5B0D8C61-2E4F-4A73-9D1B-6C3E8F27A940}");
    }
}
