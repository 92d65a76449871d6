/*
 * Base of the map items that show one entity as an icon. The Icon the template shows is refreshed
 * from the entity's custom icon when it has one, on initialization and whenever the entity id
 * changes; subclasses set their own icon and name the entity types they show.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Lantedor.Platform.Common.Core;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Helpers;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace Lantedor.Platform.Maps.Items
{
    public abstract class EntityMapItem : IdentityItem
    {
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register(nameof(Icon), typeof(ImageSource), typeof(EntityMapItem), new PropertyMetadata(null));

        public static readonly DependencyProperty StateColorProperty =
            DependencyProperty.Register(nameof(StateColor), typeof(Brush), typeof(EntityMapItem), new PropertyMetadata(null));

        /// <summary>
        /// State colors of an entity that is starting or in trouble, and of one that is offline.
        /// </summary>
        protected static readonly Brush WarningStateBrush = Frozen(new SolidColorBrush(Colors.Orange));

        protected static readonly Brush OfflineStateBrush = Frozen(new SolidColorBrush(Colors.Gray));

        /// <summary>
        /// The custom icon shown, or Guid.Empty; items compare it with their entity's to know when to reload the icon.
        /// </summary>
        protected Guid m_customIconId;

        protected EntityMapItem()
        {
        }

        protected EntityMapItem(Guid entityId)
            : base(entityId)
        {
        }

        protected EntityMapItem(MOEntity entity)
            : base(entity)
        {
        }

        protected EntityMapItem(MOEntity entity, bool signalReadyOnLoad)
            : base(entity, signalReadyOnLoad)
        {
        }

        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// The brush that marks the state of the entity (active, in trouble, offline) on the item.
        /// </summary>
        public Brush StateColor
        {
            get { return (Brush)GetValue(StateColorProperty); }
            set { SetValue(StateColorProperty, value); }
        }

        public override void Initialize(IWorkspace workspace, IMapInstance mapInstance)
        {
            base.Initialize(workspace, mapInstance);
            RefreshCustomIcon();
        }

        protected override void OnEntityIdChanged()
        {
            base.OnEntityIdChanged();
            RefreshCustomIcon();
        }

        /// <summary>
        /// Colors the item with the color its map object gives the entity's current state, or its own background.
        /// </summary>
        protected void UpdateBackgroundState()
        {
            if (Proxy != null)
            {
                Background = ItemColorHelper.GetShapeColor(Proxy, m_entityId, ItemStateColors, (m_mapObject as MapObject)?.Background ?? Background);
            }
        }

        private static Brush Frozen(Brush brush)
        {
            brush.Freeze();
            return brush;
        }

        /// <summary>
        /// Shows the entity's custom icon when it has one; otherwise the icon is left as it is.
        /// </summary>
        protected virtual void RefreshCustomIcon()
        {
            IBOEntity entity = Proxy?.EntityManager.GetEntity<IBOEntity>(m_entityId);
            if (entity != null && entity.CustomIcon != Guid.Empty)
            {
                m_customIconId = entity.CustomIcon;
                Icon = EntityImage.GetLargeImage(Proxy, m_entityId, false, false, m_customIconId);
            }
        }
    }
}
