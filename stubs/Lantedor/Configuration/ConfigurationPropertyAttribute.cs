// Stand-in for the framework's configuration API (not available here): the default of a setting and whether it must be given.
using System;

namespace Lantedor.Configuration
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ConfigurationPropertyAttribute : Attribute
    {
        public string Name { get; set; }

        public object DefaultValue { get; set; }

        public bool IsRequired { get; set; }
    }
}
