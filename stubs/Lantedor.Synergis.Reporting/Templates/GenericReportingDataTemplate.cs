// Stand-in for the reporting framework's cell templates (the framework assembly is not here): the template of a report
// cell shown by a control of type <typeparamref name="T"/>: its text is the row's value of the field, as the user's time
// for a time.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Lantedor.Synergis.Windows.Data.Converters;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace Lantedor.Synergis.Reporting.Templates
{
    public class GenericReportingDataTemplate<T> : DataTemplate where T : TextBlock
    {
        public GenericReportingDataTemplate(IWorkspace workspace, string fieldName)
        {
            var cell = new FrameworkElementFactory(typeof(T));
            cell.SetBinding(TextBlock.TextProperty, new Binding("[" + fieldName + "]") { Converter = new UtcTimeToStringConverter(workspace, fieldName) });
            VisualTree = cell;
        }
    }
}
