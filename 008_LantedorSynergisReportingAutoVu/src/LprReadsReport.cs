/*
 * Turns the filter criteria for license plate reads into a query, starts that query on the report
 * manager, and then merges each returned dataset into the result table or adds it to a running
 * count. CreateReportQuery makes the ReadsReportQuery, and Execute fills it from the
 * LprReadsReportFilter made by CreateReportFilter before handing it to BeginReportQuery.
 * MergeQueryResult then handles each chunk that arrives. Which branch it takes depends on
 * IsReportCountOnly, and the TotalCount that Execute reset to null is the state both share.
 * BuildField, used by CreateField, handles only the imported timestamp column itself and passes
 * every other name to the AutoVu base.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Xml.Serialization;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.LicensePlateManagement.Common.Enumerations;
using Lantedor.LicensePlateManagement.DataSet;
using Lantedor.LicensePlateManagement.DataSet.ReportQuery;
using Lantedor.LicensePlateManagement.DataSet.ReportQuery.Criteria;
using Lantedor.LicensePlateManagement.Resources.Images;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Platform.Interfaces.LicensePlateManagement;
using Lantedor.Sentinel.Common.DataSet;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Common.Interfaces.XmlBusinessObject;
using Lantedor.Synergis.Reporting.AutoVu.Filters;
using Lantedor.Synergis.Reporting.AutoVu.LazyImageLoading.Factories;
using Lantedor.Synergis.Reporting.Filters;
using Lantedor.Synergis.Reporting.Templates;
using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.Synergis.Windows.Data.Fields;
using EntityFilter = Lantedor.Platform.Windows.Controls.Filters.EntityFilter;
using EntityCriteria = Lantedor.Platform.Windows.Controls.Filters.EntityCriteria;
using Images = Lantedor.Sentinel.Common.Enumerations.Images;

namespace Lantedor.Synergis.Reporting.AutoVu
{
    /// <summary>
    /// The attributes declare drill-down to LPR units, patrollers and areas, full-report export and
    /// a landscape letter page layout. They also carry the feature, privilege and report
    /// registration identifiers, whose values are passed as they stand.
    /// </summary>
    [DrillDownAttribute(EntityType.LprUnit)]
    [DrillDownAttribute(EntityType.Patroller)]
    [DrillDownAttribute(EntityType.Area, 4)]
    [ExportFullReportAttribute(true)]
    [FeatureAvailability(new string[] { "64436af5-fefd-42f4-a618-9d6c8c564d99" })]
    [PrivilegeSecurity(new string[] { "{9bf029f4-5402-45be-b283-9fc5cd5da7cb}" })]
    [ReportPageLayoutAttribute(PageLayout.LandscapeLetter)]
    [Report("{D3C3DC0B-7766-4491-A7E4-0AC66EBE0392}", 4446, "{789E8929-5211-47bc-B834-2F27513D332C}", Images.SmallImage.ic_lpr_reads_16x16, LargeImage.ic_lpr_reads_32x32, 3690, 7050, TechnologyType.AutoVu)]
    public class LprReadsReport : AutoVuReport
    {
        #region Properties

        // Images are supported, but Execute asks the query for none. The result instead gets an
        // image loader factory in CreateReportResult.
        protected override bool SupportsImages => true;

        public override bool CanShowStatisticsReport => true;

      #endregion

        #region Methods

        /// <summary>
        ///     Runs the query.
        /// </summary>
        public override void Execute()
        {
            // Both casts rely on the filter and query types produced by CreateReportFilter and
            // CreateReportQuery.
            base.Execute();
            LprReadsReportFilter filter = Filter as LprReadsReportFilter;
            ReadsReportQuery query = ReportQuery as ReadsReportQuery;

            // Clearing the count here lets MergeQueryResult start its sum from zero for this run.
            TotalCount = null;

            if (filter.Patrollers != null)
            {
                // With expansion, the included and excluded lists go to the query as they are.
                // Otherwise each included GUID is resolved on its own to learn its entity type,
                // and the excluded list is not used.
                if (filter.Patrollers.RequiresExpansion)
                {
                    query.SetExpansion(filter.Patrollers.IncludedEntities, filter.Patrollers.ExcludedEntities);
                }
                else
                {
                    foreach (Guid entityGuid in filter.Patrollers.IncludedEntities)
                    {
                        IBOEntity entityLight = Proxy.EntityManager.GetEntity<IBOEntity>(entityGuid);
                        // GUIDs whose entity cannot be found are skipped quietly rather than sent
                        // without a type.
                        if (entityLight != null)
                        {
                            query.AddEntityToQuery(entityGuid, entityLight.Type);
                        }
                    }
                }
            }

            if (filter.EventTime != null)
            {
                // FlattenTime turns the criteria into the concrete range the query takes.
                query.TimeRange = FlattenTime(filter.EventTime);
            }

            // Rules and users go through the same AddEntityToQuery call as patrollers, so the
            // query receives mixed entity types told apart by each entity's Type.
            if (filter.Rules != null)
            {
                foreach (Guid entityGuid in filter.Rules.IncludedEntities)
                {
                    IBOEntity entityLight = Proxy.EntityManager.GetEntity<IBOEntity>(entityGuid);
                    if (entityLight != null)
                    {
                        query.AddEntityToQuery(entityGuid, entityLight.Type);
                    }
                }
            }

            if (filter.Users != null)
            {
                foreach (Guid entityGuid in filter.Users.IncludedEntities)
                {
                    IBOEntity entityLight = Proxy.EntityManager.GetEntity<IBOEntity>(entityGuid);
                    if (entityLight != null)
                    {
                        query.AddEntityToQuery(entityGuid, entityLight.Type);
                    }
                }
            }

            if (filter.CustomFields != null)
            {
                // CustomFields
                query.CustomFields.AddRange(filter.CustomFields.FilterValues);
            }

            if (filter.Plate != null)
            {
                // Only one plate comes from the filter, and its IsPartial flag sets partial
                // matching for the whole query.
                query.Plates.Add(filter.Plate.Plate);
                query.PartialMatchPlates = filter.Plate.IsPartial;
            }

            // An empty region list leaves Locations as the query had it, so no location
            // restriction is applied.
            if (filter.Regions != null && filter.Regions.Regions.Count > 0)
            {
                query.Locations = filter.Regions.Regions;
            }

            if (filter.ImportedEventTime != null)
            {
                query.ImportedTimeRange = FlattenTime(filter.ImportedEventTime);
            }

            // Each non-empty metadata value is looked up by field name in the configured metadata.
            // If the match has a custom field GUID, the value becomes a custom field filter keyed
            // by that GUID; otherwise it becomes an annotation filter keyed by its name. For
            // example, key "Color" with value "Red" becomes CustomFieldFilters[G] = "Red" when
            // configured with GUID G, and filters["Color"] = "Red" when not.
            if (filter.Metadata != null)
            {
                Dictionary<string, string> filters = new Dictionary<string, string>();

                IBOSystemConfiguration systemConfiguration = Proxy.EntityManager.SystemConfiguration;
                
                // When the system configuration or its report settings are missing, no metadata
                // values are added. AnnotationFieldFilters is still set, to an empty dictionary.
                if (systemConfiguration != null)
                {
                    SystemConfigurationXml lprConfiguration = LicensePlateManagementHelper.GetLicensePlateManagementSettings(systemConfiguration);

                    if (lprConfiguration != null && lprConfiguration.ReportSettings != null && lprConfiguration.ReportSettings.MetadataValues != null)
                    {
                        List<Metadata> metadataValues = lprConfiguration.ReportSettings.MetadataValues;

                        // The dictionary is created only when absent, so entries already on the
                        // query are kept.
                        if (query.CustomFieldFilters == null)
                        {
                            query.CustomFieldFilters = new Dictionary<Guid, string>();
                        }

                        foreach (MetadataItem item in filter.Metadata.Values)
                        {
                            if (!string.IsNullOrEmpty(item.Value))
                            {
                                Metadata metadata = metadataValues.Find(m => m.FieldName == item.Key);

                                if (metadata != null && metadata.CustomFieldGuid != Guid.Empty)
                                {
                                    // Dictionary.Add throws if two metadata items map to the same
                                    // custom field GUID, or if the same key appears twice in
                                    // filters below.
                                    query.CustomFieldFilters.Add(metadata.CustomFieldGuid, item.Value);
                                }
                                else
                                {
                                    filters.Add(item.Key, item.Value);
                                }
                            }
                        }
                    }
                }

                query.AnnotationFieldFilters = filters;
            }

            if (filter.IsHitCriterion != null)
            {
                // The filter's boolean is copied into a new criterion object, and a null criterion
                // leaves the query's value untouched.
                query.IsHitCriterion = new FilterByIsHitCriterion {IsHit = filter.IsHitCriterion.Value };
            }

            if (filter.IsProtectedCriterion != null)
            {
                query.IsProtectedCriterion = new FilterByIsProtectedCriterion { IsProtected = filter.IsProtectedCriterion.Value };
            }

            // Images are not fetched with the reads.
            query.RetrieveImagesOptions = RetrieveImagesOptions.None;

            // The query runs under the report's Timeout, and the returned cookie identifies it
            // while results arrive through MergeQueryResult.
            Cookie = Proxy.ReportManager.BeginReportQuery(query, Timeout);
        }

        /// <summary>
        ///     Create a field based on its name.
        ///     Return the same field as the base report, except for LprTimestampUtcImported which is a different type.
        /// </summary>
        public override IField CreateField(string fieldName)
        {
            // BuildField returns null when AutoVuReport.BuildField gives nothing or gives an
            // IField that is not a Field. In those cases the base CreateField is used.
            return BuildField(Workspace, fieldName) ?? base.CreateField(fieldName);
        }

        /// <summary>
        ///     Create a field based on its name.
        ///     Return the same field as the base report, except for LprTimestampUtcImported which is a different type.
        /// </summary>
        public static IField BuildField(IWorkspace workspace, string fieldName)
        {
            Field field;

            // Only the imported timestamp gets its own DateTime field here. It uses a date-time
            // template for display and a UTC-to-string converter for printing.
            if (fieldName == "LprTimestampUtcImported")
            {
                // Create a field to show the date time with correct format
                GenericReportingDataTemplate<DateTimeTemplateCtl> template = new GenericReportingDataTemplate<DateTimeTemplateCtl>(workspace, fieldName);
                field = new Field(fieldName, typeof (DateTime), true, 7639, template)
                {
                    PrintValueConverter = new UtcTimeToStringConverter(workspace, fieldName)
                };
            }
            else
            {
                // The as cast yields null for a non-Field result, which CreateField then replaces
                // with the base field.
                field = (AutoVuReport.BuildField(workspace, fieldName) as Field);
            }

            return field;
        }

        /// <summary>
        ///     Creates the reports filter instance.
        /// </summary>
        protected override ReportFilterBase CreateReportFilter()
        {
            return new LprReadsReportFilter();
        }

        /// <summary>
        ///     Creates the report result instance.
        /// </summary>
        protected override ReportResultBase CreateReportResult()
        {
            // The result receives the current Fields and a workspace-bound factory that loads read
            // images.
            return new LprReadsReportResult(new ReadsImageLoaderFactory(Workspace), Fields);
        }

        /// <summary>
        ///     Create the query
        /// </summary>
        /// <returns></returns>
        protected override IQuery CreateReportQuery()
        {
            LprReadsReportFilter filter = Filter as LprReadsReportFilter;
            // Device time zones are used only when the user's setting is on and the event time is
            // absolute. A missing filter, a missing EventTime or a relative range gives false. The
            // result cap comes from MaximumResultCount.
            return new ReadsReportQuery(Proxy.EntityManager.CurrentUser.QueryUsingDeviceTimeZones && filter != null && filter.EventTime != null && filter.EventTime.IsAbsolute)
            {
                MaxResultsCount = MaximumResultCount
            };
        }

        /// <summary>
        ///     Inserts the default commands.
        /// </summary>
        protected override void InsertDefaultCommands()
        {
            base.InsertDefaultCommands();

            // Protect and unprotect are added after the base commands. Each one's enabled state
            // comes from its EvaluateCanExecute handler and its action from its Executed handler.
            ReportCommand commandProtect = new ReportCommand(this, ImageProvider.GetImageSource(Images.SmallImage.ic_protect_16x16), TLanguage.GetString(4591));
            commandProtect.EvaluateCanExecute += OnCommandProtectCanExecute;
            commandProtect.Executed += OnCommandProtectExecuted;
            AddCommand(commandProtect);

            ReportCommand commandUnprotect = new ReportCommand(this, ImageProvider.GetImageSource(Images.SmallImage.ic_unprotect_16x16), TLanguage.GetString(4592));
            commandUnprotect.EvaluateCanExecute += OnCommandUnprotectCanExecute;
            commandUnprotect.Executed += OnCommandUnprotectExecuted;
            AddCommand(commandUnprotect);
        }

        /// <summary>
        ///     Inserts the default fields.
        /// </summary>
        protected override void InsertDefaultFields()
        {
            // ReportType is set before the base fields are inserted, so it is already in place
            // while the base method runs.
            ReportType = MetadataType.Lpr;
            base.InsertDefaultFields();

            // Insert fields
            this.InsertField(LotName, false);
            this.InsertField(InventoryLocation, false);
            this.InsertField("LprRuleName", true);
            this.InsertField("IsManualEntry", true);
            this.InsertField("IsHit", false);
            this.InsertField(PermitCategoryId, false);
            this.InsertField(PermitCategoryName, false);
            this.InsertField("LprTimestampUtcImported", false);

            // Hide the LprTireImage
            IField tireImage = this.GetField("LprTireImage");
            // GetField may return null when no LprTireImage field exists, in which case nothing is
            // hidden.
            if (tireImage != null)
            {
                tireImage.IsVisible = false;
            }

            // Rows are ordered by event timestamp, oldest first.
            Result.SortDescriptions.Add(new SortDescription("EventTimestamp", ListSortDirection.Ascending));
        }

        /// <summary>
        ///     Merges the query results with the data already received.
        /// </summary>
        /// <param name="e">Query results.</param>
        protected override void MergeQueryResult(ReportQueryResultReceivedEventArgs e)
        {
            AutoVuDataSet dataset = (AutoVuDataSet)e.Result;
            // In full mode every chunk of reads is merged into Result, and the dataset table is
            // disposed once merged. TotalCount stays null because the row count is what matters in
            // this mode.
            if (!IsReportCountOnly)
            {
                TotalCount = null;
                if (dataset.Reads != null)
                {
                    Result.MergeResult(dataset.Reads);
                    dataset.Reads.Dispose();
                }
            }
            else
            {
                // In count-only mode a statistics row carries a server count in column 0, and
                // counts from successive chunks are added together. For example, chunks reporting
                // 120 and then 30 give 150. A null cell adds nothing.
                if (dataset.Statistics != null && dataset.Statistics.Count > 0)
                {
                    DataRow row = dataset.Statistics.Rows[0];
                    if (!row.IsNull(0))
                    {
                        TotalCount = (TotalCount ?? 0) + (int)row[0];
                    }
                }
                else if (dataset.Reads != null)
                {
                    // Without statistics, the number of returned reads is counted instead.
                    TotalCount = (TotalCount ?? 0) + dataset.Reads.Count;
                    dataset.Reads.Dispose();
                }
                else
                {
                    // A chunk with neither statistics nor reads sets the count back to null,
                    // discarding any sum built up so far.
                    TotalCount = null;
                }
            }
        }

      #endregion
    }

    /// <summary>
    /// Adds rule, custom field, metadata and hit criteria to the common LPR filter. Each starts
    /// null, and Execute skips any that stay null.
    /// </summary>
    [XmlRoot]
    public class LprReadsReportFilter : LprReportFilter
    {
        #region Properties

        /// <summary>
        ///     List of rules to report on.
        /// </summary>
        [XmlElement(IsNullable = true)]
        [ReportFilter(915, false, typeof(EntityFilter), new object[] {typeof(EntityBrowserFlatView), EntityType.Permit, EntityType.PermitRestriction, EntityType.OvertimeRule, EntityType.Hotlist, WarningMode.All})]
        public EntityCriteria Rules { get; set; }

        /// <summary>
        ///     Custom field values to filter on.
        /// </summary>
        [XmlElement(IsNullable = true)]
        [ReportFilter(1823, false, typeof(CustomFieldFilter), new object[] {EntityType.Patroller, EntityType.LprUnit})]
        public CustomFieldCriteria CustomFields { get; set; }

        /// <summary>
        ///     List of annotation fields to filter.
        /// </summary>
        [XmlElement(IsNullable = true)]
        [ReportFilter(3594, false, typeof(MetadataFilter), new object[] {MetadataType.Lpr})]
        public MetadataCriteria Metadata { get; set; }

        /// <summary>
        ///     Criterion to filter IsHit
        /// </summary>
        [XmlElement(IsNullable = true)]
        [ReportFilter(10908, false, typeof(IsHitCriterionFilter), new object[] { })]
        public BooleanCriteria IsHitCriterion { get; set; }

        #endregion
    }

    /// <summary>
    /// Limits entity browsing to patrollers only, with single selection and no check boxes.
    /// </summary>
    internal sealed class PatrollerFilterConfig : EntityFilterConfig
    {
        public override IEntityTypeCollection EntityTypes => new EntityTypeCollection { { EntityType.Patroller } };
        public override bool IsCheckable => false;
        public override IList<EntityType> SelectableEntityTypes => new List<EntityType> { EntityType.Patroller };
        public override System.Windows.Controls.SelectionMode SelectionMode => System.Windows.Controls.SelectionMode.Single;
    }

    [XmlRoot]
    public class LprReportFilter : AutoVuReportFilter
    {
        #region Constructors

        /// <summary>
        /// Only Patrollers and EventTime are created up front, matching their non-nullable XML
        /// elements. Every other criterion stays null until set.
        /// </summary>
        public LprReportFilter()
        {
            Patrollers = new EntityCriteria();
            EventTime = new DateTimeCriteria();
        }

        #endregion

        #region Properties

        /// <summary>
        ///     Get or sets the patrollers criteria (patroller list and options).
        /// </summary>
        [XmlElement(IsNullable = false)]
        [DefaultFilter]
        [ReportFields("SourceEntityGuid")]
        [ReportFilter(4691, true, typeof(Lantedor.Platform.Windows.Controls.Filters.EntityFilter), new object[]
        {
            typeof(PatrollerLprUnitFilterConfig)
        })]
        public Lantedor.Platform.Windows.Controls.Filters.EntityCriteria Patrollers { get; set; }


        /// <summary>
        /// Whether this range is absolute decides, in CreateReportQuery, if the query uses device
        /// time zones.
        /// </summary>
        [XmlElement(IsNullable = false)]
        [ReportFields("TimeRange")]
        [ReportFilter(914, true, typeof(DateTimeFilter), 2, new object[] { })]
        public DateTimeCriteria EventTime { get; set; }

        /// <summary>
        ///     Plate number
        /// </summary>
        [XmlElement(IsNullable = true)]
        [ReportFields("LprPlate")]
        [ReportFilter(4365, false, typeof(PlateFilter), new object[] { })]
        public PlateCriteria Plate { get; set; }

        /// <summary>
        ///     Criteria for users filtering
        /// </summary>
        [XmlElement(IsNullable = true)]
        [ReportFilter(150, false, typeof(EntityFilter), EntityType.User, EntityType.UserGroup, EntityFilter.Flags.AcceptEmptyGuid, WarningMode.All)]
        public EntityCriteria Users { get; set; }

        /// <summary>
        ///     Geographical regions to filter the reads.
        /// </summary>
        [XmlElement(IsNullable = true)]
        [ReportFilter(4548, false, typeof(RegionFilter), new object[] { })]
        public RegionCriteria Regions { get; set; }

        /// <summary>
        ///     Imported time of event (timestamp the event was uploaded).
        /// </summary>
        [XmlElement(IsNullable = true)]
        [ReportFilter(7639, false, typeof(DateTimeFilter), new object[] { WarningMode.All })]
        public DateTimeCriteria ImportedEventTime { get; set; }

        /// <summary>
        ///     Filter by the protected state (Read or Hit only)
        /// </summary>
        [XmlElement(IsNullable = true)]
        [ReportFilter(6914, false, typeof(IsProtectedCriterionFilter), new object[] { })]
        public BooleanCriteria IsProtectedCriterion { get; set; }

        #endregion
    }
}
