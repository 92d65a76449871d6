/*
 * Presents the system configuration as the top node of the partition view, reporting the root
 * partition guid and the Partition type. Expanding it moves to a worker thread, reads the root
 * partitions from the wrapped entity and returns them as the children to load.
 */
using System;
using System.Collections.Generic;
using Lantedor.Concurrency;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using static Lantedor.Synergis.Common.Guids;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// System configuration browser item used in entity browser partition view
    /// </summary>
    public class PartitionViewSystemConfigBrowserItem : PartitionBrowserItem
    {
        /// <inheritdoc />
        public override Guid Guid => RootPartition;

        /// <inheritdoc />
        public override EntityType Type => EntityType.Partition;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="workspace">Workspace</param>
        /// <param name="presenter">BrowserPresenter</param>
        /// <param name="systemConfig">System Config Business object</param>
        public PartitionViewSystemConfigBrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity systemConfig)
            : base(workspace, presenter, systemConfig) { }

        /// <inheritdoc />
        protected override IEnumerator<IContinuation> InternalExpandAsync()
        {
            // The remaining expansion steps run after switching to a worker thread through
            // ExpandThread.
            yield return WorkerThreadContinuation.Switch(ExpandThread);

            // Starts empty, so a wrapped entity that is not a system configuration expands to no
            // children.
            var rootPartitions = new List<Guid>();
            if (m_boEntity is IBOSystemConfiguration systemConfig)
            {
                rootPartitions = systemConfig.RootPartitions;
            }

            // The HashSet drops duplicate partition guids before they are returned.
            yield return new CallFlowReturn(new HashSet<Guid>(rootPartitions));
        }

        /// <inheritdoc />
        public override void UpdateIcon()
        {
            // Always shows the small partition image, whatever the wrapped entity's state,
            // matching the Partition type reported above.
            Icon = ImageProvider.GetImageSource(
                Extension.GetSmallImage(EntityType.Partition));
        }
    }
}
