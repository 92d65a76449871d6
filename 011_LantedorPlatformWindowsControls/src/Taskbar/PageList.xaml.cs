using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.Pages;
using Lantedor.Windows.Controls;
using Lantedor.Workspace;
using Lantedor.Workspace.Monitors;
using Lantedor.Workspace.Pages;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace Lantedor.Platform.Windows.Controls.Taskbar
{
    /// <summary>
    /// Interaction logic for PageList.xaml
    /// </summary>
    public partial class PageList : UserControl, IDisposable
    {
        /// <summary>
        /// The dependency property that represents the Closing Allowed page allowed state of the <see cref="PageList"/> control.
        /// </summary>
        public static readonly DependencyProperty ClosingPageAllowedProperty =
           DependencyProperty.Register(nameof(ClosingPageAllowed), typeof(bool), typeof(PageList), new PropertyMetadata(true));

        /// <summary>
        /// The dependency property that represents the dock position of the <see cref="PageList"/> control.
        /// </summary>
        public static readonly DependencyProperty DockPositionProperty =
            DependencyProperty.Register(nameof(DockPosition), typeof(Dock), typeof(PageList), new PropertyMetadata(Dock.Top));

        /// <summary>
        /// The dependency property that represents the monitor of the <see cref="PageList"/> control.
        /// </summary>
        public static readonly DependencyProperty MonitorProperty =
            DependencyProperty.Register(nameof(Monitor), typeof(IMonitor), typeof(PageList));

        /// <summary>
        /// The dependency property that represents the orientation of the <see cref="PageList"/> control.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register(nameof(Orientation), typeof(Orientation), typeof(PageList), new PropertyMetadata(Orientation.Horizontal, OnOrientationValueChanged));

        /// <summary>
        /// The dependency property that represents the scroll bar visibility status of the <see cref="PageList"/> control.
        /// </summary>
        private static readonly DependencyProperty HorizontalScrollBarVisibilityProperty =
            DependencyProperty.Register(nameof(HorizontalScrollBarVisibility), typeof(Visibility), typeof(PageList), new PropertyMetadata(Visibility.Hidden));

        /// <summary>
        /// The dependency property that represents vertical scroll bar visibility status of the <see cref="PageList"/> control.
        /// </summary>
        private static readonly DependencyProperty VerticalScrollBarVisibilityProperty =
            DependencyProperty.Register(nameof(VerticalScrollBarVisibility), typeof(Visibility), typeof(PageList), new PropertyMetadata(Visibility.Hidden));

        /// <summary>
        /// The dependency property that represents the workspace of the <see cref="PageList"/> control.
        /// </summary>
        private static readonly DependencyProperty WorkspaceProperty =
            DependencyProperty.Register(nameof(Workspace), typeof(IWorkspace), typeof(PageList));

        /// <summary>
        /// Raised when the user click in the page list item.
        /// </summary>
        public event EventHandler PageButtonClicked;

        /// <summary>
        /// Raised when the collection of Pages changed.
        /// </summary>
        public event EventHandler PageCollectionChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="PageList"/> class.
        /// </summary>
        public PageList()
        {
            InitializeComponent();

            var vsb = new System.Windows.Data.Binding(ReorderableListBox.VerticalScrollBarVisibilityProperty.Name) { Source = _pages };
            SetBinding(VerticalScrollBarVisibilityProperty, vsb);

            var hsb = new System.Windows.Data.Binding(ReorderableListBox.HorizontalScrollBarVisibilityProperty.Name) { Source = _pages };
            SetBinding(HorizontalScrollBarVisibilityProperty, hsb);
        }

        /// <summary>
        /// Gets or sets the page allowed state of the <see cref="PageList"/> control.
        /// </summary>
        public bool ClosingPageAllowed
        {
            get { return (bool)GetValue(ClosingPageAllowedProperty); }
            set { SetValue(ClosingPageAllowedProperty, value); }
        }

        /// <summary>
        /// Gets or sets the desired dock position of the <see cref="PageList"/> control.
        /// </summary>
        public Dock DockPosition
        {
            get { return (Dock)GetValue(DockPositionProperty); }
            set { SetValue(DockPositionProperty, value); }
        }

        /// <summary>
        /// Gets the scroll bar status of the <see cref="PageList"/> control.
        /// </summary>
        public Visibility HorizontalScrollBarVisibility
        {
            get { return (Visibility)GetValue(HorizontalScrollBarVisibilityProperty); }
        }

        /// <summary>
        /// Gets or sets the <see cref="IMonitor"/> of the <see cref="PageList"/> control.
        /// </summary>
        public IMonitor Monitor
        {
            get { return (IMonitor)GetValue(MonitorProperty); }
            set { SetValue(MonitorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the stack direction of the <see cref="PageList"/>.
        /// </summary>
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// Gets the scroll bar status of the <see cref="PageList"/> control.
        /// </summary>
        public Visibility VerticalScrollBarVisibility
        {
            get { return (Visibility)GetValue(VerticalScrollBarVisibilityProperty); }
        }

        /// <summary>
        /// Gets or sets the workspace of the <see cref="PageList"/> control.
        /// </summary>
        public IWorkspace Workspace
        {
            get { return (IWorkspace)GetValue(WorkspaceProperty); }
            set { SetValue(WorkspaceProperty, value); }
        }

        /// <summary>
        /// Gets the height of the item when used horizontally.
        /// </summary>
        public static double HorizontalItemHeight
        {
            get { return 26; }
        }

        /// <summary>
        /// Gets the width of the item when used horizontally
        /// </summary>
        public static double HorizontalItemWidth
        {
            get { return 177; }
        }

        /// <summary>
        /// Gets the margin of the item when used horizontally.
        /// </summary>
        public static Thickness HorizontalItemMargin
        {
            get { return new Thickness(0.0, 0.0, -20.0, 0.0); }
        }

        /// <summary>
        /// Gets the height of the item when used vertically.
        /// </summary>
        public static double VerticalItemHeight
        {
            get { return 56.0; }
        }

        /// <summary>
        /// Gets the width of the item when used vertically.
        /// </summary>
        public static double VerticalItemWidth
        {
            get { return 76.0; }
        }

        /// <summary>
        /// Gets the margin of the item when used vertically.
        /// </summary>
        public static Thickness VerticalItemMargin
        {
            get { return new Thickness(0.0, 0.0, 0.0, -4.0); }
        }
      
        /// <summary>
        /// Releases all resources used by the <see cref="PageList"/>.
        /// </summary>
        public void Dispose()
        {
            _pages.Dispose();

            if (Monitor != null)
            {
                Monitor.Pages.CollectionChanged -= OnPagesCollectionChanged;
            }

            if (Workspace != null)
            {
                Workspace.Connected -= OnWorkspaceConnected;
                Workspace.Disconnected -= OnWorkspaceDisconnected;
                Workspace = null;
            }
        }

        /// <summary>
        /// Called when the orientation dependency property value changed.
        /// </summary>
        private static void OnOrientationValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PageList pageList = d as PageList;

            if (pageList != null && pageList.Monitor != null && pageList.Monitor.ActivePage != null)
            {
                if (pageList.Orientation == Orientation.Horizontal)
                {
                    pageList.ActivatePage(pageList.Monitor.ActivePage);
                }

                else if (pageList.Orientation == Orientation.Vertical)
                {
                    pageList.ActivatePage(pageList.Monitor.ActivePage);
                }
            }
        }

        /// <summary>
        /// Key presses are ignored by the <see cref="PageList"/>.
        /// </summary>
        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
        }

        /// <summary>
        /// Called when the context menu of the list opens.
        /// </summary>
        private void OnContextMenuOpened(object sender, RoutedEventArgs e)
        {
            if (Workspace != null && Workspace.CommandManager != null)
            {
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.SaveAllPages, null);
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.DeleteAllTasks, null);
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.StartGuardTour, null);
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.StopGuardTour, null);
            }
        }

        /// <summary>
        /// Called when the user click on a page list item.
        /// </summary> 
        private void OnPageButtonClick(object sender, MouseButtonEventArgs e)
        {
            ContentControl item = sender as ContentControl;

            if (item == null)
            {
                throw new InvalidOperationException();
            }

            IPage page = item.DataContext as IPage;

            if (page != null)
            {

                if (e.ChangedButton == MouseButton.Left)
                {
                    ActivatePage(page);
                }

                else if (e.ChangedButton == MouseButton.Middle && CanClosePage(page))
                {
                    ClosePage(page);
                }
            }

            if (PageButtonClicked != null)
            {
                PageButtonClicked(this, EventArgs.Empty);
            }

            e.Handled = true;
        }

        /// <summary>
        /// Called when the user click on the close button of one of the page in the list.
        /// </summary>
        private void OnPageButtonCloseClick(object sender, RoutedEventArgs e)
        {
            FrameworkElement button = sender as FrameworkElement;

            if (button == null)
            {
                throw new InvalidOperationException();
            }

            IPage page = button.DataContext as IPage;

            if (page != null)
            {
                ClosePage(page);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Called when the user use the mouse wheel when the cursor is over the list.
        /// </summary>
        private void OnPageButtonMouseWheel(object sender, MouseWheelEventArgs e)
        {
            DependencyObject originalSource = sender as DependencyObject;

            if (originalSource != null)
            {
                PageListScrollViewer scrollViewer = originalSource.FindAncestor<PageListScrollViewer>();

                if (scrollViewer != null)
                {
                    if (e.Delta > 0)
                    {
                        if (Orientation == Orientation.Vertical)
                        {
                            scrollViewer.ScrollUp();
                        }

                        else
                        {
                            scrollViewer.ScrollLeft();
                        }
                    }

                    else
                    {
                        if (Orientation == Orientation.Vertical)
                        {
                            scrollViewer.ScrollDown();
                        }

                        else
                        {
                            scrollViewer.ScrollRight();
                        }
                    }
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// Called when the user drags the mouse over one of the page list items.
        /// </summary>
        private void OnPageListItemDragEnter(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;

            if (e.Data != null)
            {
                IPage page = (sender as FrameworkElement)?.DataContext as IPage;

                if (page != null && Monitor != null && Monitor.ActivePage != page)
                {
                    ActivatePage(page);
                    e.Effects = DragDropEffects.Link;
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// Called when the dragged object leaves the drop target.
        /// </summary>
        private void OnPageListItemDragLeave(object sender, DragEventArgs e)
        {
        }

        /// <summary>
        /// Called when the dragged object moved while it is over the drop target.
        /// </summary>
        private void OnPageListItemDragOver(object sender, DragEventArgs e)
        {
            OnPageListItemDragEnter(sender, e);
        }

        /// <summary>
        /// Called when the page list changes.
        /// </summary>
        private void OnPagesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems != null && e.OldItems.Contains(Monitor.ActivePage) && Monitor.Pages.Count > 0)
            {
                if (!Monitor.IsLoadingPages)
                {
                    Monitor.ActivePage = Monitor.Pages[0];
                }
                this._pages.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(OnPagesCollectionChanged));
            }

            if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems != null && e.NewItems.Count > 0)
            {
                ScrollToEnd();
            }

            Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.SortPages, null);
            if (this.PageCollectionChanged != null)
            {
                this.PageCollectionChanged(this, EventArgs.Empty);
            }
        }

        private void OnPagesCollectionChanged()
        {
            _pages.ScrollIntoView(Monitor.ActivePage);
        }

        /// <summary>
        /// Called when an item is dropped into the list.
        /// </summary>
        private void OnPagesItemInserted(object sender, RoutedEventArgs e)
        {
            var page = _pages.DragItem as IPage;

            if (_pages.DragTargetItemIndex >= 0 && page != null)
            {
                if (_pages.DragTargetItemIndex < Monitor.Pages.Count)
                {
                    Monitor.Pages.Insert(_pages.DragTargetItemIndex, page);
                }

                else
                {
                    Monitor.Pages.Add(page);
                }

                Monitor.Window.Activate();
            }
        }

        /// <summary>
        /// Called when an item is removed from the list.
        /// </summary>
        private void OnPagesItemRemoved(object sender, RoutedEventArgs e)
        {
            if (_pages.DragOriginalItemIndex >= 0 && _pages.DragTargetItemIndex >= 0)
            {
                var page = _pages.DragItem as IPage;

                if (page != null)
                {
                    if (Monitor.Pages.Contains(page))
                    {
                        Monitor.Pages.Remove(page);
                    }
                }
            }
        }

        /// <summary>
        /// Called when the order of the page inside the list change.
        /// </summary>
        private void OnPagesItemsReordered(object sender, RoutedEventArgs e)
        {
            if (_pages.DragOriginalItemIndex >= 0 && _pages.DragTargetItemIndex >= 0)
            {
                Monitor.Pages.Move(_pages.DragOriginalItemIndex, _pages.DragTargetItemIndex);
            }
        }

        /// <summary>
        /// Ignores the PreviewMouseWheel event coming from destinations other than PageListItem.
        /// </summary>
        private void OnPagesPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            DependencyObject originalSource = e.OriginalSource as DependencyObject;

            if (originalSource != null)
            {
                e.Handled = originalSource.FindAncestor<PageListItem>() == null;
            }
        }

        /// <summary>
        /// Called when the workspace connects..
        /// </summary>
        private void OnWorkspaceConnected(object sender, Synergis.Common.Interfaces.DatastoreProxy.EventArgs.LoggedOnEventArgs e)
        {
            UpdateCanClose();
        }

        /// <summary>
        /// Called when the workspace disconnects.
        /// </summary>
        private void OnWorkspaceDisconnected(object sender, Synergis.Common.Interfaces.DatastoreProxy.EventArgs.LoggedOffEventArgs e)
        {
            UpdateCanClose();
        }

        /// <summary>
        /// Makes sure the specified page is visible and active.
        /// </summary>
        public void ActivatePage(IPage page)
        {
            if (page == null)
            {
                throw new ArgumentNullException();
            }

            // Cancel activate page when page is in edition.
            IConfigurationPage currentPage = this.Workspace.ActiveMonitor.ActivePage as IConfigurationPage;
            if (currentPage == null || currentPage.EndModifications() == true)
            {
                this.Monitor.ActivePage = page;
                this.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.StopGuardTour, this.Monitor);
                _pages.ScrollIntoView(page);
            }
        }

        /// <summary>
        /// Associates and initializes the specified workspace/monitor to this control instance.
        /// </summary>
        public void Initialize(Workspace.IWorkspace workspace, IMonitor monitor)
        {
            if (monitor == null)
            {
                throw new ArgumentNullException();
            }

            Monitor = monitor;
            Workspace = workspace as IWorkspace;

            if (Workspace != null)
            {
                Workspace.Connected += OnWorkspaceConnected;
                Workspace.Disconnected += OnWorkspaceDisconnected;
            }

            monitor.Pages.CollectionChanged += OnPagesCollectionChanged;
            UpdateCanClose();

            if (m_deleteallTaskMenuItem != null)
            {
                m_deleteallTaskMenuItem.Initialize(workspace);
                m_deleteallTaskMenuItem.Parameter = DataContext;
                m_saveAllPagesMenuItem.Initialize(workspace);
                m_saveAllPagesMenuItem.Parameter = DataContext;
                m_sortPagesMenuItem.Initialize(workspace);
                m_fullscreenMenuItem.Initialize(workspace);
                m_startGuardMenuItem.Initialize(workspace);
                m_stopGuardMenuItem.Initialize(workspace);
                m_stopGuardMenuItem.IsEnabled = true;
            }

            _pages.Initialize(typeof(IPage));
        }

        /// <summary>
        /// Makes sure the tail of the list will be visible.
        /// </summary>
        public void ScrollToEnd()
        {
            ScrollViewer scrollViewer = FindScrollViewer(_pages);

            if (scrollViewer != null)
            {
                if (Orientation == Orientation.Horizontal)
                {
                    scrollViewer.ScrollToHorizontalOffset(double.MaxValue);
                }

                else
                {
                    scrollViewer.ScrollToVerticalOffset(double.MaxValue);
                }
            }
        }

        /// <summary>
        /// Makes sure the active page is visible.
        /// </summary>
        public void ShowActivePage()
        {
            if (Workspace != null && Workspace.ActiveMonitor.ActivePage != null)
            {
                _pages.ScrollIntoView(Workspace.ActiveMonitor.ActivePage);
            }
        }

        /// <summary>
        /// Determines if the task list can be closed.
        /// </summary>
        private bool CanClosePage(IPage page)
        {
            var ce = Workspace.CommandManager.EvaluateCommand(WorkspaceCommands.DeleteTask, page);
            return ce.CanExecute;
        }

        /// <summary>
        /// Closes the page.
        /// </summary>
        private void ClosePage(IPage page)
        {
            Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.DeleteTask, page);
        }

        /// <summary>
        /// Finds and returns the <see cref="ScrollViewer"/> within the specified list box.
        /// </summary>
        private static ScrollViewer FindScrollViewer(ListBox listBox)
        {
            return listBox.FindFirstVisualChildOfType<ScrollViewer>();
        }

        /// <summary>
        /// Updates the bindings concerned by the CanClose.
        /// </summary>
        private void UpdateCanClose()
        {
            if (Workspace.IsConnected)
            {
                ClosingPageAllowed = Workspace.ApplicationType != Synergis.Common.Enumerations.ApplicationType.WebClientGclient ||
                    Workspace.Privileges.HasPrivilege(Synergis.Common.Enumerations.Privilege.ChangeWorkspace);
            }

            else
            {
                ClosingPageAllowed = true;
            }
        }
    }

    /// <summary>
    /// The <see cref="PageNameConverter"/> is used to create the visible page name according to its properties.
    /// </summary>
    internal sealed class PageNameConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // This converter is used with a MultiBinding.
            //                  [0]                [1]          [2]
            // Values = Content of the task   PageNumber     ModificationStatus

            string content = "???";

            if (values.Length == 3 && values[0] is string)
            {
                content = (string)values[0];

                // Append the page number if there is at least 2 pages.
                if (values[1] is int && (int)values[1] > 0)
                {
                    if (values[2] is bool && (bool)values[2])
                    {
                        content += string.Format(" ({0})", values[1]);
                    }
                }
            }

            return content;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
