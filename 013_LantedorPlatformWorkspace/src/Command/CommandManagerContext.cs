using System;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Workspace;
using Lantedor.Workspace.Monitors;
using System.Windows;
using Lantedor.Workspace.Pages;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace Lantedor.Platform.Workspace.Command
{
    /// <summary>
    /// Command context for <seealso cref="CommandManager"/>
    /// </summary>
    public sealed class CommandManagerContext : DependencyObject, ICommandManagerContext, IDisposable
    {
        #region Properties

        #region Dependency Properties

        /// <summary>
        /// Defines the Entity property.
        /// </summary>
        public static readonly DependencyProperty EntityProperty =
            DependencyProperty.Register("Entity", typeof(Int32), typeof(CommandManagerContext), new PropertyMetadata(default(Int32), OnPropertyEntityChanged));

        /// <summary>
        /// Defines the EntityType property.
        /// </summary>
        public static readonly DependencyProperty EntityTypeProperty =
            DependencyProperty.Register("EntityType", typeof(EntityType), typeof(CommandManagerContext), new PropertyMetadata(default(EntityType), OnPropertyEntityTypeChanged));

        /// <summary>
        /// Defines the IsLocal property.
        /// </summary>
        public static readonly DependencyPropertyKey IsLocalPropertyKey =
            DependencyProperty.RegisterReadOnly("IsLocal", typeof(Boolean), typeof(CommandManagerContext), new PropertyMetadata(true, OnPropertyIsLocalChanged));

        /// <summary>
        /// Defines the Monitor property.
        /// </summary>
        public static readonly DependencyProperty MonitorProperty =
            DependencyProperty.Register("Monitor", typeof(Int32), typeof(CommandManagerContext), new PropertyMetadata(default(Int32), OnPropertyMonitorChanged));

        /// <summary>
        /// Defines the ScratchPad property.
        /// </summary>
        public static readonly DependencyProperty ScratchPadProperty =
            DependencyProperty.Register("ScratchPad", typeof(Int32), typeof(CommandManagerContext), new PropertyMetadata(-1));

        /// <summary>
        /// Defines the Tile property.
        /// </summary>
        public static readonly DependencyProperty TileProperty =
            DependencyProperty.Register("Tile", typeof(Int32), typeof(CommandManagerContext), new PropertyMetadata(0));

        #endregion

        #region ICommandManagerContext Members

        /// <summary>
        /// Gets or sets the entity id.
        /// </summary>
        public Int32 Entity
        {
            get { return (Int32)GetValue(EntityProperty); }
            set { SetValue(EntityProperty, value); }
        }

        /// <summary>
        /// Gets or sets the type of the entity.
        /// </summary>
        public EntityType EntityType
        {
            get { return (EntityType)GetValue(EntityTypeProperty); }
            set { SetValue(EntityTypeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value indicating whether the command manager is local.
        /// </summary>
        public Boolean IsLocal
        {
            get { return (Boolean)GetValue(IsLocalPropertyKey.DependencyProperty); }
            set { SetValue(IsLocalPropertyKey, value); }
        }

        /// <summary>
        /// Gets or sets the monitor logical id.
        /// </summary>
        public Int32 Monitor
        {
            get { return (Int32)GetValue(MonitorProperty); }
            set { SetValue(MonitorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the scratchpad.
        /// </summary>
        public Int32 ScratchPad
        {
            get { return (Int32)GetValue(ScratchPadProperty); }
            set { SetValue(ScratchPadProperty, value); }
        }

        /// <summary>
        /// Gets or sets the tile index (1-64).
        /// </summary>
        public Int32 Tile
        {
            get { return (Int32)GetValue(TileProperty); }
            set { SetValue(TileProperty, value); }
        }

        /// <summary>
        /// Gets the datastore proxy.
        /// </summary>        
        public IDatastoreProxy Proxy
        {
            get { return Workspace.Proxy; }
        }

        /// <summary>
        /// Gets the workspace.
        /// </summary>
        public IWorkspace Workspace { get; private set; }
        #endregion

        #endregion Properties

        #region Events

        #region ICommandManagerContext Members

        /// <summary>
        /// Occurs when the <see cref="ICommandManagerContext.Entity"/> property changes.
        /// </summary>
        public event EventHandler EntityChanged;
        /// <summary>
        /// Occurs when the <see cref="ICommandManagerContext.EntityType"/> property changes.
        /// </summary>
        public event EventHandler EntityTypeChanged;
        /// <summary>
        /// Occurs when the <see cref="ICommandManagerContext.IsLocal"/> property changes.
        /// </summary>
        public event EventHandler IsLocalChanged;
        /// <summary>
        /// Occurs when the <see cref="ICommandManagerContext.Monitor"/> property changes.
        /// </summary>
        public event EventHandler MonitorChanged;
        #endregion
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="CommandManagerContext"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public CommandManagerContext(Lantedor.Workspace.IWorkspace workspace)
        {
            // Only a null argument is rejected; the cast below gives null when the workspace is
            // not the Epsilon interface, and then Proxy, OnMonitorChanged and UpdateContext will
            // throw while SubscribeWorkspace does nothing.
            Guard.ArgumentNotNull(workspace, nameof(workspace));

            Workspace = workspace as Epsilon.Common.Interfaces.Workspace.IWorkspace;

            // Subscribing here ties this context to the workspace until Dispose; each Connected
            // event rebuilds the target from the active monitor.
            SubscribeWorkspace();
        }
        #endregion

        /// <summary>
        /// Disposes this instance. 
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        #region Private Methods

        /// <summary>
        /// Disposes this instance. 
        /// </summary>
        private void Dispose(bool disposing)
        {
            // Only the workspace subscription is released; the dependency properties hold no
            // external resources.
            if (disposing)
                UnsubscribeWorkspace();
        }


        /// <summary>
        /// The static callbacks route a property change to the instance that owns it; the type
        /// check keeps a foreign DependencyObject from throwing.
        /// </summary>
        private static void OnPropertyEntityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var context = d as CommandManagerContext;
            if (context != null)
                context.OnEntityChanged();
        }

        private static void OnPropertyEntityTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var context = d as CommandManagerContext;
            if (context != null)
                context.OnEntityTypeChanged();
        }

        private static void OnPropertyIsLocalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var context = d as CommandManagerContext;
            if (context != null)
                context.OnIsLocalChanged();
        }

        private static void OnPropertyMonitorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var context = d as CommandManagerContext;
            if (context != null)
                context.OnMonitorChanged();
        }

        /// <summary>
        /// Called when the <see cref="ICommandManagerContext.Entity"/> property changed.
        /// </summary>
        private void OnEntityChanged()
        {
            EntityChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called when the <see cref="ICommandManagerContext.EntityType"/> property changed.
        /// </summary>
        private void OnEntityTypeChanged()
        {
            EntityTypeChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnIsLocalChanged()
        {
            // Falling back to local re-derives monitor, tile and entity from the active monitor,
            // so stale remote targets are not kept. This runs before IsLocalChanged, so handlers
            // see the refreshed context.
            if (IsLocal)
                UpdateContext();

            IsLocalChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnMonitorChanged()
        {
            // A negative id means no remote monitor is targeted, so the command stays local even
            // if no workspace monitor matches.
            Boolean isLocal = Monitor < 0;
            foreach (IMonitor monitor in Workspace.Monitors)
            {
                Int32 logicalId = monitor.LogicalId;
                // A match with any monitor of this workspace makes the target local.
                if (logicalId == Monitor)
                {
                    isLocal = true;
                    break;
                }
            }

            // MonitorChanged fires before IsLocal is updated, so its handlers still read the
            // previous IsLocal value.
            MonitorChanged?.Invoke(this, EventArgs.Empty);
            // Setting a read-only property through its key; OnIsLocalChanged runs only when the
            // value actually changes.
            IsLocal = isLocal;
        }

        private void OnWorkspaceConnected(Object sender, LoggedOnEventArgs e)
        {
            UpdateContext();
        }

        #endregion

        /// <summary>
        /// Updates the command context
        /// </summary>
        public void UpdateContext()
        {
            // Every field is reset first, so an early return below leaves a consistent "no target"
            // state: Monitor -1, Tile 0, Entity -1, type Unknown.
            Monitor = -1;
            Tile = 0;
            Entity = -1;
            EntityType = EntityType.Unknown;

            if (Workspace.ActiveMonitor == null)
                return;

            Int32 id = Workspace.ActiveMonitor.LogicalId;
            // A logical id of 0 or less is not recorded, so Monitor stays -1 for a monitor without
            // a logical id.
            if (id > 0)
                Monitor = id;

            var layoutHost = Workspace.ActiveMonitor.ActivePage as ITileLayoutHost;
            if (layoutHost == null)
                return;

            ITileLayout tileLayout = layoutHost.DisplayedLayout;
            if (tileLayout == null || tileLayout.SelectedState == null)
                return;

            // Tile is 1-based: the first state gives 1, and 0 means no tile is selected.
            Tile = tileLayout.States.IndexOf(tileLayout.SelectedState) + 1;

            ITileContentGroup tileContent = tileLayout.SelectedState.Content;
            if (tileContent == null)
                return;

            Guid entityId = Guid.Empty;
            // A group tied to an entity takes precedence over the entity of its current content.
            if (tileContent is IEntityContentGroup)
                entityId = ((IEntityContentGroup)tileContent).EntityGuid;
            else if (tileContent.Current is IEntityContent)
                entityId = ((IEntityContent)tileContent.Current).EntityGuid;

            if (entityId == Guid.Empty)
                return;

            IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(entityId);
            if (entity == null)
                return;

            // An entity without a logical id is reported as 0, not -1, so 0 here means "found but
            // unnumbered".
            Entity = entity.LogicalID ?? 0;
            EntityType = entity.Type;

        }

        private void SubscribeWorkspace()
        {
            if (Workspace == null)
                return;
            Workspace.Connected += OnWorkspaceConnected;
        }

        private void UnsubscribeWorkspace()
        {
            if (Workspace == null)
                return;
            Workspace.Connected -= OnWorkspaceConnected;
        }
    }
}
