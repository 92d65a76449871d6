/*
 * Field set for hit rows: a row yields plate read info only when it holds both a HitRead and a
 * PlateRead. That info takes the hit's Id and Timestamp rather than the plate read's own, so image
 * keys follow the hit. On export, only list hits keep their overview or tire image.
 */
using System.Data;
using Lantedor.LicensePlateManagement.Contracts.Enumerations;
using Lantedor.LicensePlateManagement.Interfaces;
using Lantedor.Synergis.Common.Interfaces.AutoVu;

namespace Lantedor.Synergis.Reporting.AutoVu.LazyImageLoading.ImageGroups
{
    public class HitsImageFieldSet : LprImageFieldSet
    {
        protected readonly string HitReadColumn;
        public HitsImageFieldSet(string plateReadColumn, string lprImageColumn, string contextImageColumn, string tireOrOverviewColumn, string hitReadColumn)
            : base(plateReadColumn, lprImageColumn, contextImageColumn, tireOrOverviewColumn)
        {
            Guard.ArgumentNotNullOrEmptyString(hitReadColumn, "hitReadColumn");
            HitReadColumn = hitReadColumn;
        }
        public override PlateReadInfo GetPlateReadInfo(DataRow row)
        {
            Guard.ArgumentNotNull(row, "row");
            // A table without the hit column gives no info at all, even if the plate read column
            // is present.
            if (!row.Table.Columns.Contains(HitReadColumn))
                return null;
            var hitInfo = row[HitReadColumn] as HitRead;
            var plateReadInfo = row[PlateReadColumn] as PlateRead;
            if (hitInfo != null && plateReadInfo != null)
            {
                return PlateReadInfo.New(hitInfo.Id, hitInfo.Timestamp, plateReadInfo);
            }
            return null;
        }
        protected override bool ShouldSetTireOrOverviewImage(PlateRead plateRead)
        {
            return plateRead != null && plateRead.HitType == HitType.List;
        }
    }
}
