// Stand-in for the reporting framework (the framework assembly is not here): what a report offers when printed.
namespace Lantedor.Synergis.Reporting
{
    public class ReportPrintCapabilities
    {
        public bool HasFullResolutionImages { get; set; }

        public bool SupportsEnhancedImages { get; set; }
    }
}
