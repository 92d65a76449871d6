// Stand-in for the SDK's debug console marker (not available here): the command group a plug-in's debug method is
// listed under.
using System;

namespace Lantedor.Sdk.Diagnostics.Logging
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class UserCommandAttribute : Attribute
    {
        public UserCommandAttribute(string category)
        {
            Category = category;
        }

        public string Category { get; }
    }
}
