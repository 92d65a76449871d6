/*
 * Builds image loaders and export managers for reports whose rows carry plate reads only. The
 * image service is resolved from the workspace once and shared by everything the factory returns.
 * Each Create call builds its own ReadsImageSetManager over the given fields, starting with no
 * image sets registered. No column name is needed, and loading and exporting use the same set
 * manager type, so both paths give a row the same image keys.
 */
using Lantedor.Epsilon.Common.Interfaces.Reporting;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.AutoVu;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Reporting.AutoVu.Exporting;
using Lantedor.Synergis.Reporting.AutoVu.LazyImageLoading.ImageGroups;

namespace Lantedor.Synergis.Reporting.AutoVu.LazyImageLoading.Factories
{
    /// <summary>
    /// Standard implementation of a ILprImageLoaderFactory for use with PlateReads
    /// </summary>
    public class ReadsImageLoaderFactory : ILprImageLoaderFactory
    {
        readonly IAutoVuImageService m_imageService;
        readonly IWorkspace m_workspace;

        /// <summary>
        /// Intialize the factory
        /// </summary>
        /// <param name="workspace">Workspace for resolving services</param>
        public ReadsImageLoaderFactory(Lantedor.Workspace.IWorkspace workspace)
        {
            Guard.ArgumentNotNull(workspace, "workspace");

            // Only the export path uses the workspace, to build the PopupExportErrorTracker; the
            // cast throws InvalidCastException if the argument does not implement the imported
            // IWorkspace.
            m_workspace = (IWorkspace)workspace;
            m_imageService = workspace.Services.Get<IAutoVuImageService>();
        }

        /// <summary>
        /// <see cref="ILprImageLoaderFactory.CreateImageLoader"/>
        /// </summary>
        public ILazyImageLoader CreateImageLoader(ILazyImageLoadReportResultData reportContext, IFieldCollection reportFields)
        {
            var setManager = new ReadsImageSetManager(reportFields);
            return new LprLazyImageLoader(reportContext, reportFields, m_imageService, setManager);
        }

        /// <summary>
        /// <see cref="ILprImageLoaderFactory.CreateExportManager"/>
        /// </summary>
        public ILprImageExportManager CreateExportManager(IExportableReportResult reportContext, IFieldCollection reportFields)
        {
            var setManager = new ReadsImageSetManager(reportFields);
            var errorTracker = new PopupExportErrorTracker(m_workspace);
            return new LprImageExportManager(reportContext, setManager, m_imageService, errorTracker);
        }
    }
}
