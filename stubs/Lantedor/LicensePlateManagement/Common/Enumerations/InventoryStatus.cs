// Stand-in for the LPR server's contracts (not available here): the state of a parking lot inventory.
namespace Lantedor.LicensePlateManagement.Common.Enumerations
{
    public enum InventoryStatus
    {
        InProgress,
        Completed
    }
}
