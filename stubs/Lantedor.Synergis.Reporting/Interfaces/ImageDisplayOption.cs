// Stand-in for the client's printing contract (the host is not here): how the user chose to print an image column.
using Lantedor.Synergis.Reporting.RDL;

namespace Lantedor.Platform.Interfaces.Reporting
{
    public class ImageDisplayOption
    {
        public ImageDisplayOption(ReportDefinitionLanguageImageSizing sizing)
        {
            ReportDefinitionLanguageImageSizing = sizing;
        }

        public ReportDefinitionLanguageImageSizing ReportDefinitionLanguageImageSizing { get; }
    }
}
