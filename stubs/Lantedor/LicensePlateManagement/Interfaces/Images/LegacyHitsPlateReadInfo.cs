// Stand-in for the LPR image service's contracts (not available here): a read of a hit from a federated system of an
// older version, whose images are kept under the read with the hit's time.
using System;
using Lantedor.LicensePlateManagement.Common.Images;
using Lantedor.Synergis.Common.Interfaces.AutoVu;

namespace Lantedor.LicensePlateManagement.Interfaces.Images
{
    public class LegacyHitsPlateReadInfo : PlateReadInfo
    {
        public LegacyHitsPlateReadInfo(Guid readId, DateTime hitTimestamp, PlateRead plateRead)
            : base(new LprImageDataKey(readId, hitTimestamp), plateRead)
        {
        }
    }
}
