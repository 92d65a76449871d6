using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Lantedor.Platform.Common.Core.CustomFields;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Platform.Windows.Controls.Search.Filters;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Windows.Data.Search;
using DrawingImage = System.Drawing.Image;
using DrawUtil = Lantedor.Drawing.DrawUtil;

namespace Lantedor.Platform.Windows.Controls.Search.Providers
{
    /// <summary>
    /// Base class for search providers
    /// </summary>
    public abstract partial class SearchProviderBase : IEntitySearchProvider, IDisposable
    {
        #region Constants

        /// <summary>
        /// Standard name for the 'Guid' column that will be generated from the results data
        /// </summary>
        protected const string FieldGuid = "Guid";

        /// <summary>
        /// Standard name for the 'Name' column that will be generated from the results data
        /// </summary>
        protected const string FieldName = "Name";

        /// <summary>
        /// Standard name for the 'Description' column that will be generated from the results data
        /// </summary>
        protected const string FieldDescription = "Description";

        ///<summary>
        /// Standard name for the 'Creation Time' column that will be generated from the results data
        ///</summary>
        protected const string FieldCreationTime = "CreationTime";

        /// <summary>
        /// Standard name for the 'creator role' column that will be generated from the results data
        /// </summary>
        protected const string FieldRole = "Role";

        #endregion

        #region Variables

        private readonly Dictionary<string, IField> m_fieldsNamesToFields = new Dictionary<string, IField>();

        private readonly ResourceDictionary m_resourceDictionary = new ResourceDictionary();

        private readonly DataTable m_resultsTable = new DataTable();

        private IFieldCollection m_fields;
        private IDictionary<string, List<ISearchCriteria>> m_dicSearchFields = new Dictionary<string, List<ISearchCriteria>>();

        private bool m_searchActivated;
        private int m_searchCount;
        private int m_searchUniqueId;
        private bool m_subscribedProxy;

        private Sentinel.Common.DataSet.EntityQuery.EntityPageQuery m_query;

        #endregion

        #region Events

        /// <summary>
        /// Raised when the entity search is completed
        /// </summary>
        public event EventHandler<EntityQueryCompletedEventArgs> SearchCompleted;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor of the 'SearchProviderBase' class
        /// </summary>
        protected SearchProviderBase()
        {
            m_query = BuildQuery();
        }

        #endregion Constructor

        #region IEntitySearchProvider Realizations

        public void Dispose()
        {
            UnsubscribeProxy();
        }

        #endregion

        #region Query
        protected abstract Sentinel.Common.DataSet.EntityQuery.EntityPageQuery BuildQuery();

        #endregion Query

        #region Properties

        /// <summary>
        /// Flag indicating whether this instance has already subscribed to
        /// 'SearchCompleted' event or not
        /// </summary>
        public bool AlreadySubscribeToSearchCompleted => SearchCompleted != null;


        ///<summary>
        /// Gets or sets the available application types list
        /// </summary>
        public IList<ApplicationType> AvailableApplicationTypes { get; set; }

        /// <summary>
        /// Entity types and optional subtypes to perform the search in  
        /// </summary>
        public EntityTypeDataFilterSet EntityTypes { get; set; } = new EntityTypeDataFilterSet();

        /// <summary>
        /// Gets or sets the list of External System Type that own the entities to search for
        /// </summary>
        public IList<ExternalSystemType> EntityOwnerTypes { get; set; }

        /// <summary>
        /// The fields that represent the reportable data in the query
        /// </summary>
        public IFieldCollection Fields
        {
            get
            {
                if (m_fields == null || m_fields.Count == 0)
                {
                    DefineFields();
                }

                return m_fields;
            }
        }

        /// <summary>
        /// Returns the zero-indexed page number to query
        /// </summary>
        public int Page
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the number of rows per page
        /// </summary>
        public int PageSize
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the proxy that communicates with the platform server
        /// </summary>
        public IDatastoreProxy Proxy
        {
            get; private set;
        }

        /// <summary>
        /// Gets the query
        /// </summary>
        public Sentinel.Common.Interfaces.ReportQuery.IQuery Query => m_query;

        /// <summary>
        /// List of entities Guids returned by the search query
        /// </summary>
        public List<Guid> Results { get; private set; }

        /// <summary>
        /// View on the search / report results
        /// </summary>
        public ICollectionView ResultsView => new ListCollectionView(m_resultsTable.DefaultView);

        /// <summary>
        /// Gets or sets the roleTypes available
        /// </summary>
        public List<Guid> RoleTypes { get; set; }

