// Stand-in for the LPR contracts (not available here): an inventory of a parking facility: the plates read in it between
// two times.
using System;
using Lantedor.LicensePlateManagement.Common.Enumerations;

namespace Lantedor.Platform.Interfaces.LicensePlateManagement
{
    public interface IMlpiInventory
    {
        short Id { get; }

        DateTime StartDate { get; }

        DateTime EndDate { get; }

        Guid ExternalSystemId { get; }

        InventoryStatus InventoryStatus { get; }

        bool IsPartial { get; }
    }
}
