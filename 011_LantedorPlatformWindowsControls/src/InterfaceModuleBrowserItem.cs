namespace Lantedor.Platform.Windows.Controls
{
    using System;
    using System.Collections.Generic;
    using Lantedor.Concurrency;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Windows.Data.EntityBrowser;

    /// <summary>Browser Item for an Interface Module</summary>
    [EntityBrowserItem(EntityType.InterfaceModule)]
    public class InterfaceModuleBrowserItem : BrowserItem
    {
        /// <summary>Gets which flag are being monitored</summary>
        public override ValidFlags MonitoredValidFlags
        {
            get
            {
                return base.MonitoredValidFlags | ValidFlags.Status;
            }
        }

        /// <summary>BrowserItem for an InterfaceModule</summary>
        /// <param name="workspace">The workspace</param>
        /// <param name="presenter">The presenter</param>
        /// <param name="entity">The BO Entity</param>
        public InterfaceModuleBrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity entity)
            : base(workspace, presenter, entity as IBOInterfaceModule)
        {
            Children.Add(Empty);
        }

        /// <summary>Expands the item asynchronously.</summary>
        /// <returns>A series of async operations to schedule.</returns>
        protected override IEnumerator<IContinuation> InternalExpandAsync()
        {
            yield return WorkerThreadContinuation.Switch(ExpandThread);

            if (m_boEntity != null)
            {
                List<Guid> childGuids = null;
                var boInterfaceModule = m_boEntity as IBOInterfaceModule;
                if (boInterfaceModule != null)
                {
                    childGuids = new List<Guid>(boInterfaceModule.Devices);
                    childGuids.AddRange(boInterfaceModule.ChildInterfaceModules);
                }

                if (childGuids == null)
                    yield break;
                yield return new CallFlowReturn(new HashSet<Guid>(childGuids));
            }
        }

        /// <summary>Called when the item is invalidated</summary>
        /// <param name="flags">What flags are being invalidated</param>
        protected override void OnInvalidated(ValidFlags flags)
        {
            base.OnInvalidated(flags);

            var boInterfaceModule = m_boEntity as IBOInterfaceModule;
            if (boInterfaceModule != null)
            {
                if (flags.HasFlag(ValidFlags.Status))
                    UpdateIcon();
            }
        }
    }
}
