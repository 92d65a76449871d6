// Stand-in for the LPR server's contracts (not available here): which images a read or hit query returns.
namespace Lantedor.LicensePlateManagement.DataSet
{
    public enum RetrieveImagesOptions
    {
        None,
        Thumbnails,
        All
    }
}
