using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Base of the entity browser controls: owns the presenter that fills the browser, the workspace and proxy it
    /// works with, and the checked-items state, and tells the derived control when the presenter queries and when
    /// the checked items change.
    /// </summary>
    public abstract class EntityBrowserBase : UserControl, IDisposable
    {
        /// <summary>
        /// Delay before a pending expansion or refresh of the browser is carried out.
        /// </summary>
        public static readonly TimeSpan EntityBrowserDelayTimer = TimeSpan.FromMilliseconds(250);

        public static readonly DependencyProperty IsCheckableProperty = DependencyProperty.Register("IsCheckable", typeof(bool), typeof(EntityBrowserBase), new PropertyMetadata(false));

        private static readonly DependencyPropertyKey IsQueryingPropertyKey = DependencyProperty.RegisterReadOnly("IsQuerying", typeof(bool), typeof(EntityBrowserBase), new PropertyMetadata(false));

        public static readonly DependencyProperty IsQueryingProperty = IsQueryingPropertyKey.DependencyProperty;

        public static readonly DependencyProperty ShowOnlyCheckedEntitiesProperty = DependencyProperty.Register("ShowOnlyCheckedEntities", typeof(bool), typeof(EntityBrowserBase),
            new PropertyMetadata(false, OnPropertyShowOnlyCheckedEntitiesChanged, OnPropertyShowOnlyCheckedEntitiesCoerceValue));

        /// <summary>
        /// The presenter that fills this browser; the derived control drops it when disposed.
        /// </summary>
        protected EntityBrowserPresenter m_presenter = new EntityBrowserPresenter();

        /// <summary>
        /// Read-only view of the presenter's checked items, kept for the life of the control.
        /// </summary>
        private readonly ReadOnlyObservableCollection<Guid> m_colCheckedItems;

        private bool m_isBaseDisposed;

        protected EntityBrowserBase()
        {
            m_colCheckedItems = new ReadOnlyObservableCollection<Guid>(m_presenter.CheckedItems);
            m_presenter.QueryLaunched += OnPresenterQueryLaunched;
            m_presenter.QueryCompleted += OnPresenterQueryCompleted;
            m_presenter.CheckedItems.CollectionChanged += OnPresenterCheckedItemsCollectionChanged;
        }

        /// <summary>
        /// Raised when the checked entities change.
        /// </summary>
        public event EventHandler CheckedItemsChanged;

        /// <summary>
        /// Gets or sets whether checking an item checks its children; the presenter takes it at Initialize.
        /// </summary>
        public bool AutoCheckChildren { get; set; }

        /// <summary>
        /// Gets or sets whether checking every child of an item checks the item; the presenter takes it at Initialize.
        /// </summary>
        public bool AutoCheckParent { get; set; }

        /// <summary>
        /// Gets the checked entities.
        /// </summary>
        public ReadOnlyObservableCollection<Guid> CheckedItems
        {
            get { return m_colCheckedItems; }
        }

        /// <summary>
        /// Gets a value indicating whether at least one entity is checked.
        /// </summary>
        public bool HasCheckedItems
        {
            get { return CheckedItems.Count > 0; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the items show a check box.
        /// </summary>
        public bool IsCheckable
        {
            get { return (bool)GetValue(IsCheckableProperty); }
            set { SetValue(IsCheckableProperty, value); }
        }

        /// <summary>
        /// Gets a value indicating whether the presenter is running a query.
        /// </summary>
        public bool IsQuerying
        {
            get { return (bool)GetValue(IsQueryingProperty); }
            private set { SetValue(IsQueryingPropertyKey, value); }
        }

        /// <summary>
        /// Gets the presenter that fills this browser.
        /// </summary>
        public EntityBrowserPresenter Presenter
        {
            get { return m_presenter; }
        }

        /// <summary>
        /// Gets the view (provider) that fills the browser.
        /// </summary>
        public EntityBrowserProvider Provider
        {
            get { return m_presenter != null ? m_presenter.Provider : null; }
        }

        /// <summary>
        /// Gets the proxy the browser reads its entities from.
        /// </summary>
        public IDatastoreProxy Proxy { get; protected set; }

        /// <summary>
        /// Gets the items selected in the browser.
        /// </summary>
        public abstract IList<BrowserItem> SelectedEntityItems { get; }

        /// <summary>
        /// Gets or sets a value indicating whether only the checked entities are listed.
        /// </summary>
        public bool ShowOnlyCheckedEntities
        {
            get { return (bool)GetValue(ShowOnlyCheckedEntitiesProperty); }
            set { SetValue(ShowOnlyCheckedEntitiesProperty, value); }
        }

        /// <summary>
        /// Gets or sets the type of the view (provider) the browser shows.
        /// </summary>
        public abstract Type ViewType { get; set; }

        /// <summary>
        /// Gets the workspace given to the browser.
        /// </summary>
        public IWorkspace Workspace { get; protected set; }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && !m_isBaseDisposed && m_presenter != null)
            {
                m_isBaseDisposed = true;
                m_presenter.QueryLaunched -= OnPresenterQueryLaunched;
                m_presenter.QueryCompleted -= OnPresenterQueryCompleted;
                m_presenter.CheckedItems.CollectionChanged -= OnPresenterCheckedItemsCollectionChanged;
            }
        }

        /// <summary>
        /// Called when the checked entities change.
        /// </summary>
        protected virtual void OnCheckedItemsChanged()
        {
            CheckedItemsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called when the presenter's query is completed.
        /// </summary>
        protected virtual void OnPresenterQueryCompleted(object sender, EventArgs e)
        {
            IsQuerying = false;
        }

        /// <summary>
        /// Called when the presenter launches a query.
        /// </summary>
        protected virtual void OnPresenterQueryLaunched(object sender, EventArgs e)
        {
            IsQuerying = true;
        }

        /// <summary>
        /// Called when ShowOnlyCheckedEntities changed; the presenter filters on it.
        /// </summary>
        protected virtual void OnShowOnlyCheckedEntitiesChanged()
        {
            if (m_presenter != null)
            {
                m_presenter.ShowOnlyCheckedEntities = ShowOnlyCheckedEntities;
            }
        }

        /// <summary>
        /// Coerces the value given to ShowOnlyCheckedEntities.
        /// </summary>
        protected virtual bool OnShowOnlyCheckedEntitiesCoerceValue(bool newValue)
        {
            return newValue;
        }

        private static void OnPropertyShowOnlyCheckedEntitiesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((EntityBrowserBase)d).OnShowOnlyCheckedEntitiesChanged();
        }

        private static object OnPropertyShowOnlyCheckedEntitiesCoerceValue(DependencyObject d, object baseValue)
        {
            return ((EntityBrowserBase)d).OnShowOnlyCheckedEntitiesCoerceValue((bool)baseValue);
        }

        private void OnPresenterCheckedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnCheckedItemsChanged();
        }
    }
}
