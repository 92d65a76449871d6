// Stand-in for the reporting framework (the framework assembly is not here): marks a property of a report filter as a
// filter the user sets: its title (a string resource), whether it must be set, the filter control that edits it, its
// order and the parameters handed to the control.
using System;

namespace Lantedor.Synergis.Reporting.Filters
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ReportFilterAttribute : Attribute
    {
        public ReportFilterAttribute(int titleId, bool isMandatory, Type filterType, params object[] parameters)
            : this(titleId, isMandatory, filterType, 0, parameters)
        {
        }

        public ReportFilterAttribute(int titleId, bool isMandatory, Type filterType, int order, params object[] parameters)
        {
        }
    }
}
