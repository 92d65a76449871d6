/*
 * Holds the hit rows and shapes them as they arrive. MergeResult first pairs each first-read image
 * column with its thumbnail column and appends custom columns, then hands the table to the base
 * result. MergeAssociatedColumns and RenameColumn are overrides that receive one column at a time.
 * They derive the displayed user, hit id, hit type, inventory location and post-match columns, and
 * defer renaming of hit tables to AutoVuReportHelper. The full constructor registers the same
 * image set on both the image loader and the export manager, so displayed and exported images use
 * the same columns.
 */
using System.Data;
using Lantedor.Sentinel.Common.DataSet;
using Lantedor.Sentinel.Common.Interfaces.AutoVu;
using Lantedor.Synergis.Common.Interfaces.AutoVu;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Reporting.AutoVu.LazyImageLoading.Factories;
using Lantedor.Synergis.Windows.Data.Fields;

namespace Lantedor.Synergis.Reporting.AutoVu
{
    /// <summary>
    /// Class used to add custom behavior when merging the result (append image rows, etc...)
    /// </summary>
    public class LprHitsReportResult : AutoVuSupportImagesReportResult
    {
        /// <summary>
        /// Empty constructor.
        /// </summary>
        public LprHitsReportResult()
            : base(new NullLprImageLoaderFactory(), new FieldCollection())
        {
        }

        /// <summary>
        /// Message constructor.
        /// </summary>
        /// <param name="imageLoaderFactory">The image loader factory.</param>
        /// <param name="reportFields">The list of report fields.</param>
        public LprHitsReportResult(ILprImageLoaderFactory imageLoaderFactory, IFieldCollection reportFields)
            : base(imageLoaderFactory, reportFields)
        {
            // The set named PlateRead1 maps the plate, context and tire image fields. Only this
            // constructor registers it; the empty constructor uses a null image loader factory and
            // registers nothing.
            ImageLoader.RegisterImageSet("PlateRead1", "LprPlateImage", "LprContextImage", "LprTireImage");
            m_imageExportManager.RegisterImageSet("PlateRead1", "LprPlateImage", "LprContextImage", "LprTireImage");
        }

        /// <summary>
        /// Merges a datatable resulting from a server query.
        /// </summary>
        /// <param name="dt">The resulting datatable.</param>
        public override bool MergeResult(DataTable dt)
        {
            if (dt != null)
            {
                // Only hit tables get their image and thumbnail columns synchronised before the
                // base merge.
                var hitTable = dt as AutoVuDataSet.HitsDataTable;
                if (hitTable != null)
                {
                    // Merge the rows of imagesthat have the same index.
                    // We need to process all the rows at once, since each image contains a NULL image value.
                    AutoVuReportHelper.SynchronizeImagesRows(dt, hitTable.Read1LprImageColumn, hitTable.Read1LprThumbnailImageColumn);
                    AutoVuReportHelper.SynchronizeImagesRows(dt, hitTable.Read1ContextImageColumn, hitTable.Read1ContextThumbnailImageColumn);
                    AutoVuReportHelper.SynchronizeImagesRows(dt, hitTable.Read1OverviewOrTireImageColumn, hitTable.Read1OverviewOrTireThumbnailImageColumn);

                    AutoVuReportHelper.AppendCustomColumns(Proxy, hitTable);
                }
            }

            return base.MergeResult(dt);
        }

