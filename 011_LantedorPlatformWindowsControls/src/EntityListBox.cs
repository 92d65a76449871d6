/*
 * A WPF ListBox for EntityItem objects that keeps them current while they are displayed. It
 * tracks, by guid in m_items, every EntityItem entering or leaving its Items, and pushes its
 * ShowStatus value onto each tracked item. After Initialize it subscribes to the datastore proxy's
 * EntityInvalidated event, so a server-side name, display or status change calls Update on the
 * matching item in place. The item template and style come from shared resources, and
 * IsSelectionEnabled decides whether items get ordinary selectable containers or plain presenters.
 * Dispose detaches the proxy handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Platform.Common.Core;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using System.Windows.Markup;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// List box displaying entity items
    /// </summary>
    public class EntityListBox : ListBox, IDisposable
    {
        /// <summary>
        /// Update flags that make a displayed item refresh; an update that carries none of them is
        /// ignored.
        /// </summary>
        public const ValidFlags EntityItemValidFlags = ValidFlags.Name | ValidFlags.Display | ValidFlags.Status;
        public static readonly DependencyProperty IsSelectionEnabledProperty;


        public static readonly DependencyProperty ShowStatusProperty;


        public static readonly DependencyProperty IsCheckableProperty;

        /// <summary>
        /// Loaded once by the static constructor and shared by every instance; it stays null when
        /// the resource does not load as a ResourceDictionary.
        /// </summary>
        private static readonly DataTemplate s_itemTemplate;

        /// <summary>
        /// Get/set if selection is enabled for the items in the control
        /// </summary>
        public bool IsSelectionEnabled
        {
            get { return (bool)GetValue(IsSelectionEnabledProperty); }
            set { SetValue(IsSelectionEnabledProperty, value); }
        }

        /// <summary>
        /// Get/set if the StatusIndicator should be displayed
        /// </summary>
        public bool ShowStatus
        {
            get { return (bool)GetValue(ShowStatusProperty); }
            set { SetValue(ShowStatusProperty, value); }
        }

        /// <summary>
        /// Get/set if the check box of the control should be shown.  Only applies to checkable controls.
        /// </summary>
        public bool IsCheckable
        {
            get { return (bool)GetValue(IsCheckableProperty); }
            set { SetValue(IsCheckableProperty, value); }
        }

        /// <summary>
        /// Gets the current Workspace
        /// </summary>
        public IWorkspace Workspace
        {
            get;
            private set;
        }

        /// <summary>
        /// Set by either Initialize overload; the invalidation handler is attached to and detached
        /// from this proxy.
        /// </summary>
        private IDatastoreProxy Proxy { get; set; }

        static EntityListBox()
        {
            // Configure the dependency properties
            IsSelectionEnabledProperty = DependencyProperty.Register("IsSelectionEnabled", typeof(Boolean), typeof(EntityListBox), new PropertyMetadata(true));
            // ShowStatus defaults to true and, unlike the other two properties, has a change
            // callback that pushes the new value onto tracked items. IsSelectionEnabled defaults
            // to true and IsCheckable to false.
            ShowStatusProperty = DependencyProperty.Register("ShowStatus", typeof(Boolean), typeof(EntityListBox), new PropertyMetadata(true, OnPropertyShowStatusChanged));
            IsCheckableProperty = DependencyProperty.Register("IsCheckable", typeof(bool), typeof(EntityListBox), new PropertyMetadata(false));

            // Setup the themed resource
            ResourceDictionary entityItemResources = Application.LoadComponent(new Uri("Lantedor.Platform.Windows.Controls;;;Component\\EntityItem/Resources.xaml", UriKind.Relative)) as ResourceDictionary;
            // The dictionary is loaded once per application domain; if it does not load as a
            // ResourceDictionary, instances are still built but have no item template.
            if (entityItemResources != null)
            {
                s_itemTemplate = entityItemResources["ItemContainer"] as DataTemplate;
            }
        }

        // Items currently displayed, by entity guid
        private readonly Dictionary<Guid, EntityItem> m_items = new Dictionary<Guid, EntityItem>();

        /// <summary>
        /// Initialize a new instance of the <see cref="EntityListBox" /> class.
        /// </summary>
        public EntityListBox()
        {
            // Needs a running Application with this style among its resources; if the key is
            // absent, the cast gives a null Style.
            this.Style = (Style)Application.Current.Resources["PianoGlassListBox"];
            this.ItemTemplate = s_itemTemplate;
        }

        #region IDisposable

        /// <summary>
        /// Dispose this instance of EntityListBox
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
            // Only explicit disposal unsubscribes from the proxy; the finalizer path leaves other
            // objects alone.
            if (disposing)
            {
                UnsubscribeProxy();
            }
        }

        /// <summary>
        /// Finalizer for EntityListBox
        /// </summary>
        ~EntityListBox()
        {
            Dispose(false);
        }

        #endregion

        private static void OnPropertyShowStatusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var entityListView = d as EntityListBox;
            if (entityListView != null)
            {
                entityListView.OnShowStatusChanged();
            }
        }

        /// <summary>
        /// Called when [items changed].
        /// </summary>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs" /> instance containing the event data.</param>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);

            // m_items mirrors the EntityItem objects in Items so that ShowStatus and invalidation
            // updates can reach them by guid. Replace and Move actions leave it unchanged.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        foreach (EntityItem item in e.NewItems.OfType<EntityItem>())
                        {
                            // The first item for a guid wins: a second EntityItem with the same
                            // guid is displayed, but it is neither tracked nor given ShowStatus
                            // here.
                            if (!m_items.ContainsKey(item.Guid))
                            {
                                // New items take the control's current ShowStatus so they match
                                // the items already shown.
                                item.ShowStatus = ShowStatus;
                                m_items.Add(item.Guid, item);
                            }
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null)
                    {
                        // Removal goes by guid, so removing an untracked duplicate also drops the
                        // tracked entry for that guid.
                        foreach (EntityItem item in e.OldItems.OfType<EntityItem>())
                        {
                            if (m_items.ContainsKey(item.Guid))
                            {
                                m_items.Remove(item.Guid);
                            }
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // A Reset carries no item list, so tracking is rebuilt from the items now shown.
                    RetrackItems();
                    break;
            }
        }

        /// <summary>
        /// Called when [items source changed].
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);

            // Tracking starts over for the new source; otherwise entries from the old source would
            // keep receiving ShowStatus and invalidation updates.
            RetrackItems();
        }

        private void RetrackItems()
        {
            m_items.Clear();
            foreach (EntityItem item in Items.OfType<EntityItem>())
            {
                if (!m_items.ContainsKey(item.Guid))
                {
                    item.ShowStatus = ShowStatus;
                    m_items.Add(item.Guid, item);
                }
            }
        }

        /// <summary>
        /// Called when the ShowStatus property has changed.
        /// </summary>
        protected void OnShowStatusChanged()
        {
            // Reaches only tracked items, so untracked duplicates keep their previous value.
            foreach (EntityItem item in m_items.Values)
            {
                item.ShowStatus = ShowStatus;
            }
        }

        private void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            // Updates made by this client itself are skipped.
            if (!e.IsLocalUpdate)
            {
                foreach (var update in e.Updates)
                {
                    if ((update.ValidFlag & EntityItemValidFlags) != 0)
                    {
                        Guid entityGuid = update.EntityGuid;
                        if (m_items.ContainsKey(entityGuid))
                        {
                            var item = m_items[entityGuid];
                            // The existing object is refreshed in place instead of being replaced,
                            // so Items and m_items keep the same instance.
                            item.Update();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Initialize the EntityItem with a <see cref="IDatastoreProxy"/>
        /// </summary>
        public void Initialize(IDatastoreProxy proxy)
        {
            Guard.ArgumentNotNull(proxy, "proxy");

            // Until this runs, items are shown and tracked but never refreshed from server
            // updates.
            Proxy = proxy;
            SubscribeProxy();
        }

        /// <summary>
        /// Initialize the entityListBox
        /// </summary>
        public void Initialize(IWorkspace workspace)
        {
            // A null workspace throws ArgumentNullException before any state changes.
            if (workspace == null)
            {
                throw new ArgumentNullException();
            }

            Workspace = workspace;
            // Workspace and Proxy are both set here; the proxy overload then sets Proxy again to
            // the same value and subscribes.
            Proxy = workspace.Proxy;

            Initialize(Proxy);
        }

        /// <summary>
        /// When overridden in a derived class, returns a <see cref="T:System.Windows.DependencyObject" /> that is used to display the given item.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Windows.DependencyObject" /> that is used to display the given item.
        /// </returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            // With selection disabled, items get a plain ContentPresenter instead of a
            // ListBoxItem, so they cannot be selected or highlighted. The property has no change
            // callback, so a new value applies only to containers generated afterwards.
            return IsSelectionEnabled ? base.GetContainerForItemOverride() : new ContentPresenter();
        }

        /// <summary>
        /// When overridden in a derived class, determines whether the specified item is (or is eligible to be) its own container.
        /// </summary>
        /// <returns>
        /// true if the item is (or is eligible to be) its own container; otherwise, false.
        /// </returns>
        /// <param name="item">The item to check.</param>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Must agree with GetContainerForItemOverride: with selection disabled, only an item
            // that is itself a ContentPresenter is used directly as its own container.
            return IsSelectionEnabled ? base.IsItemItsOwnContainerOverride(item) : (item is ContentPresenter);
        }
        
        private void SubscribeProxy()
        {
            if (Proxy != null)
            {
                Proxy.EntityManager.EntityInvalidated += OnProxyEntityInvalidated;
            }
        }

        private void UnsubscribeProxy()
        {
            if (Proxy != null)
            {
                Proxy.EntityManager.EntityInvalidated -= OnProxyEntityInvalidated;
            }
        }
    }
}
