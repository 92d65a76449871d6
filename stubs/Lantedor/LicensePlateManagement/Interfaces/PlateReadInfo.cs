// Stand-in for the LPR image service's contracts (not available here): a read whose images are asked for, under the key
// of the event (read or hit) that holds them.
using System;
using Lantedor.LicensePlateManagement.Common.Images;
using Lantedor.Synergis.Common.Interfaces.AutoVu;

namespace Lantedor.LicensePlateManagement.Interfaces
{
    public class PlateReadInfo
    {
        protected PlateReadInfo(LprImageDataKey imageKey, PlateRead plateRead)
        {
            ImageKey = imageKey;
            PlateRead = plateRead;
        }

        public LprImageDataKey ImageKey { get; }

        public PlateRead PlateRead { get; }

        /// <summary>
        /// A read, whose images are its own.
        /// </summary>
        public static PlateReadInfo New(PlateRead plateRead)
        {
            return new PlateReadInfo(new LprImageDataKey(plateRead.Id, plateRead.Timestamp), plateRead);
        }

        /// <summary>
        /// A read of an event (a hit), whose images are kept under the event.
        /// </summary>
        public static PlateReadInfo New(Guid eventId, DateTime eventTimestamp, PlateRead plateRead)
        {
            return new PlateReadInfo(new LprImageDataKey(eventId, eventTimestamp), plateRead);
        }
    }
}