        /// <summary>
        /// Merge the columns that needs to have extra lookups (such as entities).
        /// </summary>
        /// <param name="dataTable">table object that comes from a query.</param>
        /// <param name="dataColumn">column that's assigned to the data table object researced by the query.</param>
        /// <returns></returns>
        protected override bool MergeAssociatedColumns(DataTable dataTable, DataColumn dataColumn)
        {
            // A table that is not a hit table gets only the base result and the two helper merges.
            var hitTable = dataTable as AutoVuDataSet.HitsDataTable;
            if (hitTable == null)
            {
                return base.MergeAssociatedColumns(dataTable, dataColumn)
                    | AutoVuReportHelper.MergeLprHitId(Proxy, dataTable, dataColumn)
                    | AutoVuReportHelper.MergeLprHitType(Proxy, dataTable, dataColumn);
            }

            // Replace UserId N/A value with Read2UserId in case a manual entry was performed on the second plate.
            if (dataColumn.ColumnName == hitTable.Read1UserIdColumn.ColumnName)
            {
                // Iterate through all rows
                foreach (var hitsRow in hitTable)
                {
                    // If the second read is performed after the first read, update the user id (use second read user id).
                    if ((!hitsRow.IsRead2UserIdNull() && !hitsRow.IsRead2TimestampUtcNull() && !hitsRow.IsRead1TimestampUtcNull()) &&
                        (hitsRow.Read2TimestampUtc > hitsRow.Read1TimestampUtc))
                    {
                        // For example, if read 1 is at 10:00 and read 2 is at 10:05 with a user on
                        // read 2, the row shows read 2's user. Equal timestamps, or any of the
                        // three values being null, keep read 1's user.
                        hitsRow[hitTable.Read1UserIdColumn] = hitsRow.Read2UserId;
                    }
                }
            }

            // The base result and the two helper merges are combined with a non-short-circuit OR.
            // All three always run, and the method returns true if any of them handled the column.
            var baseResult = base.MergeAssociatedColumns(dataTable, dataColumn);

            baseResult |= AutoVuReportHelper.MergeLprHitId(Proxy, dataTable, dataColumn);
            baseResult |= AutoVuReportHelper.MergeLprHitType(Proxy, dataTable, dataColumn);

            // The inventory location is filled only while handling the read-1 zone column. It is
            // set for rows with both a zone id and a lot id whose zone resolves to an MLPI rule
            // with locations. For example, zone North with lot Row A gives "North - Row A", and an
            // unknown lot gives "North - " with an empty suffix.
            if (dataColumn.ColumnName == hitTable.Read1ZoneIdColumn.ColumnName)
            {
                DataColumn inventoryColumn = InsertColumn(dataTable, "InventoryLocation", typeof(string));

                foreach (var hitsRow in hitTable)
                {
                    if ((!hitsRow.IsRead1ZoneIdNull()) &&
                        (!hitsRow.IsRead1LotIdNull()))
                    {
                        var zone = Proxy.EntityManager.GetEntity<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOLprMlpiRule>(hitsRow.Read1ZoneId);

                        if ((zone != null) &&
                            (zone.Locations != null) &&
                            (zone.Locations.Count > 0))
                        {
                            zone.Locations.TryGetLocation(hitsRow.Read1LotId, out var location);

                            hitsRow[inventoryColumn.Ordinal] = $"{zone.Name} - {(location?.GetName() ?? string.Empty)}";
                        }
                    }
                }
            }
            else if (dataColumn.ColumnName == hitTable.ProcessedFlagColumn.ColumnName)
            {
                // IsPostMatched is true only when the processed flags include
                // PostMatchManuallyVerified; other set bits do not count.
                DataColumn newColumn = InsertColumn(dataTable, "IsPostMatched", typeof(bool));

                foreach (var hitsRow in hitTable)
                {
                    var postMatchFlags = (ProcessedWorkflowIds)hitsRow.ProcessedFlag;
                    hitsRow[newColumn.Ordinal] = postMatchFlags.HasFlag(ProcessedWorkflowIds.PostMatchManuallyVerified);
                }
            }

            return baseResult;
        }

        /// <summary>
        /// Rename the columns for a datatable coming from a query.
        /// </summary>
        /// <param name="dataTable">table object that come from a query.</param>
        /// <param name="dataColumn">column that's assigned to the data table object research by the query.</param>
        protected override void RenameColumn(DataTable dataTable, DataColumn dataColumn)
        {
            // A null table is rejected before any type check. A table that is not a hit table uses
            // the base renaming, and a hit table uses only the helper's renaming.
            if (dataTable == null)
                throw new System.ArgumentNullException(nameof(dataTable));

            var hitTable = dataTable as AutoVuDataSet.HitsDataTable;
            if (hitTable == null)
            {
                base.RenameColumn(dataTable, dataColumn);
                return;
            }

            AutoVuReportHelper.RenameColumn(hitTable, dataColumn);
        }
    }
}
