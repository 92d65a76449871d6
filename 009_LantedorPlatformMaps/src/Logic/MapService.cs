/*
 * The map service of the workspace. It lists the layers of the maps (one per layer that a kind of map item declares,
 * plus the layer of the fields of view and the default one), makes the views of map objects, and finds the maps whose
 * objects show an entity, letting the user pick one when several do. It also lets the user pick an entity on the map
 * of another entity, in the map picker dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Lantedor.Epsilon.Common.Interfaces.SharedComponents;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Controls;
using Lantedor.Platform.Maps.Layers;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Workspace;
using IMapObject = Lantedor.Platform.Interfaces.Maps.IMapObject;
using IMapObjectView = Lantedor.Platform.Interfaces.Maps.IMapObjectView;

namespace Lantedor.Platform.Maps.Logic
{
    public sealed class MapService : IMapService, ISharedComponent, IWorkspaceExtension
    {
        private const int DefaultLayerText = 12336;
        private const int FieldOfViewLayerText = 12332;

        private Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace m_workspace;
        private Window m_selectionPopup;

        public bool IsEntitySelectionPopupOpen => m_selectionPopup != null;

        public void Initialize(IWorkspace workspace)
        {
            m_workspace = (Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace)workspace;
            IsInUseChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool IsInUse => m_workspace != null;

        public event EventHandler IsInUseChanged;

        public IEnumerable<ILayerDescriptor> GetLayers()
        {
            var layers = new List<ILayerDescriptor>
            {
                new LayerDescriptor(DefaultMapLayers.DefaultId, TLanguage.GetString(DefaultLayerText), 0, m_workspace),
                new LayerDescriptor(DefaultMapLayers.FovId, TLanguage.GetString(FieldOfViewLayerText), 1, m_workspace)
            };
            foreach (MapLayerAttribute attribute in typeof(MapService).Assembly.GetTypes().Select(t => t.GetCustomAttribute<MapLayerAttribute>()).Where(a => a != null))
            {
                if (layers.All(l => l.Id != attribute.LayerId))
                {
                    layers.Add(new LayerDescriptor(attribute.LayerId, TLanguage.GetString(attribute.CaptionId), (int)Math.Min(attribute.MaximumScale, int.MaxValue), m_workspace));
                }
            }
            return layers;
        }

        public IList<IMapObjectView> CreateViews(IList<IMapObject> mapObjects, MapContext context)
        {
            if (m_workspace?.Proxy.EntityManager.GetEntity<IBOMap>(context.MapId) == null)
            {
                return null;
            }
            return mapObjects.Select(o => o.CreateView(context)).Where(v => v != null).ToList();
        }

        public IEnumerable<IBOEntity> GetAreasFromEntity(Guid entityId)
        {
            return GetAreasFromEntities(new[] { entityId });
        }

        public IEnumerable<IBOEntity> GetAreasFromEntities(IEnumerable<Guid> entityIds)
        {
            var entities = new HashSet<Guid>(entityIds);
            var entityManager = m_workspace?.Proxy.EntityManager;
            if (entityManager == null)
            {
                return new List<IBOEntity>();
            }
            return entityManager.GetEntityList(EntityType.Map)
                .Select(id => entityManager.GetEntity<IBOMap>(id))
                .Where(map => map != null && map.MapObjects.Any(o => o.Link.HasValue && entities.Contains(o.Link.Value)))
                .Cast<IBOEntity>()
                .ToList();
        }

        public IBOEntity SelectAreaFromEntity(Guid entityId)
        {
            return SelectAreaFromEntities(new[] { entityId });
        }

        /// <summary>
        /// The map that shows one of the entities; when several do, the user picks one in a list.
        /// </summary>
        public IBOEntity SelectAreaFromEntities(IEnumerable<Guid> entityIds)
        {
            List<IBOEntity> areas = GetAreasFromEntities(entityIds).ToList();
            if (areas.Count <= 1 || IsEntitySelectionPopupOpen)
            {
                return areas.FirstOrDefault();
            }
            var list = new ListBox { DisplayMemberPath = nameof(IBOEntity.Name), ItemsSource = areas, SelectedIndex = 0, MinWidth = 200 };
            m_selectionPopup = new Window
            {
                Content = list,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ResizeMode = ResizeMode.NoResize,
                Title = TLanguage.GetString(12127)
            };
            IBOEntity selected = null;
            list.MouseDoubleClick += (sender, e) =>
            {
                selected = list.SelectedItem as IBOEntity;
                m_selectionPopup.Close();
            };
            try
            {
                m_selectionPopup.ShowDialog();
            }
            finally
            {
                m_selectionPopup = null;
            }
            return selected;
        }

        public void CloseEntitySelectionPopup()
        {
            m_selectionPopup?.Close();
        }

        /// <summary>
        /// Shows the map (by default the first map that shows the entity) in the map picker dialog and waits for the user
        /// to pick an entity of the types, or the map; Guid.Empty when the user picks none.
        /// </summary>
        public Guid SelectEntityFromMap(Guid entity, Guid map, IEntityTypeCollection entityTypes)
        {
            if (map == Guid.Empty)
            {
                map = GetAreasFromEntity(entity).FirstOrDefault()?.EntityGuid ?? Guid.Empty;
            }
            if (m_workspace == null || map == Guid.Empty)
            {
                return Guid.Empty;
            }
            using (var dialog = new MapHostDlg())
            {
                dialog.Initialize(m_workspace, map, entity, entityTypes);
                var frame = new DispatcherFrame();
                dialog.Closed += (sender, e) => frame.Continue = false;
                dialog.Show();
                Dispatcher.PushFrame(frame);
                return dialog.HasSelectedEntity ? dialog.SelectedEntity : Guid.Empty;
            }
        }
    }
}
