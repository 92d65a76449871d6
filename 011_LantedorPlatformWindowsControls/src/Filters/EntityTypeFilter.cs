using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Lantedor.Synergis.Windows.Data.Criterias;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    /// <summary>
    /// Class that represents the filter for Event Types.
    /// </summary>
    public partial class EntityTypeFilter : FilterBase
    {
        /// <summary>
        /// Gets data to populate.
        /// </summary>
        public ListCollectionView Items => (ListCollectionView)m_lvEnums.ItemsSource;

        /// <summary>
        /// Gets a value indicating whether this control can stretch itself or not.
        /// </summary>
        /// <remarks>
        /// If the control returns false regarding the stretch, a stretch checkbox will be added.
        /// If the control returns true, the stretch capability must be added inside the body of the control
        /// (logic & GUI).
        /// </remarks>
        public override bool IsStretchable
        {
            get { return false; }
        }

        private readonly ObservableCollection<EntityTypeDataFilterItem> m_items = new ObservableCollection<EntityTypeDataFilterItem>();
        private readonly ListCollectionView m_view;
        private EntityTypeDataFilterSet m_allSelectableTypes = new EntityTypeDataFilterSet();

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityTypeFilter"/> class.
        /// </summary>
        public EntityTypeFilter()
        {
            InitializeComponent();

            m_view = new ListCollectionView(m_items);
            m_view.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            m_lvEnums.ItemsSource = m_view;

            m_items.CollectionChanged += OnCollectionItems_CollectionChanged;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                m_items.CollectionChanged -= OnCollectionItems_CollectionChanged;

                foreach (var item in m_items)
                {
                    item.PropertyChanged -= OnItemIsSelectedChanged;
                }
            }
        }

        protected override void OnValueChanged()
        {
            base.OnValueChanged();

            UpdateSummary();
        }

        #region Filter implementation

        private void OnButtonCheckAllClick(object sender, RoutedEventArgs e)
        {
            foreach (var item in m_items)
            {
                item.IsChecked = true;
            }
        }

        private void OnButtonCheckNoneClick(object sender, RoutedEventArgs e)
        {
            foreach (var item in m_items)
            {
                item.IsChecked = false;
            }
        }

        private void OnCollectionItems_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    foreach (EntityTypeDataFilterItem item in e.NewItems)
                    {
                        item.PropertyChanged += OnItemIsSelectedChanged;
                    }
                    break;

                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    foreach (EntityTypeDataFilterItem item in e.OldItems)
                    {
                        item.PropertyChanged -= OnItemIsSelectedChanged;
                    }
                    break;

                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                default:
                    break;
            }
        }

        private void OnItemIsSelectedChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsChecked")
            {
                RefreshValue();
            }
        }

        /// <summary>
        /// Tells the filter to reset itself to the default state.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            SetSelectedItems(null);
            Value = null;
        }

        /// <summary>
        /// Set the subset of entity types that can be filtered.
        /// </summary>
        /// <remarks>
        /// This method does not touch the UI if it was already loaded.
        /// Call it before the control is loaded (e.g. in the constructor) to avoid UI flashing.
        /// </remarks>
        public void SetSelectableTypes(EntityTypeDataFilterSet set)
        {
            m_allSelectableTypes = set ?? new EntityTypeDataFilterSet();
            RebuildItems();
        }

        /// <summary>
        /// Removes the items from the observable collection.
        /// </summary>
        private void ClearItems()
        {
            foreach (var itm in this.m_items)
            {
                itm.PropertyChanged -= OnItemIsSelectedChanged;
            }

            this.m_items.Clear();
        }

        /// <summary>
        /// Enumerates all selectable items from the system.
        /// </summary>
        /// <param name="proxy">The proxy.</param>
        private static IEnumerable<EntityTypeDataFilter> EnumerateDefaultSelectableFilterItems(IDatastoreProxy proxy)
        {
            var skipList = new[]{ EntityType.Unknown, EntityType.Event, EntityType.CustomEvent};
            foreach (EntityType eventType in typeof(EntityType).GetEnumValues().OfType<EntityType>().Except(skipList))
            {
                yield return new EntityTypeDataFilter(eventType);
            }

            yield return new EntityTypeDataFilter(EntityType.Event, (byte)EventType.System);

            var customEventTypes = proxy.EntityManager.SystemConfiguration.ListCustomEntityTypeDescriptors();
            foreach (var eventType in customEventTypes)
            {
                yield return new EntityTypeDataFilter(EntityType.CustomEvent, eventType.Id);
            }
        }

        /// <summary>
        /// Recreates the items.
        /// </summary>
        private void RebuildItems()
        {
            var source = this.m_allSelectableTypes.IsEmpty ? EnumerateDefaultSelectableFilterItems(this.Proxy) : m_allSelectableTypes;

            ClearItems();
            foreach (EntityTypeDataFilter itm in source)
            {
                EntityTypeDataFilterItem item = TryBuildItem(itm);
                if (item != null)
                {
                    m_items.Add(item);
                }
            }
        }

        /// <summary>
        /// Sets the parameters given by the application.
        /// </summary>
        /// <param name="objParams">The set of parameters.</param>
        /// <exception cref="NotSupportedException"></exception>
        public override void SetParameters(params object[] objParams)
        {
            var types = objParams?.Length > 0 ? objParams[0] as EntityTypeDataFilterSet : null;
            SetSelectableTypes(types);

            if (m_items.Count == 0)
            {
                throw new NotSupportedException("The specified type is not supported");
            }
        }

        /// <summary>
        /// Tries to build the item described by the specified <see cref="EntityTypeDataFilter"/>.
        /// </summary>
        /// <param name="itm">The description of the item.</param>
        private EntityTypeDataFilterItem TryBuildItem(EntityTypeDataFilter itm)
        {
            if (!Synergis.Windows.Data.FeatureManager.FeatureAvailabilityManager.Instance.IsAvailable(itm.Type))
            {
                return null;
            }

            if (itm.Type == EntityType.CustomEvent)
            {
                var desc = Proxy.EntityManager.SystemConfiguration.GetCustomEntityTypeDescriptor(itm.CustomType) ?? CustomEntityTypeDescriptor.Default;
                if (!desc.HasCapability(CustomEntityTypeCapabilities.Trigger))
                {
                    return null;
                }
            }

            var ret = new EntityTypeDataFilterItem(itm);
            ret.Update(Proxy);

            return ret;
        }

        /// <summary>
        /// Initializes the value.
        /// </summary>
        protected override void InitializeValue()
        {
            SetSelectedItems(Value as EntityTypeDataFilterSet);
            UpdateSummary();
        }

        /// <summary>
        /// Refreshes the value based on the state of the UI.
        /// </summary>
        protected override void RefreshValue()
        {
            base.RefreshValue();
            Value = GetSelectedItems();
        }

        /// <summary>
        /// Sets the warnings associated with this filter.
        /// </summary>
        protected override void UpdateWarnings()
        {
            Warnings.Clear();

            var items = Value as EntityTypeDataFilterSet;
            if (IsApplied && items != null && items.IsEmpty)
            {
                Warnings.Add(new Synergis.Common.Interfaces.Reporting.Warning(Title, TLanguage.GetString(4221)));
            }
        }

        /// <summary>
        /// Validates if the state is valid or not.
        /// </summary>
        protected override void ValidateState()
        {
            var items = Value as EntityTypeDataFilterSet;
            IsStateValid = items != null && items.EntityTypes.Count > 0;
        }
        #endregion

        /// <summary>
        /// Gets the selected items.
        /// </summary>
        /// <returns>
        /// A collection containing what's currently selected in this list.
        /// </returns>
        private EntityTypeDataFilterSet GetSelectedItems()
        {
            return GetSelectedItems(out _);
        }

        /// <summary>
        /// Gets the selected items.
        /// </summary>
        /// <returns>A collection of what's currently selected in this list.</returns>
        private EntityTypeDataFilterSet GetSelectedItems(out string singleSelectionText)
        {
            singleSelectionText = string.Empty;

            List<EntityTypeDataFilter> collection = new List<EntityTypeDataFilter>();
            foreach (var item in m_items)
            {
                if (item.IsChecked)
                {
                    collection.Add(item.Value);
                    singleSelectionText = item.Name;
                }
            }

            // If there's more than one selection, clear the name.
            if (collection.Count != 1)
            {
                singleSelectionText = string.Empty;
            }

            return new EntityTypeDataFilterSet(collection);
        }

        /// <summary>
        /// Sets the selection to what was given in parameter.
        /// </summary>
        private void SetSelectedItems(EntityTypeDataFilterSet set)
        {
            foreach (var item in m_items)
            {
                item.IsChecked = set?.Includes(item.Value) != false;
            }
        }

        /// <summary>
        /// Updates the summary.
        /// </summary>
        protected override void UpdateSummary()
        {
            var selection = GetSelectedItems(out var singleSelectionText);

            if (selection == null || selection.IsEmpty)
            {
                Summary = null;
                ShortSummary = TLanguage.GetString(5712) + " " + (string.IsNullOrEmpty(Title) ? null : Title.ToLower());
            }
            else if(string.IsNullOrEmpty(singleSelectionText))
            {
                Summary = string.Format(TLanguage.GetString(1811), selection.Count());
            }
            else
            {
                Summary = singleSelectionText;
            }
        }

    }
}
