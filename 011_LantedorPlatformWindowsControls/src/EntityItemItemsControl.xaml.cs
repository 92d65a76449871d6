/*
 * Shows one entry for each guid in the EntityItems property, using a private guid-to-EntityItem
 * dictionary whose values feed the inner ItemsControl. Nothing is built until Initialize supplies
 * a workspace. After that, every change to EntityItems is copied into the dictionary, whether a
 * whole new collection is assigned or guids are added to or removed from the current one. The
 * control also listens to the workspace proxy's EntityInvalidated event and rebuilds an entry when
 * the server reports a name, display or status change for it. Dispose detaches that proxy handler.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Windows.Data;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Interaction logic for EntityItemItemsControl.xaml
    /// </summary>
    public partial class EntityItemItemsControl : IDisposable
    {
        /// <summary>
        /// Only updates that touch at least one of these flags cause an entry to be rebuilt; other
        /// invalidations are ignored.
        /// </summary>
        public const ValidFlags EntityItemValidFlags = ValidFlags.Name | ValidFlags.Display | ValidFlags.Status;
        public static readonly DependencyProperty EntityItemsProperty =
            DependencyProperty.Register("EntityItems", typeof(ObservableCollection<Guid>), typeof(EntityItemItemsControl), new UIPropertyMetadata(OnPropertyEntityItemsChanged));


        public ObservableCollection<Guid> EntityItems
        {
            get { return (ObservableCollection<Guid>)GetValue(EntityItemsProperty); }
            set { SetValue(EntityItemsProperty, value); }
        }

        /// <summary>
        /// Keyed by entity guid so that invalidation updates can find their entry directly; its
        /// values are the items actually displayed.
        /// </summary>
        private ObservableDictionary<Guid, EntityItem> InternalEntityItems { get; set; }

        /// <summary>
        /// Null until Initialize runs; while it is null, guids are tracked but no EntityItem is
        /// created for them.
        /// </summary>
        private IWorkspace Workspace { get; set; }

        public EntityItemItemsControl()
        {
            InternalEntityItems = new ObservableDictionary<Guid, EntityItem>();
            InitializeComponent();
            // The ItemsControl reads its items from the dictionary's values, so later edits go
            // through InternalEntityItems and never through m_list directly.
            m_list.ItemsSource = InternalEntityItems.Values;
        }

        #region IDisposable

        /// <summary>
        /// Dispose this instance of EntityItemItemsControl
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose resources
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Only explicit disposal detaches from the proxy; the finalizer passes false and
            // touches no other objects.
            if (disposing)
            {
                UnsubscribeProxy();
            }
        }

        /// <summary>
        /// Finalizer for EntityItemItemsControl
        /// </summary>
        ~EntityItemItemsControl()
        {
            Dispose(false);
        }
        #endregion

        private static void OnPropertyEntityItemsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var entityItemListControl = sender as EntityItemItemsControl;
            if (entityItemListControl != null)
            {
                entityItemListControl.OnEntityItemsChanged(e.OldValue as INotifyCollectionChanged, e.NewValue as INotifyCollectionChanged);
            }
        }

        /// <summary>
        /// Moves the CollectionChanged handler from the old collection to the new one, so edits to
        /// a collection that was replaced no longer reach this control. Rebuilding waits for a
        /// workspace; when there is none yet, Initialize does it.
        /// </summary>
        private void OnEntityItemsChanged(INotifyCollectionChanged oldValue, INotifyCollectionChanged newValue)
        {
            UnsubscribeCollection(oldValue);
            SubscribeCollection(newValue);

            if (Workspace != null)
            {
                SynchronizeInternalCollection();
            }
        }

        private void OnEntityItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                InternalEntityItems.Clear();
            }

            if (e.OldItems != null)
            {
                // OfType skips any entries that are not Guids. Removals run even before
                // Initialize, although the dictionary is still empty then.
                foreach (Guid entityGuid in e.OldItems.OfType<Guid>())
                {
                    InternalEntityItems.Remove(entityGuid);
                }
            }

            // Without a workspace, added guids are not built here; the full synchronization in
            // Initialize picks them up later.
            if (Workspace != null && e.NewItems != null)
            {
                foreach (Guid entityGuid in e.NewItems.OfType<Guid>())
                {
                    InternalEntityItems.Add(entityGuid, new EntityItem(Workspace.Proxy, entityGuid));
                }
            }
        }

        private void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            // Changes made by this client itself are skipped, so only server-side updates rebuild
            // entries.
            if (!e.IsLocalUpdate)
            {
                foreach (var update in e.Updates)
                {
                    // Example: an update whose ValidFlag is Name passes, because Name & (Name |
                    // Display | Status) is non-zero. An update carrying only flags outside those
                    // three gives zero and is ignored, as is any guid that is not shown here.
                    if ((update.ValidFlag & EntityItemValidFlags) != 0 && InternalEntityItems.Keys.Contains(update.EntityGuid))
                    {
                        EntityItem entityItem = InternalEntityItems[update.EntityGuid];
                        // A fresh EntityItem is built from the proxy instead of refreshing the old
                        // one, and Replace keeps the same key.
                        InternalEntityItems.Replace(update.EntityGuid,
                                                    new EntityItem(Workspace.Proxy, update.EntityGuid));
                    }
                }
            }
        }

        /// <summary>
        /// Initialize the user control
        /// </summary>
        /// <param name="workspace"></param>
        public void Initialize(IWorkspace workspace)
        {
            Guard.ArgumentNotNull(workspace, "workspace");

            Workspace = workspace;

            if (EntityItems != null)
            {
                // Builds entries for guids assigned before Initialize, which OnEntityItemsChanged
                // could not build without a workspace.
                SynchronizeInternalCollection();
            }

            UnsubscribeCollection(EntityItems);
            SubscribeCollection(EntityItems);
            SubscribeProxy();
        }

        private void SubscribeCollection(INotifyCollectionChanged collection)
        {
            if (collection != null)
            {
                collection.CollectionChanged += OnEntityItemsCollectionChanged;
            }
        }

        private void SubscribeProxy()
        {
            if (Workspace != null)
            {
                Workspace.Proxy.EntityManager.EntityInvalidated += OnProxyEntityInvalidated;
            }
        }

        /// <summary>
        /// Clears and rebuilds every entry from EntityItems, so it drops any entry whose guid is
        /// gone and creates items for all current guids; Workspace must be set first.
        /// </summary>
        private void SynchronizeInternalCollection()
        {
            InternalEntityItems.Clear();

            if (EntityItems != null)
            {
                foreach (Guid entityGuid in EntityItems)
                {
                    InternalEntityItems.Add(entityGuid, new EntityItem(Workspace.Proxy, entityGuid));
                }
            }
        }

        private void UnsubscribeCollection(INotifyCollectionChanged collection)
        {
            if (collection != null)
            {
                collection.CollectionChanged -= OnEntityItemsCollectionChanged;
            }
        }

        private void UnsubscribeProxy()
        {
            if (Workspace != null)
            {
                Workspace.Proxy.EntityManager.EntityInvalidated -= OnProxyEntityInvalidated;
            }
        }
    }
}
