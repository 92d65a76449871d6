// Stand-in for the directory client's entity contract (the framework assembly is not here): a mobile LPR inventory rule
// (a parking facility whose plates are counted): its locations (zone and row) and its inventories. The in-process
// directory answers them from the rule's child elements (see LprMlpiRuleTarget).
using Lantedor.Platform.Interfaces.LicensePlateManagement;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOLprMlpiRule : IBOEntity
    {
        MlpiLocationCollection Locations { get; }

        MlpiInventoryCollection Inventories { get; }
    }
}
