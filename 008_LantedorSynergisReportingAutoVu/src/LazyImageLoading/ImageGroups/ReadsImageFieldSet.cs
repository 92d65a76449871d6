/*
 * Field set for plate read reports: the plate read alone yields the info, so the image key comes
 * from the read itself with no hit involved. A missing plate read column, or a cell that is not a
 * PlateRead, gives null.
 */
using System.Data;
using Lantedor.LicensePlateManagement.Interfaces;
using Lantedor.Synergis.Common.Interfaces.AutoVu;

namespace Lantedor.Synergis.Reporting.AutoVu.LazyImageLoading.ImageGroups
{
    public class ReadsImageFieldSet : LprImageFieldSet
    {
        /// <summary>
        /// This form leaves the tire or overview column null.
        /// </summary>
        public ReadsImageFieldSet(string plateReadColumn, string lprImageColumn, string contextImageColumn)
            : base(plateReadColumn, lprImageColumn, contextImageColumn) { }

        public ReadsImageFieldSet(string plateReadColumn, string lprImageColumn, string contextImageColumn, string tireOrOverviewColumn)
            : base(plateReadColumn, lprImageColumn, contextImageColumn, tireOrOverviewColumn)
        {
        }

        public override PlateReadInfo GetPlateReadInfo(DataRow row)
        {
            Guard.ArgumentNotNull(row, "row");

            if (!row.Table.Columns.Contains(PlateReadColumn))
                return null;

            var plateReadInfo = row[PlateReadColumn] as PlateRead;
            if (plateReadInfo != null)
            {
                return PlateReadInfo.New(plateReadInfo);
            }
            return null;
        }
    }
}
