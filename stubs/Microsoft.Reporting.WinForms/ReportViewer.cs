// Stand-in for the report viewer control (a renderer, not rebuilt here): holds the local report that the client fills
// and refreshes.
namespace Microsoft.Reporting.WinForms
{
    public class ReportViewer
    {
        public LocalReport LocalReport { get; private set; } = new LocalReport();
    }
}
