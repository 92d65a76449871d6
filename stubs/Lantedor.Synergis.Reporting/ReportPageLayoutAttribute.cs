// Stand-in for the reporting framework (the framework assembly is not here): the page layout a report prints on.
using System;

namespace Lantedor.Synergis.Reporting
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ReportPageLayoutAttribute : Attribute
    {
        public ReportPageLayoutAttribute(PageLayout layout)
        {
            Layout = layout;
        }

        public PageLayout Layout { get; }
    }
}
