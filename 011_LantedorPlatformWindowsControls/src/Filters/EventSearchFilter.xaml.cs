/*
 * A WPF filter control that shows event types as a checkable tree and turns the checked events,
 * plus an optional typed search value, into an EventSearchFilterCriteria held in Value.
 * SetParameters creates a config from a Type, and BuildNodes turns the config's items into tree
 * nodes while filling m_items, which maps each selectable item to its node. Checkbox clicks,
 * InitializeValue and Reset all rebuild m_selectedItems. UpdateSearchInput then derives the input
 * kind and label from that selection, and RefreshValue rebuilds Value from m_selectedItems and
 * SearchInput. SetParameters must run before any selection is made, because RefreshValue and
 * UpdateSummary look each selected item up in m_items.
 */
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Windows.Data.Criterias;
using Lantedor.Synergis.Windows.Data.Events;
using Lantedor.Windows.Controls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    /// <summary>
    /// Interaction logic for EventSearchFilter.xaml
    /// </summary>
    public partial class EventSearchFilter : FilterBase
    {
        #region Fields

        /// <summary>
        /// The SearchInput dependency property.
        /// </summary>
        public static readonly DependencyProperty SearchInputProperty = DependencyProperty.Register(
            nameof(SearchInput),
            typeof(object),
            typeof(EventSearchFilter),
            new PropertyMetadata(null, OnPropertySearchInputChanged));

        /// <summary>
        /// The SearchInputType dependency property.
        /// </summary>
        public static readonly DependencyProperty SearchInputTypeProperty =
            DependencyProperty.Register(
                nameof(SearchInputType),
                typeof(EventSearchInputType),
                typeof(EventSearchFilter),
                new PropertyMetadata(EventSearchInputType.None));

        /// <summary>
        /// The SearchText dependency property.
        /// </summary>
        public static readonly DependencyProperty SearchTextProperty = DependencyProperty.Register(
            nameof(SearchText),
            typeof(string),
            typeof(EventSearchFilter),
            new PropertyMetadata(string.Empty));

        /// <summary>
        /// The dictionary containing the relation between the event search items and the event tree ndes
        /// </summary>
        private readonly IDictionary<EventSearchItem, EventTreeNode> m_items =
            new Dictionary<EventSearchItem, EventTreeNode>();

        /// <summary>
        /// The nodes list.
        /// </summary>
        private readonly ObservableCollection<object> m_nodes = new ObservableCollection<object>();

        /// <summary>
        /// The selected items list.
        /// </summary>
        private readonly IList<EventSearchItem> m_selectedItems = new List<EventSearchItem>();

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EventSearchFilter"/> class.
        /// </summary>
        public EventSearchFilter()
        {
            InitializeComponent();

            // The tree is bound to m_nodes only once; SetParameters clears and refills this same
            // ObservableCollection, so the tree is updated through collection notifications
            // instead of by reassigning ItemsSource.
            m_treeView.ItemsSource = m_nodes;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the search input (text, number, GUID, int).
        /// </summary>
        /// <value>The search input.</value>
        public object SearchInput
        {
            get { return GetValue(SearchInputProperty); }
            set { SetValue(SearchInputProperty, value); }
        }

        /// <summary>
        /// Gets or sets the type of the search input
        /// </summary>
        public EventSearchInputType SearchInputType
        {
            get { return (EventSearchInputType)GetValue(SearchInputTypeProperty); }
            set { SetValue(SearchInputTypeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the search text.
        /// </summary>
        public string SearchText
        {
            get { return (string)GetValue(SearchTextProperty); }
            set { SetValue(SearchTextProperty, value); }
        }

        #endregion Properties

        #region Events

        /// <summary>
        /// Called when the SearchInput dependency property is changed.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnPropertySearchInputChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is EventSearchFilter filter)
            {
                // WPF calls this only when the effective value changes, so any real change to
                // SearchInput, including those made by UpdateSearchInput and InitializeValue,
                // rebuilds Value.
                filter.OnSearchInputChanged();
            }
        }

        /// <summary>
        /// Called when the value is changed.
        /// </summary>
        protected override void OnValueChanged()
        {
            base.OnValueChanged();
            // The summary is recomputed after every Value change so that it matches the new
            // criteria.
            UpdateSummary();
        }

        /// <summary>
        /// Called when checkbox is clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnCheckBoxClick(object sender, RoutedEventArgs e)
        {
            // The selection is rebuilt from scratch by scanning every node in m_items, so its
            // order follows dictionary enumeration. Group headers are absent from m_items and are
            // never collected.
            m_selectedItems.Clear();
            foreach (KeyValuePair<EventSearchItem, EventTreeNode> item in m_items)
            {
                if (item.Value.IsSelected)
                {
                    m_selectedItems.Add(item.Key);
                }
            }

            // Update SearchInput, SearchText and SearchInputType values.
            UpdateSearchInput();

            // Update value.
            RefreshValue();
        }

        #endregion Events

        #region EventHandlers

        /// <summary>
        /// Called when the SearchInput is changed.
        /// </summary>
        private void OnSearchInputChanged()
        {
            RefreshValue();
        }

        #endregion EventHandlers

        #region Methods

        public override void Reset()
        {
            // Passing null unchecks every node and, through UpdateSearchInput, clears SearchInput,
            // SearchInputType and SearchText. If this runs off the UI thread, that work is queued
            // and happens after Value is cleared below.
            SetSelectedItems(null);
            Value = null;
        }

        /// <inheritdoc />
        public override void SetParameters(params object[] objParams)
        {
            // The expected shape is an optional leading bool, which is skipped, followed by a Type
            // that derives from EventSearchFilterConfig. For example, (true, typeof(SomeConfig))
            // reads the Type at index 1. Any other shape leaves the tree unchanged.
            if (objParams != null && objParams.Length > 0)
            {
                var firstArgumentIndex = 0;

                if (objParams[0] is bool)
                {
                    firstArgumentIndex = 1;
                }

                if (objParams[firstArgumentIndex] is Type)
                {
                    var filterConfigType = (Type)objParams[firstArgumentIndex];

                    // IsSubclassOf excludes EventSearchFilterConfig itself, and
                    // Activator.CreateInstance requires the config type to have a public
                    // parameterless constructor.
                    if (filterConfigType.IsSubclassOf(typeof(EventSearchFilterConfig)))
                    {
                        m_nodes.Clear();

                        var filterConfig = (EventSearchFilterConfig)Activator.CreateInstance(filterConfigType);
                        var nodes = BuildNodes(filterConfig.EventSearchItems);

                        // Only the top-level nodes are sorted, by Priority and then by Text, both
                        // ascending. Child nodes keep the order they have in the config.
                        var collectionView = new ListCollectionView(nodes);
                        collectionView.SortDescriptions.Add(new SortDescription(ItemTreeNode.PriorityProperty.Name, ListSortDirection.Ascending));
                        collectionView.SortDescriptions.Add(new SortDescription(ItemTreeNode.TextProperty.Name, ListSortDirection.Ascending));

                        foreach (var node in collectionView)
                        {
                            m_nodes.Add(node);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Initializes the value.
        /// </summary>
        protected override void InitializeValue()
        {
            // GetEventsDataCriterion returns an empty list when the saved Input is null, so a
            // saved criteria without an input restores with nothing checked.
            if (Value is EventSearchFilterCriteria lCriteria)
            {
                var lTypes = lCriteria.GetEventsDataCriterion();
                var lInput = lCriteria.Input;
                // The selection is applied before the input is restored. SetSelectedItems runs
                // UpdateSearchInput, which may null SearchInput when the input type changes, and
                // setting lInput afterwards keeps the saved value.
                SetSelectedItems(lTypes);
                SearchInput = lInput;
            }

            UpdateSummary();
        }

        /// <summary>
        /// Refreshes the value.
        /// </summary>
        protected override void RefreshValue()
        {
            base.RefreshValue();

            // Events are added in m_selectedItems order. Each one is looked up in m_items, so
            // every selected item must come from the current tree.
            var events = new EventTypeCriteria();
            foreach (EventSearchItem item in m_selectedItems)
            {
                events.Values.Add(m_items[item].EventTypeData);
            }

            // A null input becomes an empty string so that the criteria's Input is never null.
            // This makes GetEventsDataCriterion, and therefore ValidateState and UpdateWarnings,
            // see the checked types even when nothing has been typed.
            var input = SearchInput ?? string.Empty;
            Value = new EventSearchFilterCriteria(input, events);
        }

        /// <summary>
        /// Builds the tree view nodes.
        /// </summary>
        /// <param name="eventSearchItems"></param>
        /// <returns></returns>
        private List<ItemTreeNode> BuildNodes(IEnumerable<EventSearchItem> eventSearchItems)
        {
            // m_items is rebuilt together with the tree, so entries from a previous config are
            // dropped.
            m_items.Clear();
            var treeViewItems = new List<ItemTreeNode>();

            foreach (var searchItem in eventSearchItems)
            {
                // Check if the entity type exists, is displayed and queryable (for local reports and remote user case);
                EntityTypeDefinition entityTypeDef = GlobalTypes.GetEntityDefinition(searchItem.EntityType);
                // An item whose entity type is hidden or not queryable is skipped together with
                // all its children.
                if (!entityTypeDef.IsDisplayed || !entityTypeDef.IsQueryable)
                {
                    continue;
                }

                ItemTreeNode treeViewItem;
                // An item with EventType.Invalid is a group header: it becomes a plain
                // ItemTreeNode showing ItemName and is not added to m_items, so it cannot be
                // selected itself. Any other item becomes a selectable EventTreeNode.
                if ((EventType)searchItem.EventTypeData.Type == EventType.Invalid)
                {
                    treeViewItem = new ItemTreeNode();
                    treeViewItem.Text = searchItem.ItemName;
                }
                else
                {
                    treeViewItem = new EventTreeNode(searchItem.EventTypeData, null);
                    m_items.Add(searchItem, (EventTreeNode)treeViewItem);
                }

                treeViewItem.Icon =
                    ImageProvider.GetImageSource(searchItem.EntityType.GetSmallImage());

                // Only one level of children is walked. Each child becomes an EventTreeNode
                // parented to the current node and is registered in m_items. Adding the same item
                // instance twice throws, because Dictionary.Add rejects duplicate keys.
                foreach (var childSearchItem in searchItem.Children)
                {
                    var childTreeViewItem = new EventTreeNode(childSearchItem.EventTypeData, treeViewItem);
                    childTreeViewItem.Icon =
                        ImageProvider.GetImageSource(childSearchItem.EntityType.GetSmallImage());

                    treeViewItem.Add(childTreeViewItem);
                    m_items.Add(childSearchItem, childTreeViewItem);
                }

                treeViewItems.Add(treeViewItem);
            }

            return treeViewItems;
        }

        /// <summary>
        /// Sets the selected items.
        /// </summary>
        /// <param name="itemsToSelect">The items to select.</param>
        private void SetSelectedItems(IList<EventTypeData> itemsToSelect)
        {
            // The body is held in a local function so that it can run immediately or be queued
            // unchanged on the dispatcher.
            void SetSelectedItemsHandler()
            {
                m_selectedItems.Clear();

                foreach (KeyValuePair<EventSearchItem, EventTreeNode> item in m_items)
                {
                    // Every node is set explicitly, so earlier checks are cleared. A null list
                    // therefore unchecks everything, and a node is matched by its EventTypeData
                    // being contained in the list.
                    if (itemsToSelect != null && itemsToSelect.Contains(item.Value.EventTypeData))
                    {
                        item.Value.IsSelected = true;
                        m_selectedItems.Add(item.Key);
                    }
                    else
                    {
                        item.Value.IsSelected = false;
                    }
                }

                // Updates the SearchInput, SearchText, SearchInputType.
                UpdateSearchInput();
            }

            // On the UI thread the selection is applied at once. Otherwise BeginInvoke queues it
            // and returns, so the caller continues before the nodes and m_selectedItems are
            // updated.
            if (Dispatcher.CheckAccess())
            {
                SetSelectedItemsHandler();
            }
            else
            {
                Dispatcher.BeginInvoke(new System.Action(SetSelectedItemsHandler));
            }
        }

        /// <summary>
        /// Updates the search input.
        /// </summary>
        private void UpdateSearchInput()
        {
            // The input kinds and labels found across the selection are collected without
            // duplicates.
            IList<EventSearchInputType> discoveredSearchInputTypes = new List<EventSearchInputType>();
            IList<string> discoveredInputText = new List<string>();

            foreach (EventSearchItem item in m_selectedItems)
            {
                if (!discoveredSearchInputTypes.Contains(item.SearchInputType))
                {
                    discoveredSearchInputTypes.Add(item.SearchInputType);
                }

                if (!discoveredInputText.Contains(item.SearchText))
                {
                    discoveredInputText.Add(item.SearchText);
                }
            }

            // An input editor is offered only when every selected item asks for the same input
            // kind and that kind is not None. For example, two Numeric items labelled "A" and "B"
            // give Numeric with DefaultSearchText, while one Text item and one Numeric item give
            // two kinds and fall to the reset branch.
            if (discoveredSearchInputTypes.Count == 1 && discoveredSearchInputTypes[0] != EventSearchInputType.None)
            {
                // Switching the input kind discards the old value, so a number typed for a numeric
                // search is not carried into a text search.
                if (SearchInputType != discoveredSearchInputTypes[0])
                {
                    SearchInput = null;
                }

                SearchInputType = discoveredSearchInputTypes[0];
                SearchText = discoveredInputText.Count == 1 ? discoveredInputText[0] : EventSearchItem.DefaultSearchText;

                // At least one item is selected here, and only the first one sets the numeric
                // editor's maximum.
                if (m_selectedItems[0] != null)
                {
                    m_numericSearchInput.Maximum = m_selectedItems[0].MaxNumerical;
                }

                switch (SearchInputType)
                {
                    case EventSearchInputType.Text:
                        // This pushes the value the editor currently shows back through its
                        // binding, so the bound source matches what is displayed after the kind or
                        // label changes.
                        BindingOperations.GetBindingExpressionBase(m_textSearchInput, TextBox.TextProperty).UpdateSource();
                        break;

                    case EventSearchInputType.Numeric:
                        BindingOperations.GetBindingExpressionBase(m_numericSearchInput, NumericUpDown.ValueProperty)
                            .UpdateSource();
                        break;
                }
            }
            else
            {
                // This branch covers an empty selection, mixed input kinds, and selections whose
                // items all ask for no input.
                SearchInput = null;
                SearchInputType = EventSearchInputType.None;
                SearchText = string.Empty;
            }
        }

        /// <summary>
        /// Updates the summary.
        /// </summary>
        protected override void UpdateSummary()
        {
            // With no selection, Summary is cleared and ShortSummary comes from a resource string.
            // The other branches set only Summary and leave ShortSummary unchanged.
            if (m_selectedItems.Count == 0)
            {
                Summary = null;
                ShortSummary = TLanguage.GetString(5712);
            }
            else if (m_selectedItems.Count == 1)
            {
                // Only one selected item.
                Summary = m_items[m_selectedItems[0]].Text;
            }
            else
            {
                // With several selected items, the summary is a resource format string filled with
                // the number of selected items.
                Summary = string.Format(TLanguage.GetString(1811), m_selectedItems.Count);
            }
        }

        /// <summary>
        /// Updates the warnings.
        /// </summary>
        protected override void UpdateWarnings()
        {
            // A warning is raised only while the filter is applied and the criteria holds no event
            // types. Because RefreshValue never leaves Input null, that list follows the current
            // selection.
            Warnings.Clear();
            if (Value is EventSearchFilterCriteria lCriteria)
            {
                var lTypes = lCriteria.GetEventsDataCriterion();
                if (IsApplied && lTypes != null && lTypes.Count == 0)
                {
                    Warnings.Add(new Warning(Title, TLanguage.GetString(4221)));
                }
            }
        }

        /// <summary>
        /// Validates the state.
        /// </summary>
        protected override void ValidateState()
        {
            // The state is valid only when Value is an EventSearchFilterCriteria carrying at least
            // one event type. A null Value, or a criteria whose Input is null, is therefore
            // invalid.
            var lValid = false;
            if (Value is EventSearchFilterCriteria lCriteria)
            {
                var lTypes = lCriteria.GetEventsDataCriterion();
                if (lTypes != null && lTypes.Count > 0)
                {
                    lValid = true;
                }
            }

            IsStateValid = lValid;
        }

        #endregion Methods
    }
}
