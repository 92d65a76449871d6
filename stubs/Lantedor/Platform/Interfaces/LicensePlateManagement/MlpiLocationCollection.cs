// Stand-in for the LPR contracts (not available here): the locations of a parking facility, found by their id.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.Platform.Interfaces.LicensePlateManagement
{
    public class MlpiLocationCollection : List<MlpiLocation>
    {
        public bool TryGetLocation(Guid id, out MlpiLocation location)
        {
            location = this.FirstOrDefault(l => l.Id == id);
            return location != null;
        }
    }
}