        /// <summary>
        /// Gets the search filter associated with the search panel
        /// </summary>
        public virtual ISearchFilter SearchFilter
        {
            get
            {
                DefaultSearchFilter searchFilter = new DefaultSearchFilter();
                searchFilter.Initialize(Workspace);
                return searchFilter;
            }
        }

        /// <summary>
        /// Gets or sets the SearchMode user selected
        /// </summary>
        public StringSearchMode SearchMode { get; set; }

        /// <summary>
        /// The workspace interface provided by the environment
        /// </summary>
        public Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; private set; }

        protected IDictionary<string, List<ISearchCriteria>> SearchFields => m_dicSearchFields;

        public virtual string IdColumnName => FieldGuid;
        #endregion

        #region Methods

        /// <summary>
        /// Adds the specified fields into the list of fields being queried and returned
        /// </summary>
        /// <param name="searchCriteria">Field and associated filter value (criteria)</param>
        public void AddSearchFields(ISearchCriteria searchCriteria)
        {
            if (!m_dicSearchFields.ContainsKey(searchCriteria.FieldName))
            {
                m_dicSearchFields.Add(searchCriteria.FieldName, new List<ISearchCriteria>());
            }

            m_dicSearchFields[searchCriteria.FieldName].Add(searchCriteria);
        }

        /// <summary>
        /// Adds the specified fields into the list of fields being queried and returned
        /// </summary>
        public void AddSearchFields(List<ISearchCriteria> searchFields)
        {
            foreach (var searchField in searchFields)
            {
                AddSearchFields(searchField);
            }
        }

        /// <summary>
        /// Clears the list of search criteria
        /// </summary>
        public void ClearSearchFields()
        {
            if (m_dicSearchFields == null)
            {
                m_dicSearchFields = new Dictionary<string, List<ISearchCriteria>>();
            }
            else
            {
                m_dicSearchFields.Clear();
            }
        }

        /// <summary>
        /// Clear all selected values of each filter type in the filter list
        /// </summary>
        /// <param name="filters">Filter list</param>
        public virtual void ClearSearchFilterValues(List<FilterBase> filters)
        {
            foreach (FilterBase filter in filters)
            {
                SearchFilters.ClearFilterValue(filter);
            }
        }

        /// <summary>
        /// Creates a field by the specified name
        /// </summary>
        /// <param name="fieldName">The name of the field to create</param>
        /// <returns>An IField if the name is valid; null otherwise</returns>
        public virtual IField CreateField(string fieldName)
        {
            return BuildField(Workspace, fieldName);
        }

