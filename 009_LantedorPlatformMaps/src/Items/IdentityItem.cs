/*
 * Resolves a map item's linked entity through the datastore proxy and mirrors its name and
 * maintenance flag into dependency properties that templates can bind to. The EntityId change
 * callback caches the id in m_entityId. Each id change, each initialization and each invalidation
 * re-reads the entity, so the name and the flag follow the datastore. Tooltips are rebuilt off the
 * UI thread whenever the template's PART_Grid is about to open one; the handler is hooked in
 * OnApplyTemplate and unhooked in Dispose. Visibility is decided first from the state colours, and
 * the context menu gains a hide-events entry when the entity allows it.
 */
namespace Lantedor.Platform.Maps.Items
{
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Platform.Interfaces.Maps;
    using Lantedor.Platform.Maps.Controls.Menu;
    using Lantedor.Platform.Maps.Helpers;
    using Lantedor.Platform.Maps.MapObjects;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Routables.Events;
    using Lantedor.Threading.Tasks;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// Provides a base identity map item.
    /// </summary>
    public abstract class IdentityItem : MapItem, IIdentityItem
    {
        /// <summary>
        /// Gets the supported entity types.
        /// </summary>
        public abstract IList<EntityType> SupportedEntityTypes { get; }

        /// <summary>
        /// Entity's GUID
        /// </summary>
        protected Guid m_entityId;

        #region Dependency Properties
        /// <summary>
        /// Entity Id
        /// </summary>
        public static readonly DependencyProperty EntityIdProperty =
            DependencyProperty.Register(nameof(EntityId), typeof(Guid), typeof(IdentityItem), new PropertyMetadata(Guid.Empty, OnPropertyEntityIdChanged));

        /// <summary>
        /// Entity Name
        /// </summary>
        public static readonly DependencyProperty EntityNameProperty =
            DependencyProperty.Register(nameof(EntityName), typeof(string), typeof(IdentityItem), new PropertyMetadata(string.Empty, OnPropertyEntityNameChanged));

        /// <summary>
        /// Is In Maintenance Properties
        /// </summary>
        public static readonly DependencyProperty IsInMaintenanceProperty =
            DependencyProperty.Register(nameof(IsInMaintenance), typeof(bool), typeof(IdentityItem), new PropertyMetadata(false));

        /// <summary>
        /// The Item State Colors.
        /// </summary>
        public static readonly DependencyProperty ItemStateColorsProperty =
            DependencyProperty.Register(nameof(ItemStateColors), typeof(List<MapItemStateColor>), typeof(IdentityItem), new PropertyMetadata(null));

        /// <summary>
        /// Is state visible
        /// </summary>
        public static readonly DependencyProperty IsStateVisibleProperty =
            DependencyProperty.Register(nameof(IsStateVisible), typeof(bool), typeof(IdentityItem), new PropertyMetadata(true));
        #endregion

        #region Properties
        /// <summary>
        /// Entity Id
        /// </summary>
        public Guid EntityId
        {
            // Returns the cached field rather than the dependency property value;
            // OnPropertyEntityIdChanged keeps the two equal after each SetValue that changes the
            // value.
            get { return m_entityId; }
            set
            {
                // Setting the same Guid again raises no change callback, so no Update runs in that
                // case.
                SetValue(EntityIdProperty, value);
            }
        }

