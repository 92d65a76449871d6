// Stand-in for the reporting framework's cell controls (the framework assembly is not here): a report cell that shows a
// time (see GenericReportingDataTemplate).
using System.Windows.Controls;

namespace Lantedor.Synergis.Reporting.Templates
{
    public class DateTimeTemplateCtl : TextBlock
    {
    }
}
