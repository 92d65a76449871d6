// Stand-in for the reporting framework (the framework assembly is not here): marks the filter that a report opened on an
// entity is set to (see ReportFilterBase.SetDefaultFilter).
using System;

namespace Lantedor.Synergis.Reporting.Filters
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class DefaultFilterAttribute : Attribute
    {
    }
}
