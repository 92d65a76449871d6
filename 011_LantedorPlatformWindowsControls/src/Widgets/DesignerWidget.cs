/*
 * Base control for designer side-panel widgets that follow the designer's selection. Selection
 * lives in two dependency properties: SelectedItems, a watched collection, and SelectedItem, which
 * is kept equal to the first item of that collection or null. Any change to the collection, or
 * replacing it, runs OnSelectedItemsChanged to resync SelectedItem. Two flags keep that resync
 * from re-entering OnSelectedItemChanged and stop ConfigurationChanged from firing while selection
 * is being refreshed. Subclasses override Initialize and the selection hooks, and call
 * FireConfigurationChanged when their settings change.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;

namespace Lantedor.Platform.Windows.Controls.Widgets
{
    /// <summary>
    /// Represents a control that hosts design elements and supports multi selection.
    /// </summary>
    public class DesignerWidget : ContentControl, IDisposable
    {
        #region Static dependency properties

        /// <summary>
        /// Identifies the <see cref="SelectedItem"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(DesignerWidget), new PropertyMetadata(null, OnPropertySelectedItemChanged));

        /// <summary>
        /// Identifies the <see cref="SelectedItems"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.Register("SelectedItems", typeof(ObservableCollection<object>), typeof(DesignerWidget), new PropertyMetadata(null, OnPropertySelectedItemsChanged));

        /// <summary>
        /// Identifies the <see cref="Title"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(DesignerWidget));

        /// <summary>
        /// Initializes the <see cref="DesignerWidget"/> class.
        /// </summary>
        static DesignerWidget()
        {
            // Makes WPF look up a default style keyed on DesignerWidget in the theme resources
            // instead of using the ContentControl one.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DesignerWidget), new FrameworkPropertyMetadata(typeof(DesignerWidget)));
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DesignerWidget"/> class.
        /// </summary>
        public DesignerWidget()
        {
            // Assigning the collection runs the SelectedItems callback once, which attaches the
            // change handler so later adds and removes also resync SelectedItem. The collection is
            // empty, so SelectedItem is set to null, which is already its value, and no
            // SelectedItem callback runs.
            SelectedItems = new ObservableCollection<object>();
        }

        #endregion

        #region Events
        /// <summary>
        /// Occurs when the configuration of this widget has changed.
        /// </summary>
        public event EventHandler<EventArgs> ConfigurationChanged;
        #endregion

        #region Methods

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public virtual void Dispose()
        {
            // Detaches the handler from the collection currently in SelectedItems so that
            // collection no longer holds a reference to this widget.
            SelectedItems.CollectionChanged -= OnSelectedItemsCollectionChanged;
        }

        /// <summary>
        /// Called when <see cref="SelectedItemsProperty"/> dependency property has changed.
        /// </summary>
        /// <param name="d">The source.</param>
        /// <param name="e">The original event data reported by <see cref="SelectedItemsProperty"/>.</param>
        static void OnPropertySelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dsgnWidget = d as DesignerWidget;

            if (dsgnWidget != null)
            {
                var oldItems = e.OldValue as ObservableCollection<object>;
                if (oldItems != null)
                    oldItems.CollectionChanged -= dsgnWidget.OnSelectedItemsCollectionChanged;
                var newItems = e.NewValue as ObservableCollection<object>;
                if (newItems != null)
                    newItems.CollectionChanged += dsgnWidget.OnSelectedItemsCollectionChanged;

                // m_isRefreshing is raised around the resync so that FireConfigurationChanged, if
                // an override calls it, does nothing while selection is recomputed; the flag is
                // reset afterwards.
                dsgnWidget.m_isRefreshing = true;
                dsgnWidget.OnSelectedItemsChanged();
                dsgnWidget.m_isRefreshing = false;
            }
        }

        /// <summary>
        /// Called when <see cref="SelectedItemProperty"/> dependency property has changed.
        /// </summary>
        /// <param name="d">The source.</param>
        /// <param name="e">The original event data reported by <see cref="SelectedItemProperty"/>.</param>
        static void OnPropertySelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dsgnWidget = d as DesignerWidget;

            // When m_isSyncing is set, the change came from OnSelectedItemsChanged copying the
            // first item, so OnSelectedItemChanged is skipped. The hook runs only when
            // SelectedItem is assigned directly.
            if (dsgnWidget != null && !dsgnWidget.m_isSyncing)
            {
                dsgnWidget.m_isRefreshing = true;
                dsgnWidget.OnSelectedItemChanged();
                dsgnWidget.m_isRefreshing = false;
            }
        }

        /// <summary>
        /// Virtual method which is called when <see cref="SelectedItem"/> property has changed.
        /// </summary>
        protected virtual void OnSelectedItemChanged()
        {
        }

        /// <summary>
        /// A collection of associated items changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="notifyCollectionChangedEventArgs">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        void OnSelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            // For example, adding A then B sets SelectedItem to A and keeps it there; removing A
            // makes it B; clearing makes it null.
            m_isRefreshing = true;
            OnSelectedItemsChanged();
            m_isRefreshing = false;
        }

        /// <summary>
        /// Virtual method which is called when <see cref="SelectedItems"/> property has changed.
        /// </summary>
        protected virtual void OnSelectedItemsChanged()
        {
            // m_isSyncing marks the assignments below as derived, so the SelectedItem callback
            // ignores them; an override keeps this only if it calls the base method.
            m_isSyncing = true;

            // A null collection and an empty one both give a null SelectedItem.
            if (SelectedItems != null && SelectedItems.Any())
            {
                SelectedItem = SelectedItems.FirstOrDefault();
            }
            else
            {
                SelectedItem = null;
            }

            m_isSyncing = false;
        }

        /// <summary>
        /// Initializes the widget. This method should be overridden by sub-classes.
        /// </summary>
        public virtual void Initialize() { }

        /// <summary>
        /// Initializes the <see cref="IWorkspace"/> and the <see cref="Designer"/> properties.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="designer">The designer.</param>
        public void Initialize(IWorkspace workspace, Designer designer)
        {
            // Workspace and Designer are set before the virtual Initialize runs, so overrides can
            // rely on both.
            Workspace = workspace;
            Designer = designer;
            Initialize();
        }

        /// <summary>
        /// Sets the visibility of the widget.
        /// </summary>
        /// <param name="isVisible">if set to <c>true</c> [is visible].</param>
        public void SetVisibility(bool isVisible)
        {
            // Collapsed rather than Hidden, so a hidden widget takes no layout space.
            Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Used by the sub-classes to fire the <see cref="ConfigurationChanged"/> event whenever the widget conditions are fulfilled.
        /// </summary>
        protected void FireConfigurationChanged()
        {
            // No event is raised while selection is being refreshed or when nothing is selected,
            // so listeners never see a configuration change without a selected item.
            if (m_isRefreshing || SelectedItem == null)
                return;

            if (ConfigurationChanged != null)
                ConfigurationChanged(this, EventArgs.Empty);
        }
        #endregion

        #region Properties

        #region SelectedItem
        /// <summary>
        /// Gets or sets a value indicating the <see cref="UIElement"/> being selected.
        /// </summary>
        /// <value>The selected item.</value>
        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }
        #endregion

        #region SelectedItems
        /// <summary>
        /// Gets or sets a value indicating a collection of <see cref="UIElement"/> being selected.
        /// </summary>
        /// <value>The selected items.</value>
        public ObservableCollection<object> SelectedItems
        {
            get { return (ObservableCollection<object>)GetValue(SelectedItemsProperty); }
            set { SetValue(SelectedItemsProperty, value); }
        }
        #endregion

        #region Title
        /// <summary>
        /// Gets or sets a value indicating the widget title.
        /// </summary>
        /// <value>The title.</value>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
        #endregion

        #region Designer
        /// <summary>
        /// Gets the Designer.
        /// </summary>
        /// <value>The Designer.</value>
        protected Designer Designer { get; private set; }
        #endregion

        #region Workspace
        /// <summary>
        /// Gets the workspace.
        /// </summary>
        /// <value>The workspace.</value>
        protected IWorkspace Workspace { get; private set; }
        #endregion

        #region Widget Managed Properties
        /// <summary>
        /// Widget managed properties.
        /// </summary>
        private bool m_isRefreshing;
        /// <summary>
        /// m_isSyncing is true only while OnSelectedItemsChanged assigns SelectedItem; it is
        /// protected, so subclasses can read it.
        /// </summary>
        protected bool m_isSyncing;
        #endregion

        #endregion
    }
}
