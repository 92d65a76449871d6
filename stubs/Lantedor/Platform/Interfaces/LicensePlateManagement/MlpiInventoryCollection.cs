// Stand-in for the LPR contracts (not available here): the inventories of a parking facility, found by their id.
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.Platform.Interfaces.LicensePlateManagement
{
    public class MlpiInventoryCollection : List<IMlpiInventory>
    {
        public bool TryGetInventory(short id, out IMlpiInventory inventory)
        {
            inventory = this.FirstOrDefault(i => i.Id == id);
            return inventory != null;
        }
    }
}
