// Stand-in for the reporting framework (the framework assembly is not here): the page layout a report prints on.
namespace Lantedor.Synergis.Reporting
{
    public enum PageLayout
    {
        Standard,
        Portrait,
        LandscapeLetter,
        VerticalShortLegal
    }
}
