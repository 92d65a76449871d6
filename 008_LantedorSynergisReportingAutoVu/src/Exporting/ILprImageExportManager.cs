namespace Lantedor.Synergis.Reporting.AutoVu.Exporting
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// Sets the images of the reads of the rows a report exports.
    /// </summary>
    public interface ILprImageExportManager : IDisposable
    {
        void RegisterImageSet(string plateReadField, string lprImageField, string contextImageField);

        void RegisterImageSet(string plateReadField, string lprImageField, string contextImageField, string tireOrOverviewImageField);

        /// <summary>
        /// Sets the printed images of the rows being converted, full size or thumbnails.
        /// </summary>
        Task SetImagesAsync(IList<ReportResultBase.RowConversion> rows, bool fullImages);
    }
}
