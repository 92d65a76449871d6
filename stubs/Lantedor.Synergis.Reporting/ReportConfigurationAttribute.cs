// Stand-in for the reporting framework (the framework assembly is not here): the configuration class of a report's
// settings.
using System;

namespace Lantedor.Synergis.Reporting
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ReportConfigurationAttribute : Attribute
    {
        public ReportConfigurationAttribute(Type configurationType)
        {
        }
    }
}