        /// <summary>
        /// Fills the base parameters for the search query
        /// </summary>
        public virtual void FillQuery()
        {
            // We don't want to search on master entities
            m_query.ExternalSystemMasterOnly = false;

            //
            // Entity name / description

            if (SearchFields.ContainsKey("EntityName"))
            {
                var nameSearchCriteria = SearchFields["EntityName"].FirstOrDefault();
                var nameCriteria = (StringCriteria)nameSearchCriteria.Value;
                if (string.IsNullOrEmpty(nameCriteria.Value.Trim()) == false)
                {
                    m_query.NameSearchMode = nameCriteria.SearchMode;
                    m_query.Name = nameCriteria.Value;
                }
            }
            if (SearchFields.ContainsKey(FieldDescription))
            {
                var descriptionSearchCriteria = SearchFields[FieldDescription].FirstOrDefault();
                var descriptionCriteria = (StringCriteria)descriptionSearchCriteria.Value;
                if (string.IsNullOrEmpty(descriptionCriteria.Value.Trim()) == false)
                {
                    m_query.DescriptionSearchMode = descriptionCriteria.SearchMode;
                    m_query.Description = descriptionCriteria.Value;
                }
            }

            //
            // Type filter criteria

            EntityTypeDataFilterSet view = GetCriteria<EntityTypeDataFilterSet>("EntityType") ?? EntityTypes;

            m_query.EntityTypes.Clear();
            foreach (EntityType entityType in view.EntityTypes)
            {
                m_query.EntityTypes.Add(entityType, view[entityType]?.ToArray());
            }

            m_query.CustomTypes.AddRange(view.CustomTypes);

            //
            // Partition filter when searching for entities with a ResourcePartition query

            if (SearchFields.ContainsKey("PartitionName"))
            {
                var partitionSearchCriteria = SearchFields["PartitionName"].FirstOrDefault();
                var partitionCriteria = (EntityCriteria)partitionSearchCriteria.Value;
                m_query.Partition = new List<Guid>(partitionCriteria.IncludedEntities);
                m_query.ExcludedPartitions = partitionCriteria.ExcludedEntities;
                m_query.ExpandPartitions = true;
            }

            //
            // External system attribution

            if (SearchFields.ContainsKey("RoleName"))
            {
                var valueCriteria =
                    SearchFields["RoleName"].FirstOrDefault()?.Value as EntityCriteria;

                if (valueCriteria != null && valueCriteria.IncludedEntities.Count == 1)
                {
                    m_query.ExternalSystem = valueCriteria.IncludedEntities[0];
                    m_query.ExternalSystemMasterOnly = true;
                }
            }
            if (m_query.EntityTypes.Contains(EntityType.Role) && RoleTypes != null)
            {
                foreach (Guid roleType in RoleTypes)
                {
                    m_query.EntityTypes.Add(EntityType.Role, new byte[] { (byte)Sentinel.Common.Config.Define.RoleGuids.GetExternalSystemType(roleType) });
                }
            }

            //
            // Entity Owner Type

            if (EntityOwnerTypes != null)
            {
                m_query.EntityExternalSystemTypes.Clear();
                m_query.EntityExternalSystemTypes.AddRange(EntityOwnerTypes);
            }

            //
            // Custom fields

            if (SearchFields.ContainsKey("CustomFields"))
            {
                foreach (var customFieldSearchCriteria in SearchFields["CustomFields"])
                {
                    var customFieldCriteria = customFieldSearchCriteria.Value as CustomFieldCriteria;
                    if (customFieldCriteria != null)
                    {
                        m_query.CustomFields.AddRange(customFieldCriteria.FilterValues);
                    }
                }
            }

            //
            // Exclude federated role

            if (RoleTypes != null
                && RoleTypes.Count > 0
                && !RoleTypes.Contains(Sentinel.Common.Config.Define.RoleGuids.SecurityCenterFederation)
                && !RoleTypes.Contains(Sentinel.Common.Config.Define.RoleGuids.OmnicastFederation)
            )
            {
                // Exclude roles that are federated
                m_query.State.StateMustBeOff(States.Federated);
            }

            if (m_query.EntityTypes.Contains(EntityType.TestRoutine))
            {
                m_query.EntityTypes.Remove(EntityType.TestRoutine);
                m_query.EntityTypes.Add(EntityType.TestRoutine, new byte[] { 8 });
            }
        }

        /// <summary>
        /// Gets 2 new DateTimes to approximately covers the time frame of interest and also accounts for DST changes.
        /// </summary>
        /// <param name="criteria">DateTime criteria to flatten</param>
        /// <returns>Range of 2 new DateTimes that covers the selected criteria</returns>
        public virtual DataRange<DateTime> FlattenTime(DateTimeCriteria criteria)
        {
            return DateTimeCriteria.FlattenTime(Proxy, criteria);
        }

        /// <summary>
        /// Gets the field by the specified name
        /// </summary>
        /// <param name="fieldName">The name of the field to retrieve</param>
        /// <returns>The field if it exists in the collection, null otherwise</returns>
        public virtual IField GetField(string fieldName)
        {
            IField field = null;
            if (m_fields.Contains(fieldName))
            {
                field = m_fields[fieldName];
            }

            return field;
        }

        /// <summary>
        /// Initializes the search provider
        /// </summary>
        public virtual void Initialize(Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
            if (workspace == null)
            {
                throw new ArgumentNullException();
            }

            Workspace = workspace;
            Proxy = workspace.Proxy;

            InitializeResources();
        }

        /// <summary>
        /// Inserts a field
        /// </summary>
        /// <param name="fieldName">The name of the field to insert</param>
        /// <param name="isVisible">Whether the field should be visible or not in the search results</param>
        public virtual void InsertField(string fieldName, bool? isVisible)
        {
            InsertField(fieldName, isVisible, null);
        }

        /// <summary>
        /// Inserts a field
        /// </summary>
        /// <param name="fieldName">The name of the field to insert</param>
        /// <param name="isVisible">Whether the field should be visible or not in the search results</param>
        /// <param name="isImage">Whether the field is an image</param>
        public virtual void InsertField(string fieldName, bool? isVisible, bool? isImage)
        {
            IField field = GetField(fieldName);
            if (field == null)
            {
                field = CreateField(fieldName);
            }

            if (field != null)
            {
                if (isVisible != null)
                {
                    if (field.IsDisplayable)
                    {
                        field.IsVisible = (bool)isVisible;
                    }
                }

                if (isImage != null)
                {
                    if (field is Synergis.Windows.Data.Fields.Field)
                    {
                        ((Synergis.Windows.Data.Fields.Field)field).IsImage = (bool)isImage;
                    }
                }

                InsertField(field);
            }

            if (fieldName == "CardholderPicture" &&
                m_resourceDictionary.Contains("CardholderPictureConverter"))
            {
                (field as Synergis.Windows.Data.Fields.Field).DataTemplate = m_resourceDictionary["CardholderPictureConverter"] as DataTemplate;
            }
        }

