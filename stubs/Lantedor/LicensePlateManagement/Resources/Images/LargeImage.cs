// Stand-in for the LPR resources' image catalogue keys (not available here): the large images of the LPR reports,
// members as the code names them; ImageProvider resolves them.
namespace Lantedor.LicensePlateManagement.Resources.Images
{
    public enum LargeImage
    {
        Reports,
        LprHits,
        MlpiInventoryReport,
        SA_LoginRecorder,
        ic_lpr_reads_32x32
    }
}
