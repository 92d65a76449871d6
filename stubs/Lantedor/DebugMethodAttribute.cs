// Stand-in for the framework's debug console marker (the framework assembly is not here): a method that the debug console may call by name.
using System;

namespace Lantedor
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class DebugMethodAttribute : Attribute
    {
        public string DisplayName { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Whether the console leaves the method out of its list.
        /// </summary>
        public bool IsHidden { get; set; }

        /// <summary>
        /// Whether the console asks for the user's rights before it calls the method.
        /// </summary>
        public bool IsSecured { get; set; }
    }
}
