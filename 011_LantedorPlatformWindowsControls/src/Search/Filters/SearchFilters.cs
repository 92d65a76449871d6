/*
 * Static factories that build search filters ready for a search panel, plus a helper that clears a
 * filter's value. Each factory creates the filter and calls Initialize with the workspace first.
 * It then sets a localized Title, the FilterName the search uses, and IsApplied, which is false
 * everywhere except on the entity name filter. Enumeration filters all go through the six-argument
 * GetEnumerationFilter, entity type masks through the EntityTypeDataFilterSet overload, and custom
 * field filters through GetCustomFieldFilter. SearchFilterBase calls these factories to build its
 * default filter list.
 */
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Common.Core.CustomFields;
using Lantedor.Platform.Windows.Controls.ConfigFilters;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Platform.Windows.Controls.Search.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Directory.Proxy.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.Platform.Windows.Controls.Search.Filters
{
    public class SearchFilters
    {
        #region Methods

        public static void ClearFilterValue(FilterBase filter)
        {
            // Dispatches on the runtime type, checking in this order; a null filter, or one
            // matching none of the three checks, is left untouched.
            if (filter is StringFilter)
            {
                ClearStringFilterValue((StringFilter)filter);
            }
            else if (filter is EntityFilter)
            {
                ClearEntityFilterValue((EntityFilter)filter);
            }
            else if (filter is EnumerationFilter)
            {
                ClearEnumerationFilterValue((EnumerationFilter)filter);
            }
        }

        public static FilterBase GetCardholderTypeFilter(IWorkspace workspace)
        {
            // No accepted values are passed, so every member of the cardholder type enum is
            // offered, with multiple selection enabled.
            return GetEnumerationFilter(TLanguage.GetString(1805), "CardholderType", typeof(SearchCardholderTypes), workspace);
        }

        /// <summary>
        /// Offers every member of the assignments enum under the filter name CredentialAssigned.
        /// </summary>
        public static FilterBase GetCredentialAssignmentsFilter(IWorkspace workspace)
        {
            return GetEnumerationFilter(TLanguage.GetString(11509), "CredentialAssigned", typeof(SearchAssignments), workspace);
        }

        public static IList<CustomFieldFilter> GetCustomFieldFilters(IList<EntityType> entityTypes, IWorkspace workspace)
        {
            // Wraps the plain list in a filter set so the main overload can expand it.
            return GetCustomFieldFilters(new EntityTypeDataFilterSet(entityTypes), workspace);
        }

        public static IList<CustomFieldFilter> GetCustomFieldFilters(EntityTypeDataFilterSet entityTypes, IWorkspace workspace)
        {
            List<CustomFieldFilter> customFieldFilters = new List<CustomFieldFilter>();
            // Turns each entity type into one or more entries: a credential format model with
            // custom types becomes one entry per custom type, and any other type becomes a single
            // entry. For example, a credential format model with two custom types plus one other
            // type gives three entries.
            var entityTypeDataList = entityTypes.EntityTypes.SelectMany(e =>
            {
                if (e == EntityType.CredentialFormatModel &&
                    entityTypes.CustomTypes.Any())
                {
                    return entityTypes.CustomTypes.Select(t => new EntityTypeData(EntityType.CredentialFormatModel, t));
                }
                else
                {
                    return new [] { new EntityTypeData(e) };
                }
            }).ToList();

            foreach (EntityTypeData entityType in entityTypeDataList)
            {
                IList<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.ICustomField> customFields = CustomFieldHelper.GetRelatedCustomFields(workspace.Proxy, entityType);
                // Entries without related custom fields get no filter.
                if (customFields.Count != 0)
                {
                    // Every filter shares the name "CustomFields", and the title adds the entry's
                    // type name in parentheses to tell them apart.
                    CustomFieldFilter filter = GetCustomFieldFilter(entityType, workspace, "CustomFields", TLanguage.GetString(1823) + " (" + entityType.GetName(workspace.Proxy) + ")");
                    customFieldFilters.Add(filter);
                }
            }

            // With a single filter there is nothing to tell apart, so the parenthesised type name
            // is dropped; with two or more filters, each keeps its suffix.
            if (customFieldFilters.Count == 1)
            {
                customFieldFilters[0].Title = TLanguage.GetString(1823);
            }

            return customFieldFilters;
        }

        public static CustomFieldFilter GetCustomFieldFilter(EntityTypeData entityType, IWorkspace workspace, string name, string title)
        {
            CustomFieldFilter filter = new CustomFieldFilter();
            // All configuration, including SetParameters, happens between BeginSetup and EndSetup,
            // after Initialize has attached the workspace.
            filter.BeginSetup();
            filter.Initialize(workspace);
            filter.Title = title;
            filter.IsApplied = false;
            filter.FilterName = name;
            filter.SetParameters(entityType);
            filter.EndSetup();

            return filter;
        }

        public static CustomFieldFilter GetCustomFieldFilter(EntityTypeData entityType, IWorkspace workspace, string name)
        {
            // Same as above, with the plain localized custom fields title and no type suffix.
            return GetCustomFieldFilter(entityType, workspace, name, TLanguage.GetString(1823));
        }

        public static DateTimeFilter GetDateTimeFilter(string title, string name, IWorkspace workspace, bool isDateTimeInFuture = false)
        {
            // isDateTimeInFuture defaults to false and is copied straight onto the filter; no
            // setup bracket is used here.
            DateTimeFilter filter = new DateTimeFilter();
            filter.Initialize(workspace);
            filter.Title = title;
            filter.IsApplied = false;
            filter.FilterName = name;
            filter.IsDateTimeInFuture = isDateTimeInFuture;

            return filter;
        }

        public static FilterBase GetDescriptionFilter(IWorkspace workspace)
        {
            return GetStringFilter(TLanguage.GetString(118), "Description", workspace);
        }

        public static FilterBase GetDeviceFilter(IWorkspace workspace)
        {
            // Offers every member of the search device type enum.
            return GetEnumerationFilter(TLanguage.GetString(119), "DeviceType", typeof(SearchDeviceTypes), workspace);
        }

        public static FilterBase GetDeviceTypeFilter(IList<DeviceType> acceptedTypes, IWorkspace workspace)
        {
            // Offers only the device types in acceptedTypes, through the generic overload, which
            // turns on multiple selection.
            return GetEnumerationFilter<DeviceType>(TLanguage.GetString(119), "DeviceType", typeof(DeviceType), acceptedTypes, workspace);
        }

        public static EntityFilter GetEntityFilter<TEntityFilterConfigType>(string title, string name, IWorkspace workspace)
            where TEntityFilterConfigType : EntityFilterConfig
        {
            //INFO: In the case of a filter that can have configuration, this method should be used at filter creation time. It will get the filter
            //      ready for manual configuration by the user. Example:
            //      GetEntityFilter<PartitionFilterConfig>("Partition", "PartitionName", workspace);
            //      This will get the filter ready to be configured by the user to make it possible to select from a list of partitions instead from the
            //      ETB list, when using this filter for a search.
            EntityFilter filter = new EntityFilter();
            // Unlike the EntityType overload below, this one points ReportFilter at the filter
            // itself and sets parameters from the configuration type.
            filter.Initialize(workspace);
            filter.FilterName = name;
            filter.Title = title;
            filter.IsApplied = false;
            filter.ReportFilter = filter;

            // SettingParameters is raised only for the SetParameters call and lowered right after,
            // so the flag is false on the returned filter.
            filter.SettingParameters = true;
            filter.SetParameters(typeof(TEntityFilterConfigType));
            filter.SettingParameters = false;

            return filter;
        }

        public static EnumerationFilter GetEntityFilter(string title, string name, IEnumerable<EntityType> entityTypes, IWorkspace workspace)
        {
            //INFO: This can be used in the case of multiple selection. Example:
            //      IEnumerable<EntityType> entityTypes = new EntityType[]{EntityType.AccessControlUnit, EntityType.VideoUnit};
            //      var filter = SearchFilters.GetEntityFilter("Unit", "UnitType", entityTypes, workspace);
            EnumerationFilter filter = GetEnumerationFilter(title, name, typeof(EntityType), entityTypes, workspace);
            return filter;
        }

        public static EntityFilter GetEntityFilter(string title, string name, EntityType entityType, IWorkspace workspace)
        {
            EntityFilter filter = new EntityFilter();
            filter.Initialize(workspace);
            // Parameters are set right after Initialize and before the naming, without the
            // SettingParameters flag or a ReportFilter.
            filter.SetParameters(entityType);
            filter.FilterName = name;
            filter.Title = title;
            filter.IsApplied = false;

            return filter;
        }

        public static FilterBase GetEntityTypesFilter(List<EntityType> entityTypes, IWorkspace workspace)
        {
            // Produces an enumeration filter named "EntityType", the same name the
            // EntityTypeFilter overloads use, limited to the given types with multiple selection.
            return GetEntityFilter(TLanguage.GetString(1861), "EntityType", entityTypes.AsEnumerable(), workspace);
        }

        public static FilterBase GetEntityTypesFilter(IEnumerable<EntityType> types, Dictionary<EntityType, IList<byte>> entityTypeMaskList, IWorkspace workspace)
        {
            EntityTypeDataFilterSet filterConfig = new EntityTypeDataFilterSet(types);

            // Types are read back from the built set, and only types with an entry in
            // entityTypeMaskList get a subtype mask; the rest keep the set's default.
            foreach (EntityType type in filterConfig.EntityTypes)
            {
                IList<byte> mask;
                if (entityTypeMaskList.TryGetValue(type, out mask))
                {
                    filterConfig.SetSubtypeFilter(type, mask);
                }
            }

            return GetEntityTypesFilter(filterConfig, workspace);
        }

        public static FilterBase GetEntityTypesFilter(EntityTypeDataFilterSet entityTypeMaskList, IWorkspace workspace)
        {
            EntityTypeFilter filter = new EntityTypeFilter();
            filter.Initialize(workspace);
            filter.FilterName = "EntityType";
            filter.Title = TLanguage.GetString(352);
            filter.IsApplied = false;

            // The flag is raised only around SetSelectableTypes, as in the generic
            // GetEntityFilter.
            filter.SettingParameters = true;
            filter.SetSelectableTypes(entityTypeMaskList);
            filter.SettingParameters = false;

            return filter;
        }

        public static EnumerationFilter GetEnumerationFilter<T>(string title, string name, Type enumeration, IEnumerable<T> acceptedValuesFilter, IWorkspace workspace)
        {
            return GetEnumerationFilter(title, name, enumeration, acceptedValuesFilter, workspace, true);
        }

        public static EnumerationFilter GetEnumerationFilter(string title, string name, Type enumeration, IWorkspace workspace)
        {
            return GetEnumerationFilter<Enum>(title, name, enumeration, null, workspace);
        }

        public static EnumerationFilter GetEnumerationFilter<T>(string title, string name, Type enumeration, IEnumerable<T> acceptedValuesFilter, IWorkspace workspace, bool isMultiSelection)
        {
            // Checked before anything is created; for example, passing typeof(string) throws
            // ArgumentException.
            if (!enumeration.IsEnum)
            {
                throw new ArgumentException("enumeration parameter must be an enum type");
            }

            EnumerationFilter filter = new EnumerationFilter();
            // Init
            filter.Initialize(workspace);
            // An empty sequence is not null, so it still takes the restricted path, with an empty
            // array.
            if (acceptedValuesFilter != null)
            {
                filter.SetParameters(enumeration, acceptedValuesFilter.ToArray());
            }
            else
            {
                filter.SetParameters(enumeration);
            }

            filter.Title = title;
            filter.IsApplied = false;
            filter.FilterName = name;
            // All other factories here reach this overload with true, so only a direct caller can
            // turn multiple selection off.
            filter.EnableMultiSelection = isMultiSelection;

            return filter;
        }

        public static FilterBase GetFirstNameFilter(IWorkspace workspace)
        {
            return GetStringFilter(TLanguage.GetString(1886), "FirstName", workspace);
        }

        public static FilterBase GetLastNameFilter(IWorkspace workspace)
        {
            return GetStringFilter(TLanguage.GetString(1887), "LastName", workspace);
        }

        public static FilterBase GetNameFilter(IWorkspace workspace)
        {
            StringFilter filter = GetStringFilter(TLanguage.GetString(159), "EntityName", workspace);
            // The only factory here that returns an applied filter; it overrides the false that
            // GetStringFilter set.
            filter.IsApplied = true;
            return filter;
        }

        public static FilterBase GetPartitionFilter(IWorkspace workspace)
        {
            EntityFilter filter = GetEntityFilter<PartitionFilterConfig>(TLanguage.GetString(100), "PartitionName", workspace);
            return filter;
        }

        public static FilterBase GetPhysicalNameFilter(IWorkspace workspace)
        {
            return GetStringFilter(TLanguage.GetString(2134), "PhysicalName", workspace);
        }

        public static FilterBase GetRoleFilter(IList<Guid> roleTypes, IWorkspace workspace)
        {
            EntityFilter filter = GetEntityFilter<RoleFilterConfig>(TLanguage.GetString(4918), "RoleName", workspace);
            // With no role types, the entity browser is left as the configuration type set it up.
            if (roleTypes.Count > 0)
            {
                // Role is added with an empty subtype mask only when it is absent, so it appears
                // at most once before the role types are appended.
                if (!filter.m_entityBrowser.EntityTypes.Contains(EntityType.Role))
                {
                    filter.m_entityBrowser.EntityTypes.Add(EntityType.Role, Array.Empty<byte>());
                }

                filter.m_entityBrowser.RoleTypes.AddRange(roleTypes);
            }

            return filter;
        }

        public static StringFilter GetStringFilter(string title, IWorkspace workspace)
        {
            // Leaves FilterName unset, unlike the overload that takes a name.
            StringFilter filter = new StringFilter();
            filter.Initialize(workspace);
            filter.Title = title;
            filter.IsApplied = false;

            return filter;
        }

        public static StringFilter GetStringFilter(string title, string name, IWorkspace workspace)
        {
            StringFilter filter = new StringFilter();
            filter.Initialize(workspace);
            filter.Title = title;
            filter.FilterName = name;
            filter.IsApplied = false;

            return filter;
        }

        public static FilterBase GetUnitNameFilter(IWorkspace workspace)
        {
            return GetStringFilter(TLanguage.GetString(1794), "UnitName", workspace);
        }

        public static FilterBase GetInterfaceModuleNameFilter(IWorkspace workspace)
        {
            return GetStringFilter(TLanguage.GetString(10545), "InterfaceModuleName", workspace);
        }

        /// <summary>
        /// Entity and enumeration filters are cleared through Reset and then marked not applied.
        /// </summary>
        private static void ClearEntityFilterValue(EntityFilter entityFilter)
        {
            entityFilter.Reset();
            entityFilter.IsApplied = false;
        }

        private static void ClearEnumerationFilterValue(EnumerationFilter enumerationFilter)
        {
            enumerationFilter.Reset();
            enumerationFilter.IsApplied = false;
        }

        private static void ClearStringFilterValue(StringFilter stringFilter)
        {
            // String filters are not Reset here; clearing means emptying TextSearch and marking
            // the filter not applied.
            stringFilter.TextSearch = string.Empty;
            stringFilter.IsApplied = false;
        }

        #endregion Methods
    }
}