        /// <summary>
        /// Inserts a field
        /// </summary>
        /// <param name="fieldName">The name of the field to insert</param>
        public virtual void InsertField(string fieldName)
        {
            if (!m_fields.Contains(fieldName))
            {
                InsertField(fieldName, false);
            }
            else
            {
                InsertField(fieldName, null, null);
            }
        }

        /// <summary>
        /// Executes the search query asynchronously
        /// </summary>
        public void LaunchQuery()
        {
            if (!m_searchActivated)
            {
                InitializeResultsTable();

                InitializeQueryParameters(m_query);

                BeginEntityQuery(m_query);
            }
        }

        /// <summary>
        /// mask the entity that cannot be selected
        /// </summary>
        /// <param name="type">The entity type that need to be masked</param>
        /// <param name="subTypes">The entity subtypes that shoud be masked, can be null</param>
        public virtual void MaskEntityType(EntityType type, IList<byte> subTypes)
        {
            EntityTypes.SetSubtypeFilter(type, subTypes?.ToArray());
        }

        /// <summary>
        /// Prefetches the specified list of entities
        /// </summary>
        /// <param name="entities">List of entities to prefetch</param>
        public virtual void PrefetchEntities(List<Guid> entities)
        {
            PrefetchForEntityType(entities);
            PrefetchForExtraFlags(entities);
        }

        /// <summary>
        /// Reinitializes the query variable
        /// </summary>
        public virtual void ResetQuery()
        {
            m_query = BuildQuery();
            m_query.StrictResults = true;
        }

        /// <summary>
        /// Returns a view on the search / report results only up to the page size.
        /// </summary>
        public ICollectionView GetResultsViewTrimmedToPageSize()
        {
            var rowIndexesToDelete = new List<int>();

            for (var i = m_resultsTable.Rows.Count - 1; i >= PageSize; i--)
            {
                rowIndexesToDelete.Add(i);
            }

            var resultTable = m_resultsTable;
            foreach (var index in rowIndexesToDelete)
            {
                resultTable.Rows.RemoveAt(index);
            }

            return new ListCollectionView(resultTable.DefaultView);
        }
        #endregion

        #region Methods (Protected)

        /// <summary>
        /// Inserts all the custom fields associated with the specified entity type
        /// </summary>
        /// <param name="entityType">The specified entity type in <see cref="EntityType"/></param>
        protected void AddCorrespondingCustomFields(EntityType entityType)
        {
            AddCorrespondingCustomFields(new List<EntityTypeData>
            {
                new EntityTypeData(entityType)
            });
        }

        /// <summary>
        /// Inserts all the custom fields associated with a list of entity types
        /// </summary>
        /// <param name="entityTypes">List of entity type in <see cref="EntityTypeData"/></param>
        protected void AddCorrespondingCustomFields(IList<EntityTypeData> entityTypes)
        {
            Guid userGuid = Proxy.CurrentUserGuid;

            foreach (EntityTypeData entityTypeData in entityTypes)
            {
                IList<ICustomField> customFields = CustomFieldHelper.GetRelatedCustomFields(Proxy, entityTypeData, true, userGuid);

                foreach (ICustomField customField in customFields)
                {
                    if (!customField.ShowInReports)
                    {
                        continue;
                    }
                    string customFieldUniqueColumnName = CustomFieldHelper.GetCustomFieldUniqueColumnName(customField, entityTypeData);

                    IField field = SearchResultsHelper.BuildCustomFieldField(Workspace, customField, customFieldUniqueColumnName);
                    field.IsVisible = false;
                    InsertField(field);
                }
            }
        }

        /// <summary>
        /// Inserts the creation time field
        /// </summary>
        protected void AddCreationTimeField()
        {
            var field = new Synergis.Windows.Data.Fields.Field(FieldCreationTime, typeof(string), true, 235);

            if (m_resourceDictionary.Contains("DateSearchField"))
            {
                field.DataTemplate = (m_resourceDictionary["DateSearchField"] as DataTemplate);
            }

            AddField(field);
        }

        /// <summary>
        /// Inserts the description field
        /// </summary>
        protected void AddDescriptionField()
        {
            AddField(new Synergis.Windows.Data.Fields.Field(FieldDescription, typeof(string), true, 236));
        }

