namespace Lantedor.Synergis.Reporting.AutoVu.Exporting
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Lantedor.Threading.Tasks;

    /// <summary>
    /// The export image manager of a report result without images: it sets no images.
    /// </summary>
    public sealed class NullImageExportManager : ILprImageExportManager
    {
        public void RegisterImageSet(string plateReadField, string lprImageField, string contextImageField)
        {
        }

        public void RegisterImageSet(string plateReadField, string lprImageField, string contextImageField, string tireOrOverviewImageField)
        {
        }

        public Task SetImagesAsync(IList<ReportResultBase.RowConversion> rows, bool fullImages)
        {
            return TaskEx.CompletedTask;
        }

        public void Dispose()
        {
        }
    }
}
