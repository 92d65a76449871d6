// Stand-in for the SDK's debug console marker (not available here): a method of a plug-in that the debug console may
// call by name.
using System;

namespace Lantedor.Sdk.Diagnostics.Logging
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class DebugMethodAttribute : Attribute
    {
        public string DisplayName { get; set; }

        public string Description { get; set; }

        public bool IsHidden { get; set; }

        public bool IsSecured { get; set; }
    }
}