        /// <summary>
        /// Adds a field to the default search provider
        /// </summary>
        /// <param name="field">the field to add</param>
        protected void AddField(Synergis.Windows.Data.Fields.Field field)
        {
            AddField(field, m_fields.Count);
        }

        /// <summary>
        /// Adds a field to the default search provider at the given position
        /// </summary>
        /// <param name="field">the field to add</param>
        /// <param name="index">the index in the ordered list of fields where
        /// the field should be inserted</param>
        protected void AddField(Synergis.Windows.Data.Fields.Field field, int index)
        {
            if (field != null && m_fieldsNamesToFields.ContainsKey(field.Name) == false)
            {
                m_fields.Insert(index, field);
                m_fieldsNamesToFields.Add(field.Name, field);
            }
        }

        /// <summary>
        /// Inserts the name field
        /// </summary>
        protected virtual void AddNameField()
        {
            var nameField = new Synergis.Windows.Data.Fields.Field(FieldName, typeof(string), true, 239);
            if (m_resourceDictionary.Contains("NameSearchField"))
            {
                nameField.DataTemplate = m_resourceDictionary["NameSearchField"] as DataTemplate;
            }

            AddField(nameField);
        }

        /// <summary>
        /// Inserts the role field
        /// </summary>
        protected void AddRoleField()
        {
            AddField(new Synergis.Windows.Data.Fields.Field(FieldRole, typeof(string), true, 1451));
        }

        /// <summary>
        /// Checks if the logged on user has the specified access for the specified field and the entity
        /// link to this field
        /// </summary>
        /// <returns>the guid (empty if not access)</returns>
        protected Guid ApplySecurity(string fieldName, Guid value)
        {
            var field = GetField(fieldName);

            if (field != null && field.Security != FieldSecurity.None)
            {
                var user = Proxy.EntityManager.GetEntity<IBOUser>(Workspace.Proxy.CurrentUserGuid);

                if (user != null && !user.HasAccess(value))
                {
                    return Guid.Empty;
                }
            }

            return value;
        }

        /// <summary>
        /// Executes the query asynchronously
        /// </summary>
        protected virtual void BeginEntityQuery(Sentinel.Common.DataSet.EntityQuery.EntityPageQuery query)
        {
            ExtraTreatmentforApplicationQuery(query);
            m_searchActivated = true;
            m_searchCount = 0;
            SubscribeProxy();
            m_searchUniqueId = Proxy.EntityManager.BeginEntityQuery(query);
        }

        /// <summary>
        /// Builds a field by the specified name if it is a valid field for the query types selected
        /// </summary>
        /// <param name="fieldName">The name of the field to create</param>
        /// <returns>An IField if the name is valid; null otherwise</returns>
        protected IField BuildField(Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, string fieldName)
        {
            Synergis.Windows.Data.Fields.Field field = null;

            switch (fieldName)
            {
                case "CardholderGuid":
                    field = new Synergis.Windows.Data.Fields.Field("CardholderGuid", typeof(Guid), false) { Security = FieldSecurity.Private };
                    break;
                case "CardholderPicture":
                    field = new Synergis.Windows.Data.Fields.Field("CardholderPicture", typeof(Guid), true, 1888, "CardholderPictureDataTemplate");
                    var converter = new Synergis.Windows.Data.Converters.CardholderRowToImageConverter();
                    converter.Initialize(Workspace);
                    field.DisplayValueConverter = field.PrintValueConverter = converter;
                    field.IsImage = true;
                    field.PrintedType = typeof(Byte[]);
                    break;
            }

            return field;
        }

        /// <summary>
        /// Clears the current collection of fields
        /// </summary>
        protected void ClearFields()
        {
            if (m_fields == null)
            {
                m_fields = new Synergis.Common.Interfaces.Reporting.FieldCollection();
            }
            else
            {
                m_fields.Clear();
            }
        }

        /// <summary>
        /// Checks if the 'm_fields' column collection contains a field with the specified name
        /// </summary>
        /// <param name="field">Field name to look for</param>
        /// <returns>Returns true if the field exists in this search provider's
        /// column collection; otherwise returns false</returns>
        protected bool ContainsField(string field)
        {
            return m_fields != null && m_fields.Contains(field);
        }

        /// <summary>
        /// Defines the columns returned by the search provider
        /// </summary>
        protected virtual void DefineFields()
        {
            ClearFields();

            InsertBaseFields();

            InsertCustomFields();
        }

