/*
 * Returns a new NullImageExportManager or NullLazyImageLoader on each call and ignores both
 * arguments, so it can stand in wherever an ILprImageLoaderFactory is expected.
 */
using Lantedor.Epsilon.Common.Interfaces.Reporting;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Reporting.AutoVu.Exporting;

namespace Lantedor.Synergis.Reporting.AutoVu.LazyImageLoading.Factories
{
    class NullLprImageLoaderFactory : ILprImageLoaderFactory
    {
        public ILprImageExportManager CreateExportManager(IExportableReportResult reportContext, IFieldCollection reportFields)
        {
            return new NullImageExportManager();
        }

        public ILazyImageLoader CreateImageLoader(ILazyImageLoadReportResultData reportContext, IFieldCollection reportFields)
        {
            return new NullLazyImageLoader();
        }
    }
}
