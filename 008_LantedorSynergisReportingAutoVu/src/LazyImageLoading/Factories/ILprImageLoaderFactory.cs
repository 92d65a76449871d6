namespace Lantedor.Synergis.Reporting.AutoVu.LazyImageLoading.Factories
{
    using Lantedor.Synergis.Common.Interfaces.Reporting;
    using Lantedor.Synergis.Reporting.AutoVu.Exporting;

    /// <summary>
    /// Makes the image loader of a report result and the image manager of its exports.
    /// </summary>
    public interface ILprImageLoaderFactory
    {
        ILazyImageLoader CreateImageLoader(ILazyImageLoadReportResultData reportContext, IFieldCollection reportFields);

        ILprImageExportManager CreateExportManager(IExportableReportResult reportContext, IFieldCollection reportFields);
    }
}
