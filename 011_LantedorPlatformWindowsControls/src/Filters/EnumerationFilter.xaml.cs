/*
 * A WPF filter control that lists the values of an enum type as a sorted, possibly nested list and
 * builds an EnumCriteria from the checked ones. SetParameters fills the root collection from the
 * enum type, an optional whitelist and feature availability, then BuildItemTree nests items under
 * their parent enumeration values. Every item's IsSelectedChanged goes to one handler that
 * cascades the state to children, refreshes the parents and recomputes Value. Value changes then
 * feed the summary, warnings and validity overrides, and a template swap switches between
 * check-box and radio-button rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;
using System.Windows.Media;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.Enums;
using Lantedor.Synergis.Windows.Data.FeatureManager;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    /// <summary>
    /// Interaction logic for EnumerationFilter.xaml
    /// </summary>
    public partial class EnumerationFilter
    {
        #region Dependency properties

        /// <summary>
        /// Defaults to true; the change callback swaps the item template, so a value set before the
        /// templates load changes nothing visible.
        /// </summary>
        public static readonly DependencyProperty EnableMultiSelectionProperty =
            DependencyProperty.Register("EnableMultiSelection", typeof(bool), typeof(EnumerationFilter),
                new PropertyMetadata(true, OnEnableMultiSelectionPropertyChanged));

        /// <summary>
        /// Gets or sets the flag representing EnableMultiSelection.
        /// </summary>
        /// <value>The value of EnableMultiSelection.</value>
        public bool EnableMultiSelection
        {
            get => (bool)GetValue(EnableMultiSelectionProperty);
            set => SetValue(EnableMultiSelectionProperty, value);
        }

        /// <summary>
        /// Set to true by BuildItemTree once any item is attached under a parent;
        /// HasParentItemsToMarginConverter turns this kind of flag into a row margin.
        /// </summary>
        public static readonly DependencyProperty HasParentItemsProperty =
            DependencyProperty.Register("HasParentItems", typeof(bool), typeof(EnumerationFilter));

        public bool HasParentItems
        {
            get => (bool)GetValue(HasParentItemsProperty);
            set => SetValue(HasParentItemsProperty, value);
        }

        #endregion

        #region Variables

        /// <summary>
        /// Set by SetParameters; every selection read and the generic EnumCriteria type depend on
        /// it, so those calls need SetParameters to have run first.
        /// </summary>
        Type m_typeEnum;
        DataTemplate m_multiSelectionTemplate;
        DataTemplate m_singleSelectionTemplate;
        /// <summary>
        /// Re-entrancy guard for OnItemIsSelectedChanged, so the cascade of IsSelected writes it
        /// makes does not re-run the handler for each touched item.
        /// </summary>
        bool m_updatingChildrenIsChecked;
        /// <summary>
        /// One GUID per filter instance, so the radio buttons of two filters under the same window
        /// do not join a single mutually exclusive group.
        /// </summary>
        readonly Guid m_groupNameGuid = Guid.NewGuid();
        /// <summary>
        /// Holds only root items; children live in each item's Items and are reached through
        /// ApplyActionRecusively.
        /// </summary>
        readonly ObservableCollection<EnumerationItem> m_items = new ObservableCollection<EnumerationItem>();

        #endregion

        #region Properties

        /// <summary>
        /// Gets the sorted view of the filter items.
        /// </summary>
        public ListCollectionView Items
        {
            // Casts the ItemsSource set in the constructor, so this throws if something else
            // replaces m_tvEnums.ItemsSource.
            get { return (ListCollectionView)m_tvEnums.ItemsSource; }
        }

        #endregion

        #region Constructors

        public EnumerationFilter()
        {
            InitializeComponent();

            ListCollectionView collectionView = new ListCollectionView(m_items);
            // Sorting is by Priority, then by Name for equal priorities; the view sorts only for
            // display, while m_items keeps insertion order for the selection walks.
            collectionView.SortDescriptions.Add(new SortDescription("Priority", ListSortDirection.Ascending));
            collectionView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            m_tvEnums.ItemsSource = collectionView;
            // Subscribed after the view is built, so every later Add hooks the new root tree's
            // IsSelectedChanged events.
            m_items.CollectionChanged += OnItemsCollectionChanged;

            // Must follow InitializeComponent, because FindResource looks up the templates among
            // the resources that XAML loading supplies.
            InitializeTemplates();

            // Containers are created asynchronously, so radio group names can only be set once the
            // generator reports a status change.
            m_tvEnums.ItemContainerGenerator.StatusChanged += OnItemContainerGeneratorStatusChanged;
        }

        #endregion

        #region Methods

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                m_items.CollectionChanged -= OnItemsCollectionChanged;
                m_tvEnums.ItemContainerGenerator.StatusChanged -= OnItemContainerGeneratorStatusChanged;
                // Walks the whole tree, children included, because SuscribeItems hooked every
                // level, not just the roots.
                UnsuscribeItems(m_items);
            }
        }

        protected override void OnValueChanged()
        {
            base.OnValueChanged();
            // Every Value change, including those made from item events through RefreshValue,
            // rebuilds the summary text.
            UpdateSummary();
        }

        #endregion

        #region Events

        private void OnButtonCheckAllClick(object sender, RoutedEventArgs e)
        {
            // Each root assignment fires OnItemIsSelectedChanged, which pushes the state down to
            // that root's children and refreshes Value once per root.
            foreach (EnumerationItem item in m_items)
            {
                item.IsSelected = true;
            }
        }

        private void OnButtonCheckNoneClick(object sender, RoutedEventArgs e)
        {
            foreach (EnumerationItem item in m_items)
            {
                item.IsSelected = false;
            }
        }

        /// <summary>
        /// Raised when multi-selection is enabled or disabled
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">The event's arguments.</param>
        protected static void OnEnableMultiSelectionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Static callback required by the dependency property; it forwards to the instance so
            // the template can be swapped.
            EnumerationFilter filter = d as EnumerationFilter;
            if (filter != null)
                filter.EnableMultiSelectionChanged();
        }

        /// <summary>
        /// Raised when the status of the item container generator changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnItemContainerGeneratorStatusChanged(object sender, EventArgs e)
        {
            // Re-applies the shared radio group name each time containers are regenerated, such as
            // after scrolling or an item reset.
            UpdateRadioButtonGroupNames();
        }

        /// <summary>
        /// Raised when a filter item IsSelected property changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnItemIsSelectedChanged(object sender, EventArgs e)
        {
            // A nested call made while a cascade is running returns here, so parent and child
            // updates are not processed twice.
            if (m_updatingChildrenIsChecked)
                return;
            m_updatingChildrenIsChecked = true;

            //Update the IsSelected property to all children
            EnumerationItem modifiedItem = sender as EnumerationItem;
            if (modifiedItem != null)
            {
                foreach (EnumerationItem childItem in modifiedItem.Items)
                {
                    // Each direct child subtree gets the modified item's state, so checking a
                    // parent checks all its descendants at every depth.
                    ApplyActionRecusively(item => item.IsSelected = modifiedItem.IsSelected, childItem);
                }
            }

            //Update the IsChecked property of parents if necessary
            RefreshParentCheckedState();
            // Parents are refreshed first so the criteria built by RefreshValue reflects their
            // updated states.
            RefreshValue();
            // Cleared only after all cascaded writes are done; any IsSelectedChanged raised before
            // this point, by the cascade or the parent refresh, was ignored.
            m_updatingChildrenIsChecked = false;
        }

        /// <summary>
        /// Raised when an item is added or removed from the m_items collection.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove are handled; Clear raises a Reset action that is ignored here,
            // which is why SetParameters unsubscribes by hand before clearing.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    SuscribeItems(e.NewItems);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    UnsuscribeItems(e.OldItems);
                    break;
            }
        }

        /// <summary>
        /// Resets the filter value back to the factory state
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            //Uncheck all items
            SetSelectedItems(null);
            // Done after the deselection so the null is not overwritten by the criteria the item
            // events just built.
            Value = null;
        }

        /// <summary>
        /// Sets the parameters.
        /// </summary>
        /// <param name="objParams">The parameters.</param>
        /// <exception cref="System.NotSupportedException">
        /// </exception>
        public override void SetParameters(params object[] objParams)
        {
            // Must precede Clear, since the Reset raised by Clear does not reach UnsuscribeItems.
            UnsuscribeItems(m_items);
            m_items.Clear();

            // Without a leading Type the list stays empty and no exception is raised.
            if (objParams != null && objParams.Length > 0 && objParams[0] is Type)
            {
                m_typeEnum = (Type)objParams[0];

                List<Enum> whiteList = null;
                if (objParams.Length > 1)
                {
                    // An array argument is a whitelist; every element must be an Enum, or the
                    // foreach cast throws.
                    if (objParams[1] is Array)
                    {
                        Array items = (Array)objParams[1];
                        whiteList = new List<Enum>(items.Length);
                        foreach (Enum item in items)
                            whiteList.Add(item);
                    }
                    else if (objParams[1] is Type && ((Type)objParams[1]).IsSubclassOf(typeof(EnumerationFilterConfig)))
                    {
                        // A config type is created through its parameterless constructor;
                        // ParametersFilter, when set, trims only config-supplied values, not array
                        // whitelists.
                        EnumerationFilterConfig config = Activator.CreateInstance((Type)objParams[1]) as EnumerationFilterConfig;
                        if (config != null && config.AcceptedValues != null)
                        {
                            whiteList = new List<Enum>();
                            foreach (Enum item in config.AcceptedValues)
                                if (ParametersFilter == null || ParametersFilter(item))
                                    whiteList.Add(item);
                        }
                    }
                }

                if (m_typeEnum.IsEnum)
                {
                    List<EnumerationItem> items = new List<EnumerationItem>();

                    foreach (Enum item in Enum.GetValues(m_typeEnum))
                    {
                        // A null whitelist accepts every enum value; an empty one accepts none and
                        // leads to the NotSupportedException below.
                        if (whiteList == null || whiteList.Contains(item))
                        {
                            var filterItem = EnumerationItem.BuildEnumerationItem(item);
                            if (filterItem != null)
                            {
                                //Check to see if the event is available
                                if (item is EventSourceType)
                                {
                                    if (FeatureAvailabilityManager.Instance.IsAvailable((EventSourceType)item))
                                        items.Add(filterItem);
                                }
                                else if (item is HealthEventType)
                                {
                                    if (FeatureAvailabilityManager.Instance.IsAvailable((HealthEventType)item))
                                        items.Add(filterItem);
                                }
                                else
                                {
                                    items.Add(filterItem);
                                }
                            }
                        }
                    }

                    // Nesting happens before any root reaches m_items, so the Add handler
                    // subscribes complete trees.
                    BuildItemTree(items);
                }

                // Thrown when filtering left nothing, and also when the parameter type is not an
                // enum.
                if (m_items.Count == 0)
                    throw new NotSupportedException("The specified type is not supported");
            }
        }

        /// <summary>
        /// Initializes the filter's value according to the query definition
        /// </summary>
        protected override void InitializeValue()
        {
            // Each IsSelected write can fire OnItemIsSelectedChanged, which rebuilds Value from
            // the selection as it goes.
            SetSelectedItems(Value as EnumCriteriaBase);
            UpdateSummary();
        }

        protected override void RefreshValue()
        {
            base.RefreshValue();
            // Value becomes a new criteria holding every selected item at any depth, or null when
            // m_typeEnum is not an enum.
            Value = GetSelectedItemsEx();
        }

        protected override void UpdateWarnings()
        {
            Warnings.Clear();
            EnumCriteriaBase enumCriteria = Value as EnumCriteriaBase;
            // Warns only when the filter is applied and the criteria exists but holds no values; a
            // null Value gives no warning.
            if ((IsApplied) && (enumCriteria != null) && (enumCriteria.ItemsList.Count == 0))
            {
                Warnings.Add(new Lantedor.Synergis.Common.Interfaces.Reporting.Warning(this.Title, TLanguage.GetString(4221)));
            }
        }

        protected override void ValidateState()
        {
            var criteria = Value as EnumCriteriaBase;
            // Valid only with at least one selected value; a null Value or an empty list is
            // invalid.
            IsStateValid = criteria != null && (criteria.ItemsList != null && criteria.ItemsList.Count > 0);
        }

        /// <summary>
        /// attempts to find a direct child of the type specified
        /// </summary>
        private static T FindFirstElementInVisualTree<T>(DependencyObject parentElement) where T : DependencyObject
        {
            // Depth-first search: each child is tested before its subtree, so the first match in
            // pre-order is returned, not only a direct child.
            int count = VisualTreeHelper.GetChildrenCount(parentElement);

            if (count == 0)
            {
                // we've reached the bottom of the visual tree without finding T
                return null;
            }
            
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parentElement, i);

                if (child != null && child is T)
                {
                    return (T)child;
                }

                var item = FindFirstElementInVisualTree<T>(child);
                if (item != null)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Applies the specified action on all subitems recursivley
        /// </summary>
        /// <param name="itemAction"></param>
        /// <param name="targetItem"></param>
        private void ApplyActionRecusively(Action<EnumerationItem> itemAction, EnumerationItem targetItem)
        {
            // A stack gives a depth-first walk without recursion; siblings are visited in reverse
            // of their Items order.
            Stack<EnumerationItem> itemsQueue = new Stack<EnumerationItem>();
            // The target itself also receives the action; a null target does nothing.
            if (targetItem != null)
                itemsQueue.Push(targetItem);

            while (itemsQueue.Count > 0)
            {
                var item = itemsQueue.Pop();
                itemAction(item);
                foreach (EnumerationItem subItem in item.Items)
                    itemsQueue.Push(subItem);
            }
        }

        /// <summary>
        /// Builds the the tree items based on item type parent information
        /// </summary>
        /// <param name="items"></param>
        private void BuildItemTree(List<EnumerationItem> items)
        {
            // Reset on every rebuild so stale nesting from earlier parameters does not keep the
            // indent.
            HasParentItems = false;

            var tempItems = new List<EnumerationItem>(items);
            // Indexed against a live Count, so parents appended during the loop are processed too
            // and get attached to their own parents in turn.
            for (int index = 0; index < tempItems.Count; index++)
            {
                EnumerationItem item = tempItems[index];
                ParentEnumerationAttribute parentInfo = item.Value.GetParentEnumerationAttribute();
                if (parentInfo != null)
                {
                    // The parent is rebuilt from the attribute's enum type and numeric id, for
                    // example Type X with Id 3 yields the X value whose number is 3.
                    Enum parentEnum = (Enum)Enum.ToObject(parentInfo.Type, parentInfo.Id);

                    // Reuses an item already in the list, so siblings that share a parent end up
                    // under one item.
                    EnumerationItem parentItem = tempItems.FirstOrDefault(i => i.Value.Equals(parentEnum));
                    if (parentItem == null)
                    {
                        // A parent absent from the enum list or the whitelist is still created, so
                        // it appears even when it was filtered out.
                        parentItem = EnumerationItem.BuildEnumerationItem(parentEnum);
                        if (parentItem != null)
                            tempItems.Add(parentItem);
                    }

                    if (parentItem != null)
                    {
                        parentItem.AddChild(item);
                        HasParentItems = true;
                    }
                }
            }

            // Only items without a parent attribute become roots; an item whose parent could not
            // be built is left out of m_items.
            foreach (var item in tempItems)
            {
                ParentEnumerationAttribute parentInfo = item.Value.GetParentEnumerationAttribute();
                if (parentInfo == null)
                    m_items.Add(item);
            }

        }

        /// <summary>
        /// Applies the targeted template, based on multi-selection property
        /// </summary>
        private void EnableMultiSelectionChanged()
        {
            // If the target template was not found, the current template stays in place.
            if (EnableMultiSelection)
            {
                if (m_multiSelectionTemplate == null)
                    return;
                m_tvEnums.ItemTemplate = m_multiSelectionTemplate;
            }
            else
            {
                if (m_singleSelectionTemplate == null)
                    return;
                m_tvEnums.ItemTemplate = m_singleSelectionTemplate;
            }
        }

        /// <summary>
        /// Gets the selected items
        /// </summary>
        /// <returns>IList of enum</returns>
        private IList GetSelectedItems()
        {
            string singleText;
            return GetSelectedItems(out singleText);
        }

        /// <summary>
        /// Gets the selected items
        /// </summary>
        /// <returns>IList of enum</returns>
        private IList GetSelectedItems(out string singleSelectionText)
        {
            singleSelectionText = String.Empty;
            string singleText = String.Empty;
            if (m_typeEnum.IsEnum)
            {
                // Builds a List of the runtime enum type through reflection, since m_typeEnum is
                // only known once SetParameters has run.
                Type listType = typeof(List<>);
                Type genericTypedListType = listType.MakeGenericType(m_typeEnum);
                IList lst = (IList)Activator.CreateInstance(genericTypedListType);

                foreach (EnumerationItem rootItem in m_items)
                {
                    ApplyActionRecusively(item =>
                                          {
                                              if (item.IsSelected)
                                              {
                                                  // Overwritten at each selected item, so it ends as
                                                  // the name of the last selected item visited;
                                                  // callers use it only when exactly one is selected.
                                                  singleText = item.Name;
                                                  lst.Add(item.Value);
                                              }
                                          }, rootItem);
                }
                singleSelectionText = singleText;
                return lst;
            }
            return null;
        }

        /// <summary>
        /// Gets the selected items
        /// </summary>
        /// <returns>IList of enum</returns>
        private EnumCriteriaBase GetSelectedItemsEx()
        {
            string singleText;
            return GetSelectedItemsEx(out singleText);
        }

        /// <summary>
        /// Gets the selected items
        /// </summary>
        /// <returns>IList of enum</returns>
        private EnumCriteriaBase GetSelectedItemsEx(out string singleSelectionText)
        {
            singleSelectionText = String.Empty;
            string singleText = String.Empty;
            if (m_typeEnum.IsEnum)
            {
                // Creates EnumCriteria for m_typeEnum through reflection, for example EnumCriteria
                // of HealthEventType when that type was passed to SetParameters.
                Type enumCriteria = typeof(EnumCriteria<>);
                Type enumCriteriaType = enumCriteria.MakeGenericType(m_typeEnum);
                EnumCriteriaBase lst = (EnumCriteriaBase)Activator.CreateInstance(enumCriteriaType);

                foreach (EnumerationItem rootItem in m_items)
                {
                    ApplyActionRecusively(item =>
                    {
                        if (item != null && item.IsSelected)
                        {
                            singleText = item.Name;
                            // Parents and children are added alike, so a checked parent with two
                            // checked children gives three values.
                            lst.AddItem(item.Value);
                        }
                    }, rootItem);
                }
                singleSelectionText = singleText;
                return lst;
            }
            return null;
        }

        /// <summary>
        /// Initializes the multi-selection and single-selection templates
        /// </summary>
        private void InitializeTemplates()
        {
            // FindResource throws when a key is missing; the as-cast gives null only when the
            // resource is not a DataTemplate.
            m_multiSelectionTemplate = FindResource("MultiSelectionTemplate") as DataTemplate;
            m_singleSelectionTemplate = FindResource("SingleSelectionTemplate") as DataTemplate;
        }

        /// <summary>
        /// Refreshes the checked state of all parent items.
        /// </summary>
        private void RefreshParentCheckedState()
        {
            foreach (EnumerationItem item in m_items)
            {
                ApplyActionRecusively(parentItem =>
                {
                    // Leaf items are skipped, since only items with children derive their check
                    // state from them.
                    if (parentItem.Items.Count > 0)
                        parentItem.UpdateCheckState();
                }, item);
            }
        }

        /// <summary>
        /// Sets the selected items
        /// </summary>
        /// <param name="criteria"></param>
        private void SetSelectedItems(EnumCriteriaBase criteria)
        {
            foreach (EnumerationItem rootItem in m_items)
            {
                // A null criteria or list clears every item, which is how Reset unchecks
                // everything.
                ApplyActionRecusively(item => item.IsSelected = (criteria != null && criteria.ItemsList != null && criteria.ItemsList.Contains(item.Value)), rootItem);
            }
        }

        /// <summary>
        /// Subscribes the filter item's event handlers
        /// </summary>
        /// <param name="items"></param>
        private void SuscribeItems(IEnumerable items)
        {
            // Hooks each node in the added trees, so a change at any depth reaches
            // OnItemIsSelectedChanged.
            foreach (EnumerationItem rootItem in items)
            {
                ApplyActionRecusively(item =>
                {
                    if (item != null)
                        item.IsSelectedChanged += OnItemIsSelectedChanged;
                }, rootItem);
            }
        }

        /// <summary>
        /// Unsubscribes the filter item's event handlers
        /// </summary>
        /// <param name="items"></param>
        private void UnsuscribeItems(IEnumerable items)
        {
            foreach (EnumerationItem rootItem in items)
            {
                ApplyActionRecusively(item =>
                {
                    if (item != null)
                        item.IsSelectedChanged -= OnItemIsSelectedChanged;
                }, rootItem);
            }
        }

        /// <summary>
        /// Update the filter to force all radio boxes at the first level to have the same group name
        /// </summary>
        private void UpdateRadioButtonGroupNames()
        {
            // Check-box rows need no grouping; only the single-selection template uses radio
            // buttons.
            if (EnableMultiSelection)
                return;

            //Set the first-level radio buttons to be grouped together
            for (int i = 0; i < m_tvEnums.Items.Count; i++)
            {
                // Only top-level containers are visited, and a container not yet generated returns
                // null and is skipped.
                ListBoxItem treeviewItem = m_tvEnums.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (treeviewItem != null)
                {
                    // Takes the first RadioButton inside the row; nested children's buttons keep
                    // their own group names.
                    RadioButton radioButton = FindFirstElementInVisualTree<RadioButton>(treeviewItem);
                    if (radioButton != null)
                        radioButton.GroupName = m_groupNameGuid.ToString();
                }
            }
        }

        /// <summary>
        /// Updates the summary value according to selection
        /// </summary>
        protected override void UpdateSummary()
        {
            string singleSelectionText;
            EnumCriteriaBase items = GetSelectedItemsEx(out singleSelectionText);

            // With nothing selected Summary is cleared and ShortSummary is built from a localized
            // text plus the lowercased title, for example title "Types" gives that text followed
            // by " types".
            if ((items == null) || (items.ItemsList.Count == 0))
            {
                Summary = null;
                // An empty title adds null, so the result is the localized text followed by a
                // single space.
                ShortSummary = TLanguage.GetString(5712) + " " + (String.IsNullOrEmpty(Title) ? null : (Title.ToLower()));
            }
            else if (items.ItemsList.Count == 1)
            {
                // Exactly one selection shows that item's name as the summary.
                Summary = singleSelectionText;
            }
            else
            {
                // With several selections the localized format string gets the count, for example
                // 3 when three values are checked.
                Summary = String.Format(TLanguage.GetString(1811), items.ItemsList.Count);
            }
        }

        #endregion
    }

    /// <summary>
    /// Converts a has-parent-item boolean value to a margin
    /// </summary>
    internal sealed class HasParentItemsToMarginConverter : IValueConverter
    {
        /// <summary>
        /// Converts a has-parent-item boolean value to a margin
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // True yields a plain one-unit vertical margin; any other value, including null or a
            // non-bool, pulls the row 16 units left.
            if (value is bool && (bool)value)
                return new Thickness(0.0, 1.0, 0.0, 1.0);
            return new Thickness(-16.0, 1.0, 0.0, 1.0);
        }

        /// <summary>
        /// One-way only; converting back always yields null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Shows the check-all and check-none buttons only when multi-selection is on and more than
    /// five items are listed.
    /// </summary>
    internal sealed class ShowCheckAllButtonsConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any other number of bound values collapses the buttons.
            if (values.Length == 2)
            {
                // The casts throw if the first value is not a bool or the second not an int, such
                // as when a binding has not yet resolved.
                var multiSelectionEnabled = (bool)values[0];
                var numberOfItem = (int)values[1];
                if (multiSelectionEnabled && numberOfItem > 5)
                    return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only; converting back throws.
            throw new NotSupportedException();
        }
    }
}
