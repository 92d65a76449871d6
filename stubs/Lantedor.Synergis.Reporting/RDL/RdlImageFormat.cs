// Stand-in for the reporting framework's report definitions (the framework assembly is not here): the format of an image
// embedded in a report definition (RDL).
namespace Lantedor.Synergis.Reporting.RDL
{
    public enum RdlImageFormat
    {
        Bmp,
        Jpeg,
        Gif,
        Png
    }
}
