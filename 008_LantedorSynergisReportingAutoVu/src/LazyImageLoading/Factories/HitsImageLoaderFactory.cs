/*
 * Builds the image loaders and export managers for reports whose rows carry hit reads alongside
 * plate reads. The image service is resolved from the workspace once, in the constructor, and
 * every object the factory returns shares it. Each Create call builds a new set manager, and its
 * list of image sets starts empty. Loading uses HitsImageSetManager. Exporting uses
 * LegacyHitsImageSetManager, which also gets the workspace proxy so it can check the device entity
 * behind each read.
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
    /// Standard implementation of a ILprImageLoaderFactory for use with Hit reads
    /// </summary>
    public class HitsImageLoaderFactory : ILprImageLoaderFactory
    {
        readonly string m_hitReadColumn;
        readonly IWorkspace m_workspace;
        private readonly IAutoVuImageService m_imageService;

        /// <summary>
        /// Intialize the factory
        /// </summary>
        /// <param name="workspace">Workspace for resolving services</param>
        /// <param name="hitReadColumn">The column which contains HitReads</param>
        public HitsImageLoaderFactory(Lantedor.Workspace.IWorkspace workspace, string hitReadColumn)
        {
            Guard.ArgumentNotNull(workspace, "workspace");
            Guard.ArgumentNotNullOrEmptyString(hitReadColumn, "hitReadColumn");

            // The argument must also implement the IWorkspace imported above, or this explicit
            // cast throws InvalidCastException.
            m_workspace = (IWorkspace)workspace;
            m_imageService = workspace.Services.Get<IAutoVuImageService>();
            m_hitReadColumn = hitReadColumn;
        }

        /// <summary>
        /// <see cref="ILprImageLoaderFactory.CreateExportManager"/>
        /// </summary>
        public ILprImageExportManager CreateExportManager(IExportableReportResult reportContext, IFieldCollection reportFields)
        {
            // Export gets the legacy manager, so reads from older federated devices get a
            // LegacyHitsPlateReadInfo instead of the hit-keyed info used while loading.
            var setManager = new LegacyHitsImageSetManager(reportFields, m_hitReadColumn, m_workspace.Proxy);
            var errorTracker = new PopupExportErrorTracker(m_workspace);
            return new LprImageExportManager(reportContext, setManager, m_imageService, errorTracker);
        }

        /// <summary>
        /// <see cref="ILprImageLoaderFactory.CreateImageLoader"/>
        /// </summary>
        public ILazyImageLoader CreateImageLoader(ILazyImageLoadReportResultData reportContext, IFieldCollection reportFields)
        {
            var setManager = new HitsImageSetManager(reportFields, m_hitReadColumn);
            return new LprLazyImageLoader(reportContext, reportFields, m_imageService, setManager);
        }
    }
}
