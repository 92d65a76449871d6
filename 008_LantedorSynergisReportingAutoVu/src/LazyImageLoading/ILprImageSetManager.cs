namespace Lantedor.Synergis.Reporting.AutoVu.LazyImageLoading
{
    using System.Collections.Generic;
    using System.Data;
    using Lantedor.LicensePlateManagement.Common.Images;
    using Lantedor.LicensePlateManagement.Interfaces;

    /// <summary>
    /// The image column sets of a report, and those of them shown.
    /// </summary>
    public interface ILprImageSetManager
    {
        IReadOnlyCollection<ILprImageFieldSet> VisibleImageFieldSets { get; }

        IReadOnlyCollection<ILprImageFieldSet> ImageFieldSets { get; }

        bool HasVisibleFields { get; }

        void RegisterImageSet(string plateReadField, string lprImageField, string contextImageField);

        void RegisterImageSet(string plateReadField, string lprImageField, string contextImageField, string tireOrOverviewImageField);

        /// <summary>
        /// The reads of a row whose images are shown.
        /// </summary>
        ICollection<PlateReadInfo> ExtractPlateReadInfo(DataRow row);

        /// <summary>
        /// Sets the images into the rows; true when it set some.
        /// </summary>
        bool SetImages(ICollection<DataRow> dataRows, ICollection<LprImageData> imageData);
    }
}
