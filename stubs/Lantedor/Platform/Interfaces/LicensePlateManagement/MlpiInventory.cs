// Stand-in for the LPR contracts (not available here): an inventory of a parking facility.
using System;
using Lantedor.LicensePlateManagement.Common.Enumerations;

namespace Lantedor.Platform.Interfaces.LicensePlateManagement
{
    public class MlpiInventory : IMlpiInventory
    {
        public short Id { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public Guid ExternalSystemId { get; set; }

        public InventoryStatus InventoryStatus { get; set; }

        public bool IsPartial { get; set; }
    }
}
