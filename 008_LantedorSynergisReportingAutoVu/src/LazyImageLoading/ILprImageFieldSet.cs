namespace Lantedor.Synergis.Reporting.AutoVu.LazyImageLoading
{
    using System.Data;
    using Lantedor.LicensePlateManagement.Common.Images;
    using Lantedor.LicensePlateManagement.Interfaces;
    using Lantedor.Synergis.Common.Interfaces.AutoVu;

    /// <summary>
    /// The image columns of a read of a report row: the column of its PlateRead and those of its plate, context and tire
    /// or overview images.
    /// </summary>
    public interface ILprImageFieldSet
    {
        PlateReadInfo GetPlateReadInfo(DataRow row);

        LprImageDataKey GetImageKey(DataRow row);

        PlateRead GetPlateRead(DataRow row);

        bool IsColumnIncluded(string columnName);

        /// <summary>
        /// Sets the images of the row's read that are not set yet; true when it set some.
        /// </summary>
        bool SetImages(DataRow row, LprImageData imageData);

        /// <summary>
        /// Sets the printed images of a row being converted for printing.
        /// </summary>
        bool SetImages(ReportResultBase.RowConversion rowConversion, LprImageData imageData);
    }
}
