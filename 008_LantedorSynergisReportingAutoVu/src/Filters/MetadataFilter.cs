using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Platform.Windows.Controls.TypedFields.TypedFieldItems;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;
using Lantedor.Sentinel.Resources;
using Lantedor.LicensePlateManagement.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.XmlBusinessObject;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Platform.Common.Core.CustomFields;

namespace Lantedor.Synergis.Reporting.AutoVu.Filters
{
    /// <summary>
    /// Metadata filter lets user filter on the metadata fields configured for the report.
    /// </summary>
    public class MetadataFilter : TypedFieldFilterBase
    {
        /// <summary>
        /// Menu item to add a typed field
        /// </summary>
        public sealed class TypedFieldMenuItem : MenuItem
        {
            #region Properties
            /// <summary>
            /// Get the target typed field for this menu item.
            /// </summary>
            public TypedFieldItem TypedField { get; private set; }
            #endregion

            #region Constructor
            /// <summary>
            /// TypedField menu item constructor.
            /// </summary>
            /// <param name="typedField">The typed field.</param>
            public TypedFieldMenuItem(TypedFieldItem typedField)
            {
                if (typedField == null)
                    throw new ArgumentNullException();

                TypedField = typedField;

                Header = typedField.Name;
            }
            #endregion

            #region Static Constructor
            /// <summary>
            /// Static Constructor
            /// </summary>
            [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Not in our control."),
             SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Not in our control.")
            ]
            static TypedFieldMenuItem()
            {
                // Force the copy of the PIANO style when inherited
                try
                {
                    var style = Application.Current.Resources["PianoGlassMenuItem"] as Style;
                    if (style != null)
                    {
                        var newStyle = new Style(typeof(TypedFieldMenuItem), style);
                        Application.Current.Resources.Add(typeof(TypedFieldMenuItem), newStyle);
                    }
                }
                catch
                {
                    //Ignore this can happen when the item menu is created in a background thread.
                }
            }
            #endregion
        }

        private readonly IList<MetadataType> m_type = new List<MetadataType>();
        private bool m_isResourcesInitialized;
        private MetadataCriteria m_criteria = new MetadataCriteria();

        public Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy EntitySelectorProxy => Proxy;

        #region Dispose
        /// <summary>
        /// Releases unmanaged resources and performs other cleanup operations before the <see cref="MetadataFilter"/> is
        /// reclaimed by garbage collection.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing && m_lstFilterView != null)
            {
                // Remove event handler
                foreach (var fieldItem in m_lstFilterView)
                {
                    fieldItem.ValueChanged -= OnFieldItemChanged;
                    fieldItem.IsValidChanged -= OnFieldItemIsValidChanged;
                }

                m_lstFilterView.Clear();
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Typed field item changed event handler.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="source">The typed field item changed.</param>
        private void OnFieldItemChanged(object sender, TypedFieldEventArgs source)
        {
            RefreshValue();
        }

        /// <summary>
        /// Typed field item state changed event handler.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="source">The typed field item changed.</param>
        private void OnFieldItemIsValidChanged(object sender, TypedFieldEventArgs source)
        {
            UpdateValidState();
        }

        /// <summary>
        /// Called when the user interactively adds a field to the filter.
        /// </summary>
        /// <param name="sender">Sender object generating the event.</param>
        /// <param name="e">Event argument containing informations about the event.</param>
        private void OnMenuItemAddFieldClick(object sender, RoutedEventArgs e)
        {
            // Find target TypedField menu item
            if (e.Source is TypedFieldMenuItem typedFieldMenuItem)
            {
                AddFieldItem(typedFieldMenuItem.TypedField);
            }
        }
        #endregion

        #region Operations
        /// <summary>
        /// Verifies if the filter is valid for the current system
        /// </summary>
        /// <returns></returns>
        public override bool IsFilterValidforSystem()
        {
            EnsureResourcesInitialized();

            return m_filter.CanAddFilter;
        }

        /// <summary>
        /// Removes the specified typed field item from the filter.
        /// </summary>
        /// <param name="typedFieldItem">The typed field item.</param>
        public override void RemoveTypedFieldItem(TypedFieldItem typedFieldItem)
        {
            if (typedFieldItem != null)
            {
                typedFieldItem.ValueChanged -= OnFieldItemChanged;
                typedFieldItem.IsValidChanged -= OnFieldItemIsValidChanged;

                m_criteria.Values.Remove(new MetadataItem(typedFieldItem.Name, GetStringValue(typedFieldItem), typedFieldItem.GuidValue));

                m_lstFilterView.Remove(typedFieldItem);

                OnValueChanged();
            }

            //Remove value if no more filter
            if (m_criteria.Values.Count <= 0)
                Value = null;

            UpdateValidState();
        }

        /// <summary>
        /// Resets the filter values.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            foreach (var fieldItem in m_lstFilterView)
            {
                fieldItem.ValueChanged -= OnFieldItemChanged;
                fieldItem.IsValidChanged -= OnFieldItemIsValidChanged;
            }

            m_lstFilterView.Clear();

            // Clear the criteria
            m_criteria = new MetadataCriteria();
            Value = null;
        }

