/*
 * Binds one group of DataRow columns, a plate read column plus up to three image columns, to the
 * plate read they show. Subclasses decide how a row becomes a PlateReadInfo, and both GetImageKey
 * and the DataRow SetImages go through that choice, so images only land on a row whose key
 * matches. SetImages on a DataRow fills empty cells and updates the PlateRead object. SetImages on
 * a RowConversion writes converted values instead.
 */
using System;
using System.Data;
using System.Windows.Media;
using Lantedor.LicensePlateManagement.Common.Images;
using Lantedor.LicensePlateManagement.Interfaces;
using Lantedor.Synergis.Common.Interfaces.AutoVu;

namespace Lantedor.Synergis.Reporting.AutoVu.LazyImageLoading.ImageGroups
{
    public abstract class LprImageFieldSet : ILprImageFieldSet
    {
        /// <summary>
        /// The three-column form leaves the tire or overview column null, which IsColumnIncluded,
        /// SetImageColumn and SetImageData all treat as absent.
        /// </summary>
        protected LprImageFieldSet(string plateReadColumn, string lprImageColumn, string contextImageColumn) : this(plateReadColumn, lprImageColumn, contextImageColumn, null)
        {
        }

        protected LprImageFieldSet(string plateReadColumn, string lprImageColumn, string contextImageColumn, string tireOrOverviewColumn)
        {
            Guard.ArgumentNotNull(plateReadColumn, "plateReadColumn");
            Guard.ArgumentNotNull(lprImageColumn, "lprImageColumn");
            Guard.ArgumentNotNull(contextImageColumn, "contextImageColumn");

            PlateReadColumn = plateReadColumn;
            LprImageColumn = lprImageColumn;
            ContextImageColumn = contextImageColumn;
            TireOrOverviewColumn = tireOrOverviewColumn;
        }

        public string ContextImageColumn { get; private set; }
        public string LprImageColumn { get; private set; }
        public string PlateReadColumn { get; private set; }
        public string TireOrOverviewColumn { get; private set; }

        /// <summary>
        /// <see cref="ILprImageFieldSet.GetImageKey"/>
        /// </summary>
        public LprImageDataKey GetImageKey(DataRow row)
        {
            return GetPlateReadInfo(row)?.ImageKey;
        }

        /// <summary>
        /// <see cref="ILprImageFieldSet.GetPlateReadInfo"/>
        /// </summary>
        public abstract PlateReadInfo GetPlateReadInfo(DataRow row);

        /// <summary>
        /// <see cref="ILprImageFieldSet.GetPlateRead"/>
        /// </summary>
        public PlateRead GetPlateRead(DataRow row)
        {
            Guard.ArgumentNotNull(row, "row");

            // A table lacking the plate read column gives null, and so does a cell holding
            // anything other than a PlateRead, DBNull included.
            if (!row.Table.Columns.Contains(PlateReadColumn))
                return null;

            var plateInfo = row[PlateReadColumn] as PlateRead;
            return plateInfo;
        }

        /// <summary>
        /// <see cref="ILprImageFieldSet.IsColumnIncluded"/>
        /// </summary>
        public bool IsColumnIncluded(string columnName)
        {
            // Matching ignores case, so "LprImage" matches "lprimage"; only image columns count,
            // never the plate read column.
            if (string.IsNullOrWhiteSpace(columnName)) return false;

            return ( string.Equals(LprImageColumn, columnName, StringComparison.InvariantCultureIgnoreCase) ||
                     string.Equals(ContextImageColumn, columnName, StringComparison.InvariantCultureIgnoreCase) ||
                     string.Equals(TireOrOverviewColumn, columnName, StringComparison.InvariantCultureIgnoreCase)
                );
        }

        /// <summary>
        /// <see cref="ILprImageFieldSet.SetImages"/>
        /// </summary>
        public bool SetImages(DataRow row, LprImageData imageData)
        {
            Guard.ArgumentNotNull(row, "row");
            Guard.ArgumentNotNull(imageData, "imageData");

            PlateReadInfo plateInfo = GetPlateReadInfo(row);
            // A row whose key differs from the image data's key is left alone, so one read's
            // images are never written into another read's row.
            if (plateInfo == null || !plateInfo.ImageKey.Equals(imageData.ImageKey))
            {
                return false;
            }

            PlateRead plateRead = plateInfo.PlateRead;

            // The single | operator runs all three setters even after one succeeds; the result is
            // true if any column was filled.
            return
                SetImageColumn(LprImageColumn, row, imageData.LprImage, img => { plateRead.LprImage = img; })
                | SetImageColumn(ContextImageColumn, row, imageData.ContextImage, img =>{plateRead.ContextImage = img;})
                | SetImageColumn(TireOrOverviewColumn, row, imageData.OverviewOrTireImage, img =>{plateRead.OverviewOrTireImage = img;});
        }

        /// <summary>
        /// <see cref="ILprImageFieldSet.SetImages"/>
        /// </summary>
        public bool SetImages(ReportResultBase.RowConversion rowConversion, LprImageData imageData)
        {
            PlateRead plateRead = GetPlateRead(rowConversion.Row);
            if (plateRead == null) return false;

            // No key is compared and no cell is checked for emptiness here; any non-null image
            // replaces the converted value, and true is returned once a plate read exists.
            SetImageData(LprImageColumn, imageData.LprImage, rowConversion);
            SetImageData(ContextImageColumn, imageData.ContextImage, rowConversion);

            // When a subclass declines, an empty array is passed rather than null, so SetImageData
            // still overwrites the converted value, with zero bytes.
            var overviewOrTireImage = ShouldSetTireOrOverviewImage(plateRead) ? imageData.OverviewOrTireImage : new byte[0];
            SetImageData(TireOrOverviewColumn, overviewOrTireImage, rowConversion);
            return true;
        }

        protected virtual bool ShouldSetTireOrOverviewImage(PlateRead plateReadInfo)
        {
            return true;
        }

        static void SetImageData(string columnName, byte[] imageData, ReportResultBase.RowConversion rowConversion)
        {
            // A null or empty column name marks an image this set does not have.
            if (string.IsNullOrEmpty(columnName)) return;

            ReportResultBase.RowValueConversion columnConversion = rowConversion[columnName];
            // Null image data or a missing conversion entry leaves the existing converted value in
            // place.
            if (columnConversion != null && imageData != null)
            {
                columnConversion.ConvertedValue = imageData;
            }
        }

        /// <summary>
        /// Update the column, but only if the column is null (lazy loading)
        /// </summary>
        bool SetImageColumn(string column, DataRow row, byte[] imageData, Action<ImageSource> plateReadAction)
        {
            // A cell that already holds a value is skipped, so an image loaded once is not written
            // again and the callback does not run.
            if (string.IsNullOrEmpty(column) ||
                !row.Table.Columns.Contains(column) ||
                row[column] != DBNull.Value)
                return false;

            row[column] = imageData;
            // The callback copies the extracted image onto the matching property of the row's
            // PlateRead, keeping that object in step with the cell.
            plateReadAction((ImageSource)ReportHelper.ExtractImage(imageData));
            return true;
        }
    }
}