        /// <summary>
        /// Gets the filter values associated to the specified filter name
        /// </summary>
        /// <typeparam name="T">Filter value type.</typeparam>
        /// <param name="filterName">Filter's name</param>
        /// <returns>The associated value</returns>
        protected T GetCriteria<T>(string filterName) where T : class
        {
            List<ISearchCriteria> searchCriteria;
            if (SearchFields != null && SearchFields.ContainsKey(filterName) && SearchFields.TryGetValue(filterName, out searchCriteria))
            {
                return searchCriteria.FirstOrDefault()?.Value as T;
            }

            return null;
        }

        /// <summary>
        /// Gets the custom field
        /// value
        /// wrapper
        /// </summary>
        protected virtual Synergis.Windows.Data.Fields.CustomFieldValueWrapper GetCustomFieldValueWrapper(ICustomField customField, Guid entityGuid)
        {
            var accessPoint = Proxy.EntityManager.GetEntity<IBOAccessPoint>(entityGuid);
            if (accessPoint != null)
            {
                entityGuid = accessPoint.GetParentAPG();
            }

            object value = CustomFieldHelper.GetCustomFieldValue(Proxy, customField, entityGuid, true, false);

            if (customField.ValueType == CustomFieldType.Picture && value != null)
            {
                value = DrawUtil.SizeImageWithConstantAspectRatio((DrawingImage)value, new System.Drawing.Size(60, 60));
            }

            return new Synergis.Windows.Data.Fields.CustomFieldValueWrapper(entityGuid, customField.Guid, value);
        }

        /// <summary>
        /// Initializes the parameters in the specified query
        /// </summary>
        /// <param name="query">Query to initialize</param>
        protected virtual void InitializeQueryParameters(Sentinel.Common.DataSet.EntityQuery.EntityPageQuery query)
        {
            query.Page = Page;
            query.PageSize = PageSize;
            query.State.StateMustBeOff(States.Disabled); // Exclude roles that are 'Disabled'
            query.ValidFlag = query.ValidFlag | ValidFlags.Favorite;
        }

        /// <summary>
        /// Inserts the standard columns that are always present in the query results
        /// </summary>
        protected void InsertBaseFields()
        {
            AddNameField();

            AddRoleField();

            AddDescriptionField();

            AddCreationTimeField();
        }

        /// <summary>
        /// Insert a column with the given properties, optionally at the end of
        /// the table
        /// </summary>
        /// <param name="dt">the data table instance</param>
        /// <param name="fieldName">the field to insert</param>
        /// <param name="type">the type of data</param>
        protected virtual DataColumn InsertColumn(DataTable dt, string fieldName, System.Type type)
        {
            return SearchResultsHelper.InsertColumn(dt, fieldName, type);
        }

        /// <summary>
        /// Insert the custom field column
        /// </summary>
        /// <param name="dt">data table instance</param>
        /// <param name="customField">custom field instance</param>
        /// <param name="entityType">the entity type</param>
        /// <returns>the newly added data column</returns>
        protected DataColumn InsertCustomFieldColumn(DataTable dt, ICustomField customField, EntityType entityType)
        {
            string customFieldUniqueColumnName = CustomFieldHelper.GetCustomFieldUniqueColumnName(customField, entityType);

            return InsertColumn(dt, customFieldUniqueColumnName, typeof(Synergis.Windows.Data.Fields.CustomFieldValueWrapper));
        }

        /// <summary>
        /// Insert the custom fields into the custom search provider
        /// </summary>
        protected void InsertCustomFields()
        {
            List<EntityTypeData> entityTypes =
                EntityTypes.EntityTypes
                    .SelectMany(e => e == EntityType.CustomData && EntityTypes.CustomTypes.Any()
                        ? EntityTypes.CustomTypes.Select(t => new EntityTypeData(EntityType.CustomData, t))
                        : new[] { new EntityTypeData(e) })
                    .ToList();

            AddCorrespondingCustomFields(entityTypes);
        }

        /// <summary>
        /// Inserts a field
        /// </summary>
        /// <param name="field">The name of the field to insert</param>
        protected void InsertField(IField field)
        {
            if (field != null && m_fieldsNamesToFields.ContainsKey(field.Name) == false)
            {
                var index = m_fields.Count;
                m_fields.Insert(index, field);
                m_fieldsNamesToFields.Add(field.Name, field);
            }
        }

        /// <summary>
        /// Merge Associated Columns to Column In Table
        /// </summary>
        /// <param name="dataTable">The data table</param>
        /// <param name="dataColumn">The data column on which we need to merge columns</param>
        protected virtual bool MergeAssociatedColumns(DataTable dataTable, DataColumn dataColumn)
        {
            bool merge = MergeCustomFieldsColumns(dataTable, dataColumn);
            return merge;
        }