        /// <summary>
        /// Sets the additional filter parameters.
        /// </summary>
        /// <param name="objParams">The object params.</param>
        public override void SetParameters(params object[] objParams)
        {
            if (objParams == null)
                return;

            m_type.Clear();

            // need at least: one metadata type
            if (objParams.Length >= 1)
            {
                // Find all supported metadata type
                foreach (object item in objParams)
                {
                    if (item is MetadataType)
                        m_type.Add((MetadataType)item);
                }
            }
        }

        /// <summary>
        /// Initializes the filter from the user value.
        /// </summary>
        protected override void InitializeValue()
        {
            base.InitializeValue();
            EnsureResourcesInitialized();

            var criteria = Value as MetadataCriteria;

            if (criteria?.Values != null)
            {
                foreach (var filterMetadataItem in criteria.Values)
                {
                    TypedFieldItem fieldItem = GetTypedFieldItem(filterMetadataItem.Key, filterMetadataItem.CustomFieldGuid, filterMetadataItem.Value);

                    if (fieldItem != null)
                    {
                        AddFieldItem(fieldItem);
                    }
                }
            }

            Value = m_criteria.Values.Count > 0 ? m_criteria : null;
        }

        /// <summary>
        /// Updates the user value from the filter.
        /// </summary>
        protected override void RefreshValue()
        {
            base.RefreshValue();

            m_criteria.Values.Clear();

            foreach (TypedFieldItem fieldItem in m_lstFilterView)
            {
                string strValue = GetStringValue(fieldItem);

                if (!string.IsNullOrEmpty(strValue))
                {
                    m_criteria.Values.Add(new MetadataItem(fieldItem.Name, strValue, fieldItem.GuidValue));
                }
            }

            Value = m_criteria.Values.Count > 0 ? m_criteria : null;

            OnValueChanged();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Evaluates whether the type is searchable or not.
        /// </summary>
        /// <param name="type">The type of the customfield.</param>
        /// <returns>true if the customfield is of a searchable type, otherwise return false.</returns>
        protected override bool IsSearchableType(CustomFieldType type)
        {
            if (type == Lantedor.Sentinel.Common.Interfaces.CustomFields.CustomFieldType.MenuCombo)
                return false;

            return base.IsSearchableType(type);
        }

        /// <summary>
        /// Add field item to the filter.
        /// </summary>
        /// <param name="fieldItem">The field item.</param>
        private void AddFieldItem(TypedFieldItem fieldItem)
        {
            if (fieldItem != null && 
                !FilterView.Where(filterView => filterView.GuidValue == fieldItem.GuidValue && filterView.Name == fieldItem.Name).Any())
            {
                m_lstFilterView.Add(fieldItem);
                m_criteria.Values.Add(new MetadataItem(fieldItem.Name, GetStringValue(fieldItem), fieldItem.GuidValue));

                fieldItem.ValueChanged += OnFieldItemChanged;
                fieldItem.IsValidChanged += OnFieldItemIsValidChanged;

                OnValueChanged();
            }

            // Set value to create a criteria.
            if (Value == null)
            {
                Value = m_criteria;
            }

            UpdateValidState();
        }

        /// <summary>
        /// Builds the add field context menu.
        /// </summary>
        /// <param name="fieldItems">The field items.</param>
        private void BuildAddFieldContextMenu(IEnumerable<TypedFieldItem> fieldItems)
        {
            // Reuse the filter context Menu (by default, with close menu item)
            ContextMenu ctxMenu = m_filter.GetContextMenu();

            if (ctxMenu != null)
            {
                // Populate TypedFields menu
                foreach (TypedFieldItem typedFieldItem in fieldItems)
                {
                    // Add it to the menu only if the typed field is within the supported domain.
                    // For example, video surveillance does not support custom field of type MenuCheck
                    if (IsSearchableType(typedFieldItem.Type))
                    {
                        var typedFieldMenuItem = new TypedFieldMenuItem(typedFieldItem);
                        typedFieldMenuItem.Click += OnMenuItemAddFieldClick;
                        ctxMenu.Items.Add(typedFieldMenuItem);
                    }
                }
            }

            if (ctxMenu == null || ctxMenu.Items == null || ctxMenu.Items.Count == 0)
            {
                // Disable the creation of new filter.
                m_filter.CanAddFilter = false;
            }
        }

        /// <summary>
        /// Ensures that the TypedField support is initialized (retrieve resources from remote server).
        /// </summary>
        private void EnsureResourcesInitialized()
        {
            if (Proxy != null && !m_isResourcesInitialized)
            {
                // Define the custom field that this filter supports
                var fieldItems = new List<TypedFieldItem>();

                // Entity reportSettings is public, so we can access it without specifying a user
                Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOSystemConfiguration reportSettings = Proxy.EntityManager.SystemConfiguration;
                if (reportSettings != null)
                {
                    SystemConfigurationXml xmlReportSettings = LicensePlateManagementHelper.GetLicensePlateManagementSettings(reportSettings);

                    if (xmlReportSettings?.ReportSettings?.MetadataValues != null)
                    {
                        foreach (Metadata metadata in xmlReportSettings.ReportSettings.MetadataValues)
                        {
                            //Accept only metadata types defined in the data source of the report
                            if (m_type.Contains(metadata.Type))
                            {
                                TypedFieldItem fieldItem = GetTypedFieldItem(metadata.FieldName, metadata.CustomFieldGuid);
                                if (fieldItem != null)
                                {
                                    fieldItems.Add(fieldItem);
                                }
                            }
                        }
                        // Build the AddField context menu
                        BuildAddFieldContextMenu(fieldItems);
                    }
                }

                m_isResourcesInitialized = true;
            }
        }

        /// <summary>
        /// Get string value of the typed field.
        /// </summary>
        /// <param name="fieldItem">The field item.</param>
        /// <returns></returns>
        private string GetStringValue(TypedFieldItem fieldItem)
        {
            var strValue = string.Empty;

            if (fieldItem is TypedFieldItemRangeDateTime)
            {
                var dateTimeItem = fieldItem as TypedFieldItemRangeDateTime;

                if (dateTimeItem.IsAbsolute)
                {
                    TypedFieldItemRangeDateTime.AbsoluteDateSearch absoluteDate = dateTimeItem.AbsoluteDate;

                    strValue = absoluteDate.TimeFrom.ToLongDateString() + "," + absoluteDate.TimeTo.ToLongDateString();
                }
                else
                {
                    TypedFieldItemRangeDateTime.RelativeDateSearch relativeDate = dateTimeItem.RelativeDate;
                    strValue = relativeDate.Quanta + "," + relativeDate.TimeUnit;
                }
            }
            else
            {
                if (fieldItem.Value != null)
                    strValue = fieldItem.Value.ToString();
            }

            return strValue;
        }

        /// <summary>
        /// Returns the TypedFieldItem for the given fieldName and value
        /// </summary>
        /// <param name="fieldName">Name of the field (custom or generic)</param>
        /// <param name="customFieldGuid">Custom field guid if it is a custom field</param>
        /// <param name="assignedValue">Assigned value (can be null)</param>
        /// <returns></returns>
        private TypedFieldItem GetTypedFieldItem(string fieldName, Guid customFieldGuid, object assignedValue = null)
        {
            TypedFieldItem typedFieldItem = null;
            if (customFieldGuid != Guid.Empty)
            {
                var cf = CustomFieldHelper.GetCustomField(Proxy, customFieldGuid);
                if (cf != null)
                {
                    typedFieldItem = Lantedor.Platform.Windows.Controls.TypedFields.TypedFieldItemHelper.CreateTypedFieldSearchItem(Workspace, cf, fieldName, assignedValue ?? cf.DefaultValue);
                }
            }
            else
            {
                typedFieldItem = Lantedor.Platform.Windows.Controls.TypedFields.TypedFieldItemHelper.CreateTypedFieldSearchItem(Workspace, CustomFieldType.String, fieldName, assignedValue);
            }

            return typedFieldItem;
        }

        /// <summary>
        /// Updates the summary.
        /// </summary>
        protected override void UpdateSummary()
        {
            if (Value != null)
            {
                var mediaCriterias = Value as MetadataCriteria;

                if (mediaCriterias != null)
                {
                    if (mediaCriterias.Values.Count == 0)
                    {
                        Summary = null;
                    }
                    else if (mediaCriterias.Values.Count > 1)
                    {
                        Summary = string.Format(TLanguage.GetString(1811), mediaCriterias.Values.Count);
                    }
                    else
                    {
                        Summary = mediaCriterias.Values.ElementAt(0).Value;
                    }
                }
            }
            else
            {
                Summary = null;
            }

            if (string.IsNullOrEmpty(Summary))
            {
                ShortSummary = TLanguage.GetString(5712) /*-Any-*/;
            }
        }
        #endregion
    }
}
