/*
 * Hosts a list of custom field items, shown through a collection view grouped and sorted by group,
 * priority and name, and keeps a read-only HasMandatoryFields flag current as the item collection
 * is replaced or changed. When item containers are generated, the visual tree is scanned and every
 * IDisposable element found is recorded. These elements are disposed when the items are replaced
 * or the collection is reset. A button click marks fields as set and raises
 * CustomFieldsCreationRequested. Initialize passes a workspace to two converters held in the
 * control's resources.
 */
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls.TypedFields.TypedFieldItems;
using Lantedor.Synergis.Windows.Data.Converters;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Lantedor.Platform.Windows.Controls.CustomFields
{

    /// <summary>
    /// Interaction logic for CustomFieldsPanel.xaml
    /// </summary>
    public partial class CustomFieldsPanel : UserControl
    {
        #region Fields
        /// <summary>
        /// Defaults to true, and the set-fields button handler sets it to true again; nothing here
        /// sets it to false.
        /// </summary>
        public static readonly DependencyProperty AreCustomFieldSetProperty = DependencyProperty.Register("AreCustomFieldSet", typeof(Boolean), typeof(CustomFieldsPanel), new UIPropertyMetadata(true));
        public static readonly DependencyProperty GroupedViewProperty = DependencyProperty.Register("GroupedView", typeof(ICollectionView), typeof(CustomFieldsPanel));
        /// <summary>
        /// Only this class can set the flag through the key. It is recomputed when the item
        /// collection is replaced and on every change to that collection.
        /// </summary>
        public static readonly DependencyPropertyKey HasMandatoryFieldsPropertyKey = DependencyProperty.RegisterReadOnly("HasMandatoryFields", typeof(Boolean), typeof(CustomFieldsPanel), new PropertyMetadata(false));
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(Boolean), typeof(CustomFieldsPanel), new PropertyMetadata(false));
        /// <summary>
        /// Replacing the collection runs OnPropertyCustomFieldItemsChanged, which moves the
        /// CollectionChanged subscription and rebuilds GroupedView.
        /// </summary>
        public static DependencyProperty CustomFieldItemsProperty = DependencyProperty.Register("CustomFieldItems", typeof(ObservableCollection<TypedFieldItemValueBase>), typeof(CustomFieldsPanel), new PropertyMetadata(OnPropertyCustomFieldItemsChanged));

        /// <summary>
        /// Holds the IDisposable visual elements found after the last container generation.
        /// PerformCleanup disposes them and empties the set.
        /// </summary>
        private HashSet<IDisposable> m_disposables = new HashSet<IDisposable>();
        #endregion Fields

        #region Properties
        public bool AreCustomFieldSet
        {
            get { return (bool)GetValue(AreCustomFieldSetProperty); }
            set { SetValue(AreCustomFieldSetProperty, value); }
        }
        public ObservableCollection<TypedFieldItemValueBase> CustomFieldItems
        {
            get { return (ObservableCollection<TypedFieldItemValueBase>)GetValue(CustomFieldItemsProperty); }
            set { SetValue(CustomFieldItemsProperty, value); }
        }
        public ICollectionView GroupedView
        {
            get { return (ICollectionView)GetValue(GroupedViewProperty); }
            private set { SetValue(GroupedViewProperty, value); }
        }
        public bool HasMandatoryFields
        {
            get { return (bool)GetValue(HasMandatoryFieldsPropertyKey.DependencyProperty); }
            private set { SetValue(HasMandatoryFieldsPropertyKey, value); }
        }
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }
        #endregion Properties

        #region Constructors
        /// <summary>
        /// Merges the typed field item resource dictionary into the application resources once per
        /// type. Any exception raised while loading or merging is caught and ignored.
        /// </summary>
        static CustomFieldsPanel()
        {
            try
            {
                ResourceDictionary listTemplateDictionary = Application.LoadComponent(new Uri("Lantedor.Platform.Windows.Controls;;;Component/TypedFields/TypedFieldItems/TypedFieldItem.xaml", UriKind.Relative)) as ResourceDictionary;
                Application.Current.Resources.MergedDictionaries.Add(listTemplateDictionary);
            }
            catch { }
        }

        public CustomFieldsPanel()
        {
            InitializeComponent();
            // Each time the list finishes generating containers, the set of disposable elements is
            // rebuilt.
            m_list.ItemContainerGenerator.StatusChanged += OnItemContainerGeneratorStatusChanged;
        }

        #endregion Constructors

        #region Events
        /// <summary>
        /// Triggered on button click
        /// </summary>
        public event EventHandler CustomFieldsCreationRequested;
        #endregion

        #region Methods
        /// <summary>
        /// Order matters: the old collection is unsubscribed first. The view is then rebuilt, which
        /// disposes tracked elements, the flag is recomputed, and only then is the new collection
        /// subscribed.
        /// </summary>
        protected static void OnPropertyCustomFieldItemsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            CustomFieldsPanel panel = sender as CustomFieldsPanel;
            if (panel != null)
            {
                panel.UnsubscribeCustomFieldItems(e.OldValue as INotifyCollectionChanged);
                panel.UpdateGroupCollection();
                panel.HasMandatoryFields = panel.CustomFieldItems != null && panel.CustomFieldItems.Any(field => field.IsMandatory);
                panel.SubscribeCustomFieldItems(e.NewValue as INotifyCollectionChanged);
            }
        }
        private void OnButtonSetCustomFieldsClick(object sender, RoutedEventArgs e)
        {
            AreCustomFieldSet = true;

            if (CustomFieldsCreationRequested != null)
            {
                CustomFieldsCreationRequested(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Only a Reset disposes the tracked elements. Any action, such as Add or Remove,
        /// recomputes HasMandatoryFields from the whole collection.
        /// </summary>
        private void OnCustomFieldItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                PerformCleanup();
            }
            HasMandatoryFields = CustomFieldItems != null && CustomFieldItems.Any(field => field.IsMandatory);
        }
        /// <summary>
        /// Subtracts the wheel delta from the current offset. At offset 300, a delta of 120 scrolls
        /// to 180, and a delta of -120 scrolls to 420.
        /// </summary>
        private void OnHandleMouseWheel(object sender, RoutedEventArgs e)
        {
            MouseWheelEventArgs mouseWheelEventArgs = (MouseWheelEventArgs)e;
            double delta = mouseWheelEventArgs.Delta;
            double offset = m_scrollViewer.VerticalOffset;
            m_scrollViewer.ScrollToVerticalOffset(offset - delta);
        }
        /// <summary>
        /// The scan is queued on the dispatcher at Input priority, so it runs after this handler
        /// returns rather than during the status change.
        /// </summary>
        private void OnItemContainerGeneratorStatusChanged(object sender, EventArgs e)
        {
            ItemContainerGenerator generator = (ItemContainerGenerator)sender;
            if (generator.Status == GeneratorStatus.ContainersGenerated)
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(RetrieveDisposableItems));
            }
        }
        /// <summary>
        /// Removing first keeps one handler if Loaded fires more than once. Passing true makes the
        /// handler also receive wheel events already marked handled by inner elements.
        /// </summary>
        private void OnScrollViewerLoaded(object sender, RoutedEventArgs e)
        {
            m_list.RemoveHandler(ScrollViewer.MouseWheelEvent, new RoutedEventHandler(OnHandleMouseWheel));
            m_list.AddHandler(ScrollViewer.MouseWheelEvent, new RoutedEventHandler(OnHandleMouseWheel), true);
        }

        /// <summary>
        /// Each converter is initialized only if the resource exists and is a WorkspaceConverter;
        /// otherwise it is skipped.
        /// </summary>
        public void Initialize(IWorkspace workspace)
        {
            WorkspaceConverter converter = Resources["EntityToNameConverter"] as WorkspaceConverter;
            if (converter != null)
            {
                converter.Initialize(workspace);
            }

            converter = Resources["EntityToImageConverter"] as WorkspaceConverter;
            if (converter != null)
            {
                converter.Initialize(workspace);
            }
        }

        /// <summary>
        /// Walks the visual tree depth first. When a child is IDisposable, it is added and its own
        /// descendants are not searched. The HashSet ignores an element added twice.
        /// </summary>
        private static void ExtractDisposable(DependencyObject parent, ref HashSet<IDisposable> disposables)
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is IDisposable)
                {
                    disposables.Add((IDisposable)child);
                }
                else
                {
                    ExtractDisposable(child, ref disposables);
                }
            }
        }
        /// <summary>
        /// Disposes every tracked element, then empties the set so nothing is disposed twice by a
        /// later cleanup.
        /// </summary>
        private void PerformCleanup()
        {
            foreach (IDisposable disposable in m_disposables)
            {
                disposable.Dispose();
            }
            m_disposables.Clear();
        }
        /// <summary>
        /// Clears without disposing, so the set reflects only the current tree. Elements dropped
        /// this way are not disposed here.
        /// </summary>
        private void RetrieveDisposableItems()
        {
            m_disposables.Clear();
            ExtractDisposable(this, ref m_disposables);
        }

        private void SubscribeCustomFieldItems(INotifyCollectionChanged list)
        {
            if (list != null)
            {
                list.CollectionChanged += OnCustomFieldItemsCollectionChanged;
            }
        }
        private void UnsubscribeCustomFieldItems(INotifyCollectionChanged list)
        {
            if (list != null)
            {
                list.CollectionChanged -= OnCustomFieldItemsCollectionChanged;
            }
        }
        /// <summary>
        /// A null CustomFieldItems yields a view over an empty collection. Items are grouped by
        /// GroupName and sorted by GroupName, then GroupPriority, then Name, using the dependency
        /// property names as property paths.
        /// </summary>
        private void UpdateGroupCollection()
        {
            PerformCleanup();
            ICollectionView view = new ListCollectionView(CustomFieldItems ?? new ObservableCollection<TypedFieldItemValueBase>());
            view.GroupDescriptions.Add(new PropertyGroupDescription(TypedFieldItem.GroupNameProperty.Name));
            view.SortDescriptions.Add(new SortDescription(TypedFieldItem.GroupNameProperty.Name, ListSortDirection.Ascending));
            view.SortDescriptions.Add(new SortDescription(TypedFieldItem.GroupPriorityProperty.Name, ListSortDirection.Ascending));
            view.SortDescriptions.Add(new SortDescription(TypedFieldItem.NameProperty.Name, ListSortDirection.Ascending));
            GroupedView = view;
        }

        #endregion Methods
    }
}
