// Stand-in for the LPR server's contracts (not available here): the data a metadata field of the LPR settings belongs to.
namespace Lantedor.LicensePlateManagement.Common.Enumerations
{
    public enum MetadataType
    {
        Lpr,
        ultimate,
        License
    }
}
