/*
 * Builds and caches the list of filters a search offers, based on the entity types and role types
 * set on the instance. Initialize supplies the workspace and its proxy, and must run before
 * Filters is first read, because every SearchFilters factory receives that workspace. Reading
 * Filters fills the list lazily through the overridable DefineFilters. DefineFilters clears the
 * list, adds the base filters (name, description, optional entity type and partition, then role),
 * and then adds one custom field filter per entity type that has related custom fields. Subclasses
 * change the set by overriding DefineFilters and reusing the protected Insert and AddFilter
 * helpers.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Common.Core.CustomFields;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Directory.Proxy.Helpers;

namespace Lantedor.Platform.Windows.Controls.Search.Filters
{
    public abstract class SearchFilterBase : ISearchFilter
    {
        #region Fields

        /// <summary>
        /// Stays null until ClearFilters creates it, and AddFilter relies on that having happened.
        /// </summary>
        private List<FilterBase> m_filters;

        #endregion Fields

        #region Properties

        public EntityTypeDataFilterSet EntityTypes { get; set; }
        public List<FilterBase> Filters
        {
            get
            {
                // An empty list counts as not built, so a DefineFilters override that adds nothing
                // runs again on every read.
                if (m_filters == null || m_filters.Count == 0)
                {
                    DefineFilters();
                }

                return m_filters;
            }
        }

        public IList<Guid> RoleTypes { get; private set; }
        public IDatastoreProxy Proxy { get; private set; }
        public IWorkspace Workspace { get; private set; }

        #endregion Properties

        #region Constructors

        protected SearchFilterBase()
        {
            // Both start empty, so by default the entity type and custom field filters are skipped
            // and the role filter gets no role types.
            EntityTypes = new EntityTypeDataFilterSet();
            RoleTypes = new List<Guid>();
        }

        #endregion Constructors

        #region Methods

        public static string GetCustomFieldFilterName(EntityType entityType)
        {
            // Gives "CustomFields_" followed by the enum member's name, since string.Format writes
            // an enum as its name.
            return string.Format("{0}_{1}", "CustomFields", entityType);
        }

        public static string GetCustomFieldFilterTitle(EntityType entityType)
        {
            // Fills the localized text with the entity type's localized name, or with an empty
            // string when the enum member has no enumeration attribute.
            return string.Format(TLanguage.GetString(1822), GetEntityTypeName(entityType));
        }

        public virtual void Initialize(IWorkspace workspace)
        {
            // Workspace and Proxy stay null until this succeeds, and a null workspace throws
            // before either is set.
            if (workspace == null)
            {
                throw new ArgumentNullException();
            }

            Workspace = workspace;
            Proxy = workspace.Proxy;
        }

        protected void AddFilter(FilterBase filter)
        {
            m_filters.Add(filter);
        }

        protected void ClearFilters()
        {
            if (m_filters == null)
            {
                m_filters = new List<FilterBase>();
            }
            else
            {
                m_filters.Clear();
            }
        }

        protected virtual void DefineFilters()
        {
            ClearFilters();
            InsertBaseFilters();
            InsertCustomFieldsFilters();
        }

        protected void InsertBaseFilters()
        {
            AddFilter(SearchFilters.GetNameFilter(Workspace));
            AddFilter(SearchFilters.GetDescriptionFilter(Workspace));
            // The entity type chooser is only added when there is more than one type to choose
            // from.
            if (EntityTypes.EntityTypes.Count > 1)
            {
                AddFilter(SearchFilters.GetEntityTypesFilter(this.EntityTypes, Workspace));
            }

            // The partition filter is added only when the feature keyed by this identifier is
            // available.
            if (FeatureAvailabilityManager.Instance.IsAvailable(new string[] { "9260e773-4d06-4778-99e6-a638b2e4e6e1" }))
            {
                AddFilter(SearchFilters.GetPartitionFilter(Workspace));
            }

            InsertRoleFilter();
        }

        protected void InsertCustomFieldsFilters()
        {
            foreach (CustomFieldFilter filter in SearchFilters.GetCustomFieldFilters(EntityTypes, Workspace))
            {
                AddFilter(filter);
            }
        }

        protected void InsertRoleFilter()
        {
            AddFilter(SearchFilters.GetRoleFilter(this.RoleTypes, Workspace));
        }

        private static string GetEntityTypeName(System.Enum enumValue)
        {
            var enumerationAttribute = enumValue.GetEnumerationAttribute();
            if (enumerationAttribute != null)
            {
                return TLanguage.GetString(enumerationAttribute.ResourceId);
            }

            return string.Empty;
        }

        #endregion Methods
    }
}