        /// <summary>
        /// Merge Custom Fields Columns to Column In Table
        /// </summary>
        /// <param name="dataTable">The data table</param>
        /// <param name="dcColumn">The data column on which we need to merge columns</param>
        /// <exception cref="System.ArgumentNullException"></exception>
        protected virtual bool MergeCustomFieldsColumns(DataTable dataTable, DataColumn dcColumn)
        {
            if (dataTable == null)
            {
                throw new ArgumentNullException("dataTable");
            }
            if (dataTable.Columns.Contains(dcColumn.ColumnName) == false)
            {
                throw new Exception("The column is not part of the data table");
            }

            if (dcColumn.ColumnName == FieldGuid)
            {
                foreach (EntityType entityType in EntityTypes.EntityTypes)
                {
                    IList<ICustomField> customFields = CustomFieldHelper.GetRelatedCustomFields(Proxy, entityType, true, Proxy.CurrentUserGuid);

                    foreach (ICustomField customField in customFields)
                    {
                        if (!customField.ShowInReports)
                        {
                            continue;
                        }
                        DataColumn customFieldColumn = InsertCustomFieldColumn(dataTable, customField, entityType);

                        var entityGuidQuery = new Sentinel.Common.DataSet.EntityQuery.EntityGuidQuery();

                        foreach (DataRow row in dataTable.Rows)
                        {
                            var value = row[dcColumn.Ordinal];

                            if (value is Guid)
                            {
                                var entity = Proxy.EntityManager.GetEntity<IBOEntity>((Guid)value);

                                if (entity != null && entity.Type == entityType)
                                {
                                    entityGuidQuery.AddQuery(entity.EntityGuid, entity.Type, ValidFlags.ExplicitelyDisplayInfoFlag);
                                }
                            }
                        }

                        Proxy.EntityManager.EntityQuery(entityGuidQuery);

                        foreach (DataRow row in dataTable.Rows)
                        {
                            var value = row[dcColumn.Ordinal];

                            if (value is Guid)
                            {
                                row[customFieldColumn.Ordinal] = this.GetCustomFieldValueWrapper(customField, (Guid)value);
                            }
                        }
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Prefetches the data for the given entities and entity types (Asynchronous)
        /// </summary>
        /// <param name="entities">The entities</param>
        protected void PrefetchForEntityType(IEnumerable<Guid> entities)
        {
            Sentinel.Common.DataSet.EntityQuery.EntityGuidQuery q = new Sentinel.Common.DataSet.EntityQuery.EntityGuidQuery();
            foreach (var item in entities)
            {
                q.AddQuery(item, EntityType.Unknown, ValidFlags.OnlyGuidFlag);
            }

            Proxy.EntityManager.ExecuteEntityQuery(q);
        }

        /// <summary>
        /// Prefetches the specified entities
        /// </summary>
        /// <param name="entities">The specified entity GUIDs</param>
        protected void PrefetchForExtraFlags(IEnumerable<Guid> entities)
        {
            // Put in cache to speed up execution
            var entityGuidQuery = new Sentinel.Common.DataSet.EntityQuery.EntityGuidQuery();
            foreach (var entityGuid in entities)
            {
                var entity = Proxy.EntityManager.GetEntity<IBOEntity>(entityGuid);
                if (entity != null)
                {
                    entityGuidQuery.AddQuery(entityGuid, entity.Type, ValidFlags.All);
                }
            }
            Proxy.EntityManager.ExecuteEntityQuery(entityGuidQuery);
        }

        /// <summary>
        /// Renames the column by converting the username guid using a custom converter
        /// </summary>
        /// <param name="dataTable">
        /// The data table
        /// </param>
        /// <param name="dataColumn">
        /// The data column
        /// </param>
        protected virtual void RenameColumn(DataTable dataTable, DataColumn dataColumn)
        {
        }

        #endregion

        #region Methods (Private)

        private void ExtraTreatmentforApplicationQuery(Sentinel.Common.DataSet.EntityQuery.EntityPageQuery query)
        {
            if (query.EntityTypes.Count == 1 && query is Sentinel.Common.DataSet.EntityQuery.ApplicationPageQuery)
            {
                var applicationQuery = query as Sentinel.Common.DataSet.EntityQuery.ApplicationPageQuery;
                foreach (ApplicationType type in AvailableApplicationTypes)
                {
                    applicationQuery.AppTypes.Add(type);
                }
            }
        }

        /// <summary>
        /// Takes the data templates of the search fields (NameSearchField, DateSearchField, CardholderPictureConverter)
        /// from the search results resources.
        /// </summary>
        private void InitializeResources()
        {
            m_resourceDictionary.MergedDictionaries.Add(new Synergis.Windows.Data.SearchResultsResources());
        }

        /// <summary>
        /// Initializes the search results table
        /// </summary>
        private void InitializeResultsTable()
        {
            m_resultsTable.Rows.Clear();
            m_resultsTable.Columns.Clear();

            foreach (IField field in m_fields)
            {
                m_resultsTable.Columns.Add(field.Name, field.Type);
            }
        }

        /// <summary>
        /// Merges the specified associated columns
        /// (Ex. Entity Guid column should also have Name, Description, ...)
        /// </summary>
        private void MergeAssociatedColumns()
        {
            var nameColumn = InsertColumn(m_resultsTable, FieldName, typeof(string));

            var descriptionColumn = InsertColumn(m_resultsTable, FieldDescription, typeof(string));

            var creationColumn = InsertColumn(m_resultsTable, FieldCreationTime, typeof(DateTime));

            var userColumn = InsertColumn(m_resultsTable, FieldRole, typeof(string));

            foreach (DataRow table in m_resultsTable.Rows)
            {
                if (!table.Table.Columns.Contains(FieldGuid))
                {
                    break;
                }

                var guid = table[FieldGuid];

                if (guid is Guid)
                {
                    var entity = Proxy.EntityManager.GetEntity<IBOEntity>((Guid)guid);

                    if (entity != null)
                    {
                        table[nameColumn.Ordinal] = entity.Name;
                        table[descriptionColumn.Ordinal] = entity.Description;
                        table[creationColumn.Ordinal] = entity.CreationTime;

                        var role = entity.Owners.MasterRole;
                        if (role != Guid.Empty)
                        {
                            var entityRole = Proxy.EntityManager.GetEntity<IBORole>(role);

                            if (entityRole != null)
                            {
                                table[userColumn.Ordinal] = entityRole.Name;
                            }
                        }
                    }
                }
            }

            var props = SearchResultsHelper.GetColumnsEnumerator(m_resultsTable);

            foreach (var column in props)
            {
                MergeAssociatedColumns(m_resultsTable, column);
            }
        }

        /// <summary>
        /// Populates the result table with the specified collection of results
        /// </summary>
        /// <param name="results">Collection of results</param>
        private void PopulateResultTable(IEnumerable<Guid> results)
        {
            m_resultsTable.Rows.Clear();
            m_resultsTable.Columns.Clear();

            m_resultsTable.Columns.Add(FieldGuid, typeof(Guid));

            foreach (var guid in results)
            {
                m_resultsTable.Rows.Add(guid);
            }
        }

        /// <summary>
        /// Renames the column headers of the search provider
        /// </summary>
        private void RenameColumns()
        {
            foreach (DataColumn dataColumn in m_resultsTable.Columns)
            {
                RenameColumn(m_resultsTable, dataColumn);
            }
        }

        private void SubscribeProxy()
        {
            if (!m_subscribedProxy && Proxy != null)
            {
                m_subscribedProxy = true;
                Proxy.EntityManager.EntityQueryCompleted += OnProxyEntityQueryCompleted;
            }
        }

        private void UnsubscribeProxy()
        {
            if (m_subscribedProxy && Proxy != null)
            {
                Proxy.EntityManager.EntityQueryCompleted -= OnProxyEntityQueryCompleted;
                m_subscribedProxy = false;
            }
        }

        #endregion

        #region EventHandlers/Delegates

        /// <summary>
        /// Called when the query is done processing by the platform service
        /// </summary>
        protected virtual void OnProxyEntityQueryCompleted(object sender, EntityQueryCompletedEventArgs e)
        {
            if (e.UniqueId == m_searchUniqueId)
            {
                m_searchUniqueId = 0;
                m_searchCount++;

                UnsubscribeProxy();

                Results = e.Result;

                Action callback = () =>
                {
                    EventHandler<EntityQueryCompletedEventArgs> searchCompleted = SearchCompleted;

                    if (searchCompleted != null)
                    {
                        searchCompleted(sender, e);
                    }

                    // Populate our results table
                    PopulateResultTable(e.Result);

                    // Rename all the columns
                    RenameColumns();

                    // Merge all the associated columns
                    MergeAssociatedColumns();

                    m_searchActivated = false;
                };

                System.Windows.Application.Current.Dispatcher.BeginInvoke(callback);
            }
        }

        #endregion
    }
}
