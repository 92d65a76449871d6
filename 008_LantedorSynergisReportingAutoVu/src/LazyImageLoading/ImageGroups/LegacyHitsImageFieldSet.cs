/*
 * Hit field set that builds a different plate read info for reads from older federated devices. It
 * looks up the entity named by the plate read's DeviceId through the datastore proxy. For entities
 * that are unknown, not federated or without an original version, and for those whose streaming
 * version maps to SupportsNewImageQueries or later, it defers to HitsImageFieldSet. Otherwise it
 * builds a LegacyHitsPlateReadInfo from the plate read's own Id and the hit's timestamp.
 */
using System;
using System.Data;
using Lantedor.LicensePlateManagement.Interfaces;
using Lantedor.LicensePlateManagement.Interfaces.Images;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Interfaces.AutoVu;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Define = Lantedor.Synergis.Common.Config.Define;

namespace Lantedor.Synergis.Reporting.AutoVu.LazyImageLoading.ImageGroups
{
    public class LegacyHitsImageFieldSet : HitsImageFieldSet
    {
        private static readonly Version SupportsNewImageQueries = new Version(5,6);
        private readonly IDatastoreProxy m_proxy;

        public LegacyHitsImageFieldSet(string plateReadColumn, string lprImageColumn, string contextImageColumn, string tireOrOverviewColumn,
            string hitReadColumn,  IDatastoreProxy proxy)
            : base(plateReadColumn, lprImageColumn, contextImageColumn, tireOrOverviewColumn, hitReadColumn)
        {
            Guard.ArgumentNotNull(proxy, "proxy");
            m_proxy = proxy;
        }

        public override PlateReadInfo GetPlateReadInfo(DataRow row)
        {
            PlateRead plateRead = GetPlateRead(row);
            if (plateRead == null) return null;

            Guid entityId = plateRead.DeviceId;
            var entity = m_proxy.EntityManager.GetEntity<IBOEntity>(entityId);

            if (entity == null) return base.GetPlateReadInfo(row);
            if (!entity.IsFederated) return base.GetPlateReadInfo(row);
            if (entity.OriginalVersion == null) return base.GetPlateReadInfo(row);

            // Example: an original version that maps to 5.5 compares below 5.6 and falls through
            // to the legacy path, while one mapping to 5.6 or 6.0 takes the base path.
            if (Define.Product.GetVersionOfStreamingVersion(entity.OriginalVersion.Value) >= SupportsNewImageQueries)
            {
                return base.GetPlateReadInfo(row);
            }

            // Unlike the base class, this path needs only a HitRead here, because the plate read
            // was already found above.
            var hitInfo = row[HitReadColumn] as HitRead;
            if (hitInfo != null)
            {
                return new LegacyHitsPlateReadInfo(plateRead.Id, hitInfo.Timestamp, plateRead);
            }

            return null;
        }
    }
}
