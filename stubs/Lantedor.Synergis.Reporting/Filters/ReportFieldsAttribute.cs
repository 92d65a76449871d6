// Stand-in for the reporting framework (the framework assembly is not here): the result columns a filter is about.
using System;

namespace Lantedor.Synergis.Reporting.Filters
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ReportFieldsAttribute : Attribute
    {
        public ReportFieldsAttribute(params string[] fields)
        {
            Fields = fields ?? new string[0];
        }

        public string[] Fields { get; }
    }
}