        /// <summary>
        /// Entity name
        /// </summary>
        public string EntityName
        {
            get { return (string)GetValue(EntityNameProperty); }
            // Only this class and its subclasses set the name, normally from the resolved entity
            // in Update or OnInvalidated.
            protected set { SetValue(EntityNameProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the item is in maintenance mode.
        /// </summary>
        public bool IsInMaintenance
        {
            get { return (bool)GetValue(IsInMaintenanceProperty); }
            set { SetValue(IsInMaintenanceProperty, value); }
        }

        /// <summary>
        /// Collection of linked entities if any
        /// </summary>
        public virtual IList<Guid> LinkedEntities { get { return new List<Guid>(); } }

        /// <summary>
        /// Gets a value indicating whether this item supports hidden events.
        /// If the entity has links and was hidden the events would not be shown from the item e.g. Elevator Group
        /// </summary>
        protected virtual bool SupportHideEvents
        {
            get
            {
                // Each call to GetEntityType does its own proxy lookup. An unresolved entity
                // yields EntityType.None, which passes both tests, so it counts as supporting
                // hidden events.
                return GetEntityType() != EntityType.ElevatorGroupEntity && GetEntityType() != EntityType.EmergencyAction;
            }
        }

        /// <summary>
        /// Gets or sets the item state colors.
        /// </summary>
        /// <value>
        /// The item state colors.
        /// </value>
        public List<MapItemStateColor> ItemStateColors
        {
            get { return (List<MapItemStateColor>)GetValue(ItemStateColorsProperty); }
            set { SetValue(ItemStateColorsProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the state of the item is visible
        /// </summary>
        public bool IsStateVisible
        {
            get { return (bool)GetValue(IsStateVisibleProperty); }
            set { SetValue(IsStateVisibleProperty, value); }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="IdentityItem"/> class.
        /// </summary>
        protected IdentityItem() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IdentityItem"/> class.
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        protected IdentityItem(Guid entityId)
        {
            EntityId = entityId;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IdentityItem"/> class.
        /// </summary>
        /// <param name="mapObject">The map object.</param>
        protected IdentityItem(MapObject mapObject)
            : base(mapObject, true)
        {
            // A map object supplies the saved colours, background and state visibility. Without
            // one, the item starts with no state colours, a blue background and a visible state.
            if (mapObject != null)
            {
                ItemStateColors = mapObject.StateColors;
                Background = mapObject.Background;
                IsStateVisible = mapObject.IsStateVisible;
            }
            else
            {
                ItemStateColors = new List<MapItemStateColor>();
                Background = new SolidColorBrush(Colors.Blue);
                IsStateVisible = true;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IdentityItem"/> class.
        /// </summary>
        /// <param name="entity">The entity.</param>
        protected IdentityItem(MOEntity entity) : base(entity, true)
        {
            // entity must not be null because Link is read directly; a missing Link gives
            // Guid.Empty, which leaves the item without a resolvable entity.
            EntityId = entity.Link.GetValueOrDefault();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IdentityItem"/> class.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="signalReadyOnLoad">Indicates that the invalidation is done so the map item will be rendered when Mapplet will be ready.</param>
        protected IdentityItem(MOEntity entity, bool signalReadyOnLoad = true) : base(entity, signalReadyOnLoad)
        {
            // Same as the single-argument form but lets the caller choose signalReadyOnLoad; a
            // missing Link again gives Guid.Empty.
            EntityId = entity.Link.GetValueOrDefault();
        }

        /// <summary>
        /// User defined object is disposing, dispose managed resources.
        /// </summary>
        /// <param name="disposing">If true, indicates that the method is being called because its explicit call. Otherwise, if false, the garbage collector is calling dispose by itself.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unhooks the handler attached in OnApplyTemplate so the template grid no longer
                // calls back into a disposed item.
                if (GetTemplateChild("PART_Grid") is FrameworkElement grid)
                {
                    grid.ToolTipOpening -= OnContentTooltipOpening;
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Called if EntityId property change.
        /// </summary>
        /// <param name="d">The sender object.</param>
        /// <param name="e">The instance containing the event data.</param>
        private static void OnPropertyEntityIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var entity = d as IdentityItem;

            if (entity != null)
            {
                // Caches the new id before calling the virtual hook, so overrides and Update
                // already see it in m_entityId.
                entity.m_entityId = (Guid)e.NewValue;
                entity.OnEntityIdChanged();
            }
        }

        /// <summary>
        /// Called when the EntityName is changed.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnPropertyEntityNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var entity = d as IdentityItem;

            if (entity != null)
            {
                entity.OnEntityNameChanged();
            }
        }

        /// <summary>
        /// Invoked when a new template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Tooltip text is built only when the grid is about to show a tooltip; if the template
            // has no PART_Grid, no refresh is hooked at all.
            if (GetTemplateChild("PART_Grid") is FrameworkElement grid)
            {
                grid.ToolTipOpening += OnContentTooltipOpening;
            }
        }

        /// <summary>
        /// Called when the content tooltip opening.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.ToolTipEventArgs"/> instance containing the event data.</param>
        protected virtual void OnContentTooltipOpening(object sender, ToolTipEventArgs e)
        {
            // The handler does not wait, so the tooltip opens with the current text and
            // ToolTipText is replaced when the lookup finishes.
            TaskEx.FireAndForget(UpdateToolTipText());
        }

        /// <summary>
        /// Called when the EntityId is changed.
        /// </summary>
        protected virtual void OnEntityIdChanged()
        {
            // Reads back the value the callback already cached, then refreshes the name and
            // maintenance flag for the new id.
            m_entityId = EntityId;

            // Update the entity informations
            Update(null);
        }

        /// <summary>
        /// Called when the map object is invalidated.
        /// </summary>
        /// <param name="flags">A combination of invalidation flags.</param>
        /// <param name="isLocalUpdate">if set to <c>true</c> the update come from local MM side, if false it has come from another client.</param>
        protected override void OnInvalidated(MapObjectValidFlags flags, bool isLocalUpdate)
        {
            base.OnInvalidated(flags, isLocalUpdate);

            string name = string.Empty;
            bool maintenance = false;

            // Only MOEntity map objects carry a link; for other map objects the current id is
            // kept.
            if (MapObject is MOEntity entity)
            {
                // If the link differs, this goes through the change callback and
                // OnEntityIdChanged, which already runs Update once before the lookup below.
                EntityId = entity.Link.GetValueOrDefault();
                m_entityId = EntityId;
            }

            // With no proxy the lookup is skipped and the name and flag are reset to empty and
            // false, whereas Update leaves them unchanged in that case.
            var boEntity = Proxy?.EntityManager.GetEntity<IBOEntity>(m_entityId);
            if (boEntity != null)
            {
                name = boEntity.Name;
                maintenance = boEntity.IsInMaintenance;
            }

            EntityName = name;
            IsInMaintenance = maintenance;
        }

        /// <summary>
        /// Called when the EntityName is changed.
        /// </summary>
        private void OnEntityNameChanged()
        {
            // Only fills an empty tooltip, so a tooltip already built by UpdateToolTipText is not
            // overwritten when the name changes later.
            if (string.IsNullOrEmpty(ToolTipText))
            {
                ToolTipText = EntityName;
            }
        }

        /// <summary>
        /// Initializes the item.
        /// </summary>
        /// <param name="workspace">The current workspace.</param>
        /// <param name="mapInstance">The map instance.</param>
        public override void Initialize(IWorkspace workspace, IMapInstance mapInstance)
        {
            base.Initialize(workspace, mapInstance);
            // Runs a first refresh once the base has initialized the item; Update makes no changes
            // while there is no logged-on proxy.
            Update(null);
        }

        /// <summary>
        /// Returns a boolean value determining if the underlying entity according to the EventUpdateData has been updated.
        /// Update entity if:
        /// - The state of the underlying entity has changed
        /// - A ReferentialIntegrity change has occured on the underlying entity
        /// - The underlying entity has been created
        /// </summary>
        /// <param name="updateData">The update data.</param>
        public override bool IsUpdateRequired(EventUpdateData updateData)
        {
            // The base result is kept; this method can only add reasons for an update and never
            // removes one.
            var res = base.IsUpdateRequired(updateData);

            // Events for other entities add nothing here. For example, a State flag on this item's
            // entity makes the result true even when the base returned false.
            if (updateData.EntityGuid == m_entityId)
            {
                res |= updateData.ValidFlag.HasFlag(ValidFlags.State) ||               // Update ico state on Entity
                       updateData.ValidFlag.HasFlag(ValidFlags.ReferentialIntegrity) || // ReferentialIntegrity state on Entity
                       updateData.ValidFlag.HasFlag(ValidFlags.Creation);               // Entity has been created, update grid
            }

            return res;
        }

        /// <summary>
        /// Update the inner map entity with the latest data using the content to help us.
        /// </summary>
        /// <param name="updateData">The update data. See <see cref="EventUpdateData" /></param>
        public override void Update(EventUpdateData updateData)
        {
            // Without a logged-on proxy, the previous name and maintenance flag stay as they were.
            if (Proxy == null || !Proxy.Login.IsLoggedOn)
            {
                return;
            }

            string name = string.Empty;
            bool maintenance = false;

            // An entity that no longer resolves clears the name and resets the maintenance flag to
            // false.
            var entity = Proxy.EntityManager.GetEntity<IBOEntity>(m_entityId);
            if (entity != null)
            {
                name = entity.Name;
                maintenance = entity.IsInMaintenance;
            }

            IsInMaintenance = maintenance;
            EntityName = name;
            UpdateIsOnline();
        }

        /// <summary>
        /// Appends items to the base context menu for this entity
        /// </summary>
        /// <returns>A list of context menu for this entity dependent on type.
        /// Null if this item doesn't specify any additional context menu</returns>
        protected internal override IList<Control> AppendContextMenuItems()
        {
            // The base may return null; starting a new list keeps Add from failing and means this
            // method never returns null.
            IList<Control> contextMenuItemList = base.AppendContextMenuItems() ?? new List<Control>();

            // The hide-events entry needs a known entity, a type that allows hiding and a host to
            // act on, and it is left out in locate-me mode.
            if (EntityId != Guid.Empty && SupportHideEvents && MapHost != null && !MapHost.IsLocateMeMode)
            {
                contextMenuItemList.Add(new HideEventsMenuItem(MapHost, this, EntityId));
            }

            return contextMenuItemList;
        }

        /// <summary>
        /// Gets the type of the entity.
        /// </summary>
        public EntityType GetEntityType()
        {
            // Returns EntityType.None when there is no proxy, the id is empty or the entity can't
            // be found.
            if (Proxy != null && m_entityId != Guid.Empty)
            {
                var entity = Proxy.EntityManager.GetEntity<IBOEntity>(m_entityId);
                if (entity != null)
                {
                    return entity.Type;
                }
            }
            return EntityType.None;
        }

        /// <summary>
        /// Updates the tool tip text.
        /// </summary>
        protected virtual async Task UpdateToolTipText()
        {
            // When the user is not logged on, the tooltip keeps its current text.
            if (Proxy != null && Proxy.Login.IsLoggedOn)
            {
                string toolTip = string.Empty;
                // The name is read on the UI thread before Task.Run, because dependency properties
                // can't be read from the worker thread.
                string name = EntityName;

                // The entity lookup and the maintenance tooltip text are built on a thread-pool
                // thread while the tooltip opens.
                await Task.Run(() =>
                {
                    var entity = Proxy.EntityManager.GetEntity<IBOEntity>(m_entityId);
                    toolTip = EntityHelper.GetEntityMaintenanceTooltip(entity, name, Workspace);
                });

                // The await resumes on the captured UI context, so the dependency property can be
                // set here.
                ToolTipText = toolTip;
            }
        }

        /// <summary>
        /// Applies the VisibleParameters to this MapItem or any of it's dependent Tiles.
        /// </summary>
        public override void ApplyVisibility()
        {
            // The result is stored in IsStateVisible, so bindings and later calls see the same
            // decision.
            IsStateVisible = ItemColorHelper.GetVisibility(Proxy, m_entityId, ItemStateColors);

            // In designer mode a hidden state does not hide the item and the base visibility rules
            // apply. Otherwise the item, its tile and all its notifications are hidden.
            if (!IsStateVisible && !IsInDesignerMode)
            {
                Visibility = Visibility.Collapsed;
                HideTile(true);
                HideAllNotification();
            }
            else
            {
                base.ApplyVisibility();
            }
        }
    }
}
