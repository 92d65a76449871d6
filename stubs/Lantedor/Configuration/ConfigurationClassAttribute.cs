// Stand-in for the framework's configuration API (not available here): names the element that holds a settings class.
using System;

namespace Lantedor.Configuration
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ConfigurationClassAttribute : Attribute
    {
        public string DefaultName { get; set; }
    }
}
