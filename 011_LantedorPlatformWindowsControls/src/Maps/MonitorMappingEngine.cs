using System;
using Lantedor.Mapping.Interface;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.XmlBusinessObjects.ExternalSystem;
using EpsilonWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace Lantedor.Platform.Windows.Controls.Maps
{
    /// <summary>
    /// The mapping engine of a monitor: its map control shows a map engine of the kind that serves the system's default
    /// map, on which the monitor's pages show their events and draw their regions.
    /// </summary>
    public class MonitorMappingEngine : MappingEngineBase
    {
        public MonitorMappingEngine(Lantedor.Epsilon.Common.Interfaces.Monitors.IMonitor monitor)
            : base(monitor)
        {
            m_map = new MapControl();
        }

        /// <summary>
        /// Gets the control that shows the map.
        /// </summary>
        public MapControl Map
        {
            get { return m_map; }
        }

        /// <summary>
        /// Shows the map with a new engine of the given kind.
        /// </summary>
        public override void SetMapEngine(MappingType mapType)
        {
            IMapEngine engine = m_map.MapEngine;
            if (engine != null)
            {
                engine.Ready -= OnEngineReady;
                engine.ViewChanged -= OnEngineViewChanged;
            }
            engine = MappingHelper.Instance.Create(Workspace, mapType);
            if (engine != null)
            {
                MappingHelper.ConfigureMapEngine(((EpsilonWorkspace)Workspace).Proxy, engine);
                engine.Ready += OnEngineReady;
                engine.ViewChanged += OnEngineViewChanged;
            }
            m_map.Engine = engine;
            if (engine != null && engine.IsMapLoaded)
            {
                OnMapLoaded();
            }
        }

        protected override void Create()
        {
            XmlMapManagement settings = MappingHelper.GetMapManagementSettings(Workspace);
            IBOMap map = settings == null ? null : ((EpsilonWorkspace)Workspace).Proxy.EntityManager.GetEntity<IBOMap>(settings.DefaultMapId);
            SetMapEngine(MappingHelper.Instance.FindMappingType(map == null ? Guid.Empty : map.ProviderId));
            base.Create();
        }

        private void OnEngineReady(object sender, EventArgs e)
        {
            OnMapLoaded();
        }

        private void OnEngineViewChanged(object sender, EventArgs e)
        {
            OnMapViewChanged();
        }
    }
}
