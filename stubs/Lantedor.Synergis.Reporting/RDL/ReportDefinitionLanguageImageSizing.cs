// Stand-in for the reporting framework's report definitions (the framework assembly is not here): how an image of a report
// definition (RDL) fills its box.
namespace Lantedor.Synergis.Reporting.RDL
{
    public enum ReportDefinitionLanguageImageSizing
    {
        AutoSize,
        Fit,
        FitProportional,
        Clip
    }
}
