/*
 * A combo box listing entity types, kept in two-way sync with the SelectedType dependency
 * property. Items are rebuilt whenever AvailableTypes is replaced or its contents change, but only
 * after Initialize has supplied a workspace. Each rebuild resolves names and icons through the
 * workspace proxy, sorts by Name, and reselects the previous type. Selection changes flow back
 * into SelectedType, with equality checks stopping the two handlers from looping.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Windows.Data.Comparers;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Control that displays the availabe entity type in a list.
    /// </summary>
    public class EntityTypeDataCombo : ComboBox
    {
        /// <summary>
        /// Stays null until Initialize runs; until then RefreshItems does nothing.
        /// </summary>
        private IWorkspace _workspace;

        #region Properties

        /// <summary>
        /// DependencyProperty for <see cref="AvailableTypes"/>.
        /// </summary>
        public static readonly DependencyProperty AvailableTypesProperty = DependencyProperty.Register("AvailableTypes",
            typeof(ObservableCollection<EntityTypeData>), typeof(EntityTypeDataCombo),
            new PropertyMetadata(null, OnAvailableTypesPropertyChanged));

        private static void OnAvailableTypesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as EntityTypeDataCombo)?.OnAvailableTypesChanged(e);
        }

        private void OnAvailableTypesChanged(DependencyPropertyChangedEventArgs rArgs)
        {
            // Moves the CollectionChanged subscription from the old list to the new one. A
            // replaced list then no longer triggers rebuilds of this control.
            if (rArgs.OldValue is ObservableCollection<EntityTypeData> oldList)
            {
                oldList.CollectionChanged -= OnTypesChanged;
            }

            if (rArgs.NewValue is ObservableCollection<EntityTypeData> newList)
            {
                newList.CollectionChanged += OnTypesChanged;
            }

            RefreshItems();
        }

        private void OnTypesChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RefreshItems();
        }

        /// <summary>
        /// Gets or sets the list of available types in the control.
        /// </summary>
        public ObservableCollection<EntityTypeData> AvailableTypes
        {
            get => (ObservableCollection<EntityTypeData>)GetValue(AvailableTypesProperty);
            set => SetValue(AvailableTypesProperty, value);
        }

        /// <summary>
        /// DependencyProperty for <see cref="SelectedType"/>.
        /// </summary>
        public static readonly DependencyProperty SelectedTypeProperty = DependencyProperty.Register("SelectedType",
            typeof(EntityTypeData), typeof(EntityTypeDataCombo),
            new PropertyMetadata(default(EntityTypeData), OnSelectedTypePropertyChanged));

        private static void OnSelectedTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as EntityTypeDataCombo;
            control?.OnSelectedTypeChanged(e);
        }

        private void OnSelectedTypeChanged(DependencyPropertyChangedEventArgs a)
        {
            // Maps the type to the matching item in the current list. A null ItemsSource or an
            // unmatched type gives null, which clears the selection.
            var selectedItem = (ItemsSource as IEnumerable<EntityTypeDataItem>)
                ?.FirstOrDefault(i => i.EntityType.Equals(a.NewValue));

            // The guard avoids setting SelectedItem when it already holds the match, which would
            // otherwise raise SelectionChanged again.
            if (SelectedItem != selectedItem)
            {
                SelectedItem = selectedItem;
            }
        }

        /// <summary>
        /// Gets or sets the type that is selected in the control.
        /// </summary>
        public EntityTypeData SelectedType
        {
            get => (EntityTypeData)GetValue(SelectedTypeProperty);
            set => SetValue(SelectedTypeProperty, value);
        }
        #endregion

        static readonly System.Collections.IComparer s_defaultComparer = new NaturalSortComparer(new System.ComponentModel.SortDescriptionCollection
        {
            new System.ComponentModel.SortDescription("Name", System.ComponentModel.ListSortDirection.Ascending)
        });

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityTypeDataCombo"/> class.
        /// </summary>
        public EntityTypeDataCombo()
        {
            // Applies the application's ComboBox style explicitly, because an implicit style keyed
            // to ComboBox does not apply to this derived type.
            Style = (Style)Application.Current.Resources[typeof(ComboBox)];

            SelectionChanged += OnSelectionChanged;
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // An empty selection maps to EntityTypeData.None rather than null.
            var type = (SelectedItem as EntityTypeDataItem)?.EntityType ?? EntityTypeData.None;
            if (SelectedType == type)
            {
                return;
            }

            SelectedType = type;
        }

        /// <summary>
        /// Initializes the combo.
        /// </summary>
        /// <param name="worksapce">The workspace.</param>
        public void Initialize(IWorkspace worksapce)
        {
            _workspace = worksapce;
            RefreshItems();
        }

        private void RefreshItems()
        {
            if (AvailableTypes is null || _workspace is null)
            {
                return;
            }

            var resourceItems = AvailableTypes.Select(t =>
            {
                var item = new EntityTypeDataItem(t);
                item.Update(_workspace.Proxy);
                return item;
            });

            // Captured before ItemsSource is replaced. Swapping the source can clear the
            // selection, and OnSelectionChanged would then overwrite SelectedType with None.
            var selectedType = SelectedType;
            // Materialized once so Update runs a single time per item, and so the same instances
            // serve both as the source and in the reselection search.
            var list = resourceItems.ToList();
            ItemsSource = list;

            if (CollectionViewSource.GetDefaultView(ItemsSource) is ListCollectionView listCollectionView)
            {
                // Sorting is applied to the default collection view with a natural comparer on
                // Name; the underlying list order is left unchanged.
                listCollectionView.CustomSort = s_defaultComparer;
            }

            SelectedItem = list.FirstOrDefault(i => i.EntityType.Equals(selectedType));
        }
    }
}
