/*
 * Lets the user pick custom fields of the configured entity types from a menu, shows one typed
 * field item per pick, and keeps Value in step as a CustomFieldCriteria. SetParameters records the
 * entity types and rebuilds the menu, which is filled only once a Proxy exists and is guarded by
 * m_isMenuBuilt. An item's value change calls RefreshValue, which rebuilds the whole criteria from
 * all items; a validity change only updates the valid state. InitializeValue goes the other way,
 * turning an existing criteria into items. Handlers are attached in AddFieldItem and detached on
 * removal or Reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Platform.Common.Core.CustomFields;
using Lantedor.Platform.Windows.Controls.TypedFields;
using Lantedor.Platform.Windows.Controls.TypedFields.TypedFieldItems;
using Lantedor.Sentinel.Common.XmlBusinessObjects.CustomField;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    /// <summary>
    /// Filter on the values of the custom fields of some entity types: the user adds the fields to filter on from a menu
    /// and fills them; its value is a <see cref="CustomFieldCriteria"/>.
    /// </summary>
    public class CustomFieldFilter : TypedFieldFilterBase
    {
        /// <summary>
        /// Entity types are kept in parameter order. Duplicates are not removed, so a type passed
        /// twice lists its fields twice in the menu.
        /// </summary>
        private readonly List<EntityTypeData> m_entityTypes = new List<EntityTypeData>();
        /// <summary>
        /// True once the menu was filled with a non-null Proxy.
        /// </summary>
        private bool m_isMenuBuilt;

        /// <summary>
        /// Sets the entity types (<see cref="EntityType"/> or <see cref="EntityTypeData"/>) whose custom fields are offered.
        /// </summary>
        public override void SetParameters(params object[] objParams)
        {
            m_entityTypes.Clear();
            // A null array counts as empty. Parameters of any other type are ignored.
            foreach (object param in objParams ?? new object[0])
            {
                if (param is EntityTypeData)
                {
                    m_entityTypes.Add((EntityTypeData)param);
                }
                else if (param is EntityType)
                {
                    m_entityTypes.Add(new EntityTypeData((EntityType)param));
                }
            }
            // Clearing the flag first is needed; otherwise BuildAddFieldMenu returns early and the
            // menu keeps the previous types' fields.
            m_isMenuBuilt = false;
            BuildAddFieldMenu();
        }

        public override bool IsFilterValidforSystem()
        {
            // Building first makes CanAddFilter reflect the current types. Without a Proxy,
            // CanAddFilter keeps whatever value it had.
            BuildAddFieldMenu();
            return m_filter.CanAddFilter;
        }

        public override void RemoveTypedFieldItem(TypedFieldItem typedFieldItem)
        {
            if (typedFieldItem != null)
            {
                // Detaching keeps a removed item from refreshing the value later.
                typedFieldItem.ValueChanged -= OnFieldItemChanged;
                typedFieldItem.IsValidChanged -= OnFieldItemIsValidChanged;
                m_lstFilterView.Remove(typedFieldItem);
            }
            // This runs even for a null item and rebuilds Value from the remaining items.
            RefreshValue();
        }

        public override void Reset()
        {
            foreach (TypedFieldItem item in m_lstFilterView.ToList())
            {
                item.ValueChanged -= OnFieldItemChanged;
                item.IsValidChanged -= OnFieldItemIsValidChanged;
            }
            m_lstFilterView.Clear();
            Value = null;
        }

        /// <summary>
        /// Shows a field for each criterion of the value.
        /// </summary>
        protected override void InitializeValue()
        {
            BuildAddFieldMenu();

            var criteria = Value as CustomFieldCriteria;
            // Without a Proxy, field guids cannot be resolved, so no item is created.
            if (criteria != null && Proxy != null)
            {
                foreach (ICustomFieldCriterion criterion in criteria.Values)
                {
                    ICustomField customField = CustomFieldHelper.GetCustomField(Proxy, criterion.CustomFieldGuid);
                    // A criterion whose field is not found is skipped. Because RefreshValue
                    // rebuilds only from the shown items, the next refresh drops it from Value.
                    if (customField == null)
                    {
                        continue;
                    }

                    TypedFieldItem item = TypedFieldItemHelper.CreateTypedFieldSearchItem(Workspace, customField, customField.FieldName, null);
                    var range = criterion as DateTimeRangeCriterion;
                    var rangeItem = item as TypedFieldItemRangeDateTime;
                    var value = criterion as ValueCriterion;
                    var valueItem = item as TypedFieldItemValueBase;
                    // Values are copied only when the criterion kind matches the created item. On
                    // a mismatch, or for a null value, the item is still added with its defaults.
                    if (range != null && rangeItem != null)
                    {
                        rangeItem.IsAbsolute = range.IsAbsolute;
                        rangeItem.RelativeDate.Quanta = range.Quanta;
                        rangeItem.RelativeDate.TimeUnit = range.TimeUnit;
                        rangeItem.AbsoluteDate.IsFrom = range.IsFrom;
                        rangeItem.AbsoluteDate.IsTo = range.IsTo;
                        rangeItem.AbsoluteDate.TimeFrom = range.TimeFrom;
                        rangeItem.AbsoluteDate.TimeTo = range.TimeTo;
                    }
                    else if (value != null && value.Value != null && valueItem != null)
                    {
                        valueItem.SetValue(value.Value);
                    }
                    // The item is subscribed only after its values are set, so filling it here
                    // does not trigger RefreshValue.
                    AddFieldItem(item);
                }
            }

            // Value is left as the given criteria here; only the valid state and summary follow
            // it.
            UpdateValidState();
            UpdateSummary();
        }

        /// <summary>
        /// Builds the criteria from the fields: a range for the date fields, the value for the others.
        /// </summary>
        protected override void RefreshValue()
        {
            base.RefreshValue();

            // The criteria are rebuilt from scratch on every call, in display order.
            var criteria = new CustomFieldCriteria();
            foreach (TypedFieldItem item in m_lstFilterView)
            {
                var rangeItem = item as TypedFieldItemRangeDateTime;
                var valueItem = item as TypedFieldItemValueBase;
                // An item that is neither a range nor a value item adds no criterion.
                if (rangeItem != null)
                {
                    criteria.Values.Add(new DateTimeRangeCriterion(rangeItem.GuidValue)
                    {
                        IsAbsolute = rangeItem.IsAbsolute,
                        Quanta = rangeItem.RelativeDate.Quanta,
                        TimeUnit = rangeItem.RelativeDate.TimeUnit,
                        IsFrom = rangeItem.AbsoluteDate.IsFrom,
                        IsTo = rangeItem.AbsoluteDate.IsTo,
                        TimeFrom = rangeItem.AbsoluteDate.TimeFrom,
                        TimeTo = rangeItem.AbsoluteDate.TimeTo
                    });
                }
                else if (valueItem != null)
                {
                    criteria.Values.Add(new ValueCriterion(valueItem.ToColumnKeyPair()));
                }
            }

            // With no criterion left, Value is null, not an empty criteria; for example, removing
            // the last field sets Value to null.
            Value = criteria.Values.Count > 0 ? criteria : null;
            UpdateValidState();
            UpdateSummary();
        }

        protected override void UpdateSummary()
        {
            int count = m_lstFilterView.Count;
            // With no fields, Summary is null; with one, it is that field's Name; with more, the
            // localized format is filled with the count, for example 3.
            Summary = count == 0 ? null : count == 1 ? m_lstFilterView[0].Name : string.Format(TLanguage.GetString(1811), count);
            // ShortSummary is set only when Summary is empty. Otherwise it keeps its earlier
            // value.
            if (string.IsNullOrEmpty(Summary))
            {
                ShortSummary = TLanguage.GetString(5712);
            }
        }

        /// <summary>
        /// Fills the "add field" menu with the searchable custom fields of the entity types.
        /// </summary>
        private void BuildAddFieldMenu()
        {
            // Without a Proxy the flag stays false, so a later call retries.
            if (m_isMenuBuilt || Proxy == null)
            {
                return;
            }

            ContextMenu menu = m_filter.GetContextMenu();
            // Clearing prevents duplicate entries when the menu is rebuilt after SetParameters.
            menu.Items.Clear();
            foreach (EntityTypeData entityType in m_entityTypes)
            {
                foreach (ICustomField customField in CustomFieldHelper.GetRelatedCustomFields(Proxy, entityType))
                {
                    if (IsSearchableType(customField.ValueType))
                    {
                        // The Tag carries the custom field to the click handler.
                        var menuItem = new MenuItem { Header = customField.FieldName, Tag = customField };
                        menuItem.Click += OnMenuItemAddFieldClick;
                        menu.Items.Add(menuItem);
                    }
                }
            }

            // Adding is possible only when at least one searchable field was listed.
            m_filter.CanAddFilter = menu.Items.Count > 0;
            m_isMenuBuilt = true;
        }

        private void AddFieldItem(TypedFieldItem item)
        {
            if (item != null)
            {
                item.ValueChanged += OnFieldItemChanged;
                item.IsValidChanged += OnFieldItemIsValidChanged;
                m_lstFilterView.Add(item);
            }
        }

        private void OnMenuItemAddFieldClick(object sender, RoutedEventArgs e)
        {
            // A click whose sender is not a MenuItem, or whose Tag holds no custom field, is
            // ignored.
            var customField = (sender as MenuItem)?.Tag as ICustomField;
            if (customField != null)
            {
                // Nothing checks for repeats, so each click adds a new item, even for a field
                // already shown.
                AddFieldItem(TypedFieldItemHelper.CreateTypedFieldSearchItem(Workspace, customField, customField.FieldName, null));
                RefreshValue();
            }
        }

        private void OnFieldItemChanged(object sender, TypedFieldEventArgs e)
        {
            RefreshValue();
        }

        private void OnFieldItemIsValidChanged(object sender, TypedFieldEventArgs e)
        {
            UpdateValidState();
        }
    }
}
