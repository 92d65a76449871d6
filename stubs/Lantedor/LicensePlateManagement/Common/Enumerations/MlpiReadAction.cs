// Stand-in for the LPR contracts (not available here): what is done to a read of a parking facility's inventory.
namespace Lantedor.LicensePlateManagement.Common.Enumerations
{
    public enum MlpiReadAction
    {
        Modify,
        Delete
    }
}
