using System;
using System.Collections.Generic;
using System.Linq;

using Lantedor.Concurrency;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.EntityBrowser;

namespace Lantedor.Platform.Windows.Controls {
    /// <summary>
    /// Browser node for the network entity.
    /// </summary>
    [EntityBrowserItem(EntityType.Network)]

    public class NetworkBrowserItem : BrowserItem {
        public NetworkBrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity entity)
            : base(workspace, presenter, entity as IBONetwork) {

            // Add a dummy empty child to prevent clients from expanding the type without first loading it properly
            Children.Add(BrowserItem.Empty);
        }

        /// <summary>
        /// Executes the expand logic asynchronously
        /// </summary>
        protected override System.Collections.Generic.IEnumerator<IContinuation> InternalExpandAsync() {
            yield return WorkerThreadContinuation.Switch(ExpandThread);

            var network = m_boEntity as IBONetwork;

            if (network != null) {
                yield return new CallFlowReturn(new HashSet<Guid>(network.HierarchicalChildren));
            }
        }

        public override ValidFlags MonitoredValidFlags {
            get {
                return base.MonitoredValidFlags |
                       ValidFlags.HierarchicalParents;
            }
        }
    }

    [EntityBrowserItem(EntityType.SystemConfiguration)]
    public class SystemConfigurationBrowserItem : BrowserItem {
        public override int? LogicalId {
            get {
                return null;
            }

            set {
                // Nothing to do
            }
        }

        protected override string UniqueIdentifier {
            get {
                return Presenter.ViewType == typeof(EntityBrowserFlatView)
                    ? base.UniqueIdentifier
                    : " 0000" + base.UniqueIdentifier;
            }
        }

        private readonly int m_maxSystemsWarning = 100;

        public SystemConfigurationBrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter,
                                              IBOSystemConfiguration boSystemConfig)
            : base(workspace, presenter, boSystemConfig) {

            // Add a dummy empty child to prevent clients from expanding the type without first loading it properly
            Children.Add(BrowserItem.Empty);
            m_maxSystemsWarning = (int)Lantedor.Synergis.Configuration.ApplicationSettings.Reporting.Settings.MaxSystemsWarning;
            EvaluateIsCheckable();
        }

        protected override void OnInvalidated(ValidFlags flags) {
            base.OnInvalidated(flags);
            if (flags.HasFlag(ValidFlags.Icon)) {
                UpdateIcon();
            }
        }

        protected override void OnIsExpandedChanged() {
            EvaluateIsCheckable();
        }

        /// <summary>
        /// Evaluates whether the item should be checkable.
        /// The item is not checkable if the operator is not an administrator and there are more federated systems than the MaxSystemsWarning setting.
        /// </summary>
        private void EvaluateIsCheckable() {
            bool isCheckable = true;
            if (!Proxy.IsAdministrator) {
                IBOSystemConfiguration systemConfiguration = m_proxy.EntityManager.SystemConfiguration;
                if (systemConfiguration != null) {
                    var mainSystems = systemConfiguration.HierarchicalChildren;
                    if (mainSystems != null) {
                        var systemCount = 0;
                        foreach (Guid systemGuid in mainSystems) {
                            IBOArea area = Proxy.EntityManager.GetEntity<IBOArea>(systemGuid);

                            if (area != null && area.IsFederatedDirectory) {
                                systemCount++;
                            }
                        }

                        isCheckable = systemCount <= m_maxSystemsWarning;
                    }
                }
            }

            IsCheckable = isCheckable;
        }
    }
}
