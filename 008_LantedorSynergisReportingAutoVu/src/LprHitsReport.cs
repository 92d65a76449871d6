/*
 * Builds and runs the hit report and defines its filter. Execute turns each criterion set in
 * LprHitsReportFilter into part of a HitsReportQuery, then starts the query through the proxy's
 * report manager and keeps the returned cookie. Results come back through MergeQueryResult. In row
 * mode it merges hit rows into the LprHitsReportResult, and in count-only mode it adds up a
 * running TotalCount. Execute casts Filter and ReportQuery to the hit types, so both must be the
 * instances made by CreateReportFilter and CreateReportQuery. BuildField supplies the extra
 * timestamp and post-match fields that InsertDefaultFields names, and InsertDefaultCommands adds
 * the protect, unprotect and delete commands.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Xml.Serialization;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Interfaces.LicensePlateManagement;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Sentinel.Common.DataSet;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.AutoVu;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Common.Interfaces.XmlBusinessObject;
using Lantedor.Synergis.Reporting.AutoVu.Enumerations;
using Lantedor.Synergis.Reporting.AutoVu.Filters;
using Lantedor.Synergis.Reporting.AutoVu.LazyImageLoading.Factories;
using Lantedor.Synergis.Reporting.Filters;
using Lantedor.Synergis.Reporting.Templates;
using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.Synergis.Windows.Data.Fields;
using Images = Lantedor.Sentinel.Common.Enumerations.Images;

namespace Lantedor.Synergis.Reporting.AutoVu
{
    /// <summary>
    /// Registers the report with its identifiers, resource ids, icons and the LPR technology type.
    /// The DrillDown attributes let a row open its hit, its read or a camera.
    /// </summary>
    [ReportAttribute(
        "{B85FD1F1-80F4-4b75-9490-158D6C1B0E6B}",
        4445,
        "{789E8929-5211-47bc-B834-2F27513D332C}",
        Images.SmallImage.LprHits,
        Lantedor.LicensePlateManagement.Resources.Images.LargeImage.LprHits,
        3700,
        7049,
        TechnologyType.Lpr)]
    [FeatureAvailability("64436af5-fefd-42f4-a618-9d6c8c564d99")]
    [PrivilegeSecurity("{b046c1a8-2bea-4bb1-8502-b24b324815b2}")]
    [DrillDown(EntityType.LprHit)]
    [DrillDown(EntityType.LprRead)]
    [DrillDown(EntityType.Camera, 4)]
    [ExportFullReport(true)]
    public class LprHitsReport : AutoVuReport
    {
        /// <summary>
        /// Returns "True" is the report command to show the statistics report should be available.
        /// </summary>
        public override bool CanShowStatisticsReport
        {
            get { return true; }
        }

        /// <summary>
        /// There are images associated with this report.
        /// </summary>
        protected override bool SupportsImages
        {
            // When true, the base report handles images; the result class registers the image
            // columns for this report.
            get { return true; }
        }

        /// <summary>
        /// Dynamically generates a field depending on the field name. Returns "null" if the field cannot be generated.
        /// </summary>
        /// <param name="workspace">Workspace.</param>
        /// <param name="fieldName">Field name.</param>
        public static IField BuildField(IWorkspace workspace, string fieldName)
        {
            Field field;

            // Only four field names get a hit-specific definition. Every other name goes to
            // AutoVuReport.BuildField, whose result is cast with as, so a result that is not a
            // Field becomes null.
            switch (fieldName)
            {
                case "LprRead1Timestamp":
                    {
                        var template = new GenericReportingDataTemplate<DateTimeTemplateCtl>(workspace, fieldName);

                        // All three timestamp fields follow this pattern: a DateTime field shown
                        // through a date-time template and printed by UtcTimeToStringConverter for
                        // the same field name. Only the resource id passed to Field differs.
                        field = new Field(fieldName, typeof(DateTime), true, 9414, template)
                        {
                            PrintValueConverter = new UtcTimeToStringConverter(workspace, fieldName)
                        };
                        break;
                    }
                case "LprRead2Timestamp":
                    {
                        var template = new GenericReportingDataTemplate<DateTimeTemplateCtl>(workspace, fieldName);

                        field = new Field(fieldName, typeof(DateTime), true, 9415, template)
                        {
                            PrintValueConverter = new UtcTimeToStringConverter(workspace, fieldName)
                        };
                        break;
                    }
                case "LprTimestampUtcImported":
                    {
                        var template = new GenericReportingDataTemplate<DateTimeTemplateCtl>(workspace, fieldName);

                        field = new Field(fieldName, typeof(DateTime), true, 7639, template)
                        {
                            PrintValueConverter = new UtcTimeToStringConverter(workspace, fieldName)
                        };
                        break;
                    }
                case "IsPostMatched":
                    {
                        // A boolean field whose column LprHitsReportResult.MergeAssociatedColumns
                        // fills from each row's processed flags.
                        field = ReportHelper.BuildBooleanField("IsPostMatched", true, 201338100);
                        break;
                    }
                default:
                    {
                        // A null here makes CreateField fall back to the base report's field
                        // creation.
                        field = AutoVuReport.BuildField(workspace, fieldName) as Field;
                        break;
                    }
            }

            return field;
        }

        /// <summary>
        /// Virtual method called to generate dynamic fields. Base class update filter, query and result instance.
        /// </summary>
        /// <param name="fieldName">The name of the field entry.</param>
        public override IField CreateField(string fieldName)
        {
            // BuildField is static and takes the workspace explicitly. When it returns null, the
            // base report creates the field instead.
            return BuildField(Workspace, fieldName) ?? base.CreateField(fieldName);
        }

        /// <summary>
        /// Executes the report.
        /// </summary>
        public override void Execute()
        {
            base.Execute();

            // Both casts use as, so a filter or query of another type would arrive here as null.
            var filter = Filter as LprHitsReportFilter;
            var query = ReportQuery as Lantedor.LicensePlateManagement.DataSet.ReportQuery.HitsReportQuery;
            // Clearing the total before a new run makes count-only results start again from zero
            // instead of adding to the previous run's total.
            TotalCount = null;

            if (filter.Patrollers != null)
            {
                // A selection that needs expansion passes both its included and excluded entities
                // to the query. Otherwise only the included ids are resolved one by one and added
                // with their entity type.
                if (filter.Patrollers.RequiresExpansion)
                {
                    query.SetExpansion(filter.Patrollers.IncludedEntities, filter.Patrollers.ExcludedEntities);
                }
                else
                {

                    foreach (var entity in filter.Patrollers.IncludedEntities)
                    {
                        // An id the entity manager cannot resolve is skipped, so it simply drops
                        // out of the query.
                        var entityItem = Proxy.EntityManager.GetEntity<IBOEntity>(entity);

                        if (entityItem != null)
                        {
                            query.AddEntityToQuery(entity, entityItem.Type);
                        }
                    }
                }
            }

            if (filter.Rules != null)
            {
                // Rules use only the included entities. Each resolvable hotlist or rule id is
                // added with its type, the same way patrollers are added without expansion.
                foreach (var entity in filter.Rules.IncludedEntities)
                {
                    var entityItem = Proxy.EntityManager.GetEntity<IBOEntity>(entity);

                    if (entityItem != null)
                    {
                        query.AddEntityToQuery(entity, entityItem.Type);
                    }
                }
            }

            if (filter.EventTime != null)
            {
                query.TimeRange = FlattenTime(filter.EventTime);
            }

            if (filter.HitTypes != null)
            {
                if (filter.HitTypes.ItemsList != null)
                {
                    foreach (var item in filter.HitTypes.ItemsList)
                    {
                        // Each selected enum value is converted to the query's hit type. A value
                        // with no counterpart converts to null and is left out, so a selection
                        // with no convertible values adds nothing.
                        var newHitType = HitTypeConverter((HitType)item);

                        if (newHitType.HasValue)
                        {
                            query.HitTypes.Add(newHitType.Value);
                        }
                    }
                }
            }

            if (filter.ActionTakens != null)
            {
                if (filter.ActionTakens.ItemsList != null)
                {
                    foreach (var item in filter.ActionTakens.ItemsList)
                    {
                        // User actions follow the same pattern: values that convert to null are
                        // dropped, and the rest are added to the query.
                        var newUserAction = HitUserActionConvert((HitUserAction)item);

                        if (newUserAction.HasValue)
                        {
                            query.UserActions.Add(newUserAction.Value);
                        }
                    }
                }
            }

            if (filter.Users != null)
            {
                // Users is not declared in LprHitsReportFilter, so it is inherited from the base
                // filter. Its ids take the same resolve-and-add path as rules.
                foreach (var entity in filter.Users.IncludedEntities)
                {
                    var entityItem = Proxy.EntityManager.GetEntity<IBOEntity>(entity);

                    if (entityItem != null)
                    {
                        query.AddEntityToQuery(entity, entityItem.Type);
                    }
                }
            }

            if (filter.CustomFields != null)
            {
                // The selected custom field values are appended to the query's existing custom
                // field list.
                query.CustomFields.AddRange(filter.CustomFields.FilterValues);
            }

            if (filter.Plate != null)
            {
                // Only one plate is filtered. IsPartial switches the query to partial matching for
                // that plate.
                query.Plates.Add(filter.Plate.Plate);
                query.PartialMatchPlates = filter.Plate.IsPartial;
            }

            if (filter.Metadata != null)
            {
                // Metadata entries are split into two kinds. A key that matches a configured
                // metadata value with a non-empty custom field guid becomes a custom field filter
                // keyed by that guid. Any other non-empty entry becomes an annotation filter keyed
                // by its own name. For example, if Color maps to a guid, Color=Red goes to
                // CustomFieldFilters, while an unmapped Zone=A goes into this dictionary.
                var annotationFields = new Dictionary<string, string>();
                // If the system configuration, its settings or the metadata values are missing, no
                // entry is sorted. The annotation dictionary then stays empty, but it still
                // replaces AnnotationFieldFilters.
                var systemConfigurations = Proxy.EntityManager.SystemConfiguration;

                if (systemConfigurations != null)
                {
                    var licensePlateManagementSettings = Directory.Proxy.Helpers.LicensePlateManagementHelper.GetLicensePlateManagementSettings(systemConfigurations);
                    if (licensePlateManagementSettings != null
                        && licensePlateManagementSettings.ReportSettings != null)
                    {
                        if (licensePlateManagementSettings.ReportSettings.MetadataValues != null)
                        {
                            var metaDataValues = licensePlateManagementSettings.ReportSettings.MetadataValues;
                            if (query.CustomFieldFilters == null)
                            {
                                // Created only when absent, so any custom field filters already on
                                // the query are kept.
                                query.CustomFieldFilters = new Dictionary<Guid, string>();
                            }

                            foreach (var item in filter.Metadata.Values)
                            {
                                // Entries with an empty or null value count as unset and are
                                // skipped.
                                if (!string.IsNullOrEmpty(item.Value))
                                {
                                    var metadata = metaDataValues.Find(m => m.FieldName == item.Key);
                                    if (metadata != null && metadata.CustomFieldGuid != Guid.Empty)
                                    {
                                        query.CustomFieldFilters.Add(metadata.CustomFieldGuid, item.Value);
                                    }
                                    else
                                    {
                                        annotationFields.Add(item.Key, item.Value);
                                    }
                                }
                            }
                        }
                    }
                }

                query.AnnotationFieldFilters = annotationFields;
            }

            if (filter.RejectReasons != null)
            {
                query.RejectReasons = new Collection<string>(filter.RejectReasons.Value);
            }

            if (filter.AcceptReasons != null)
            {
                // The selected accept reasons reach the query through its MetaFields property.
                query.MetaFields = filter.AcceptReasons.AcceptReasons;
            }

            // An empty region list is treated like no region filter and leaves Locations
            // untouched.
            if (filter.Regions != null && filter.Regions.Regions.Count > 0)
            {
                query.Locations = filter.Regions.Regions;
            }

            if (filter.ImportedEventTime != null)
            {
                // The import time has its own range, filtered independently of the event time.
                query.ImportedTimeRange = FlattenTime(filter.ImportedEventTime);
            }

            if (filter.IsProtectedCriterion != null)
            {
                // The protection and post-match criteria are attached only when set. When unset,
                // no criterion is added to the query.
                query.IsProtectedCriterion = new Lantedor.LicensePlateManagement.DataSet.ReportQuery.Criteria.FilterByIsProtectedCriterion
                {
                    IsProtected = filter.IsProtectedCriterion.Value
                };
            }

            if (filter.IsPostMatchedCriterion != null)
            {
                query.IsPostMatchedCriterion = new Lantedor.LicensePlateManagement.DataSet.ReportQuery.Criteria.FilterByIsPostMatchedCriterion
                {
                    IsPostMatched = filter.IsPostMatchedCriterion.Value
                };
            }

            // The query does not request images. The report result instead receives an image
            // loader factory in CreateReportResult.
            query.RetrieveImagesOptions = Lantedor.LicensePlateManagement.DataSet.RetrieveImagesOptions.None;
            // Starts the query with the report's timeout. The cookie identifies this run, and
            // results arrive later through MergeQueryResult.
            Cookie = Proxy.ReportManager.BeginReportQuery(query, Timeout);
        }

        /// <summary>
        /// Creates an instance of the correct ReportFilter type to work with the report.
        /// </summary>
        protected override ReportFilterBase CreateReportFilter()
        {
            return new LprHitsReportFilter();
        }

        /// <summary>
        /// Creates an instance of the correct ReportQuery type to work with the report.
        /// </summary>
        protected override IQuery CreateReportQuery()
        {
            var filter = Filter as LprHitsReportFilter;
            // Device time zones are used only when the current user enables them and the
            // event-time criterion is absolute. A relative range, or a missing filter or event
            // time, passes false.
            return new Lantedor.LicensePlateManagement.DataSet.ReportQuery.HitsReportQuery(Proxy.EntityManager.CurrentUser.QueryUsingDeviceTimeZones &&
                                                                                          filter != null && filter.EventTime != null && filter.EventTime.IsAbsolute)
            {
                MaxResultsCount = MaximumResultCount
            };
        }

        /// <summary>
        /// Creates an instance of the correct ReportResult type to work with the report.
        /// </summary>
        protected override ReportResultBase CreateReportResult()
        {
            // The result gets an image loader factory created with the workspace and the name
            // HitRead, together with the report's fields.
            return new LprHitsReportResult(new HitsImageLoaderFactory(Workspace, "HitRead"), Fields);
        }

        /// <summary>
        /// Inserts default set of commands.
        /// </summary>
        protected override void InsertDefaultCommands()
        {
            // The base commands are kept. Protect, unprotect and delete-hit are added after them,
            // each wired to its own can-execute check and execute handler.
            base.InsertDefaultCommands();

            var commandProtect = new ReportCommand(
                                     this,
                                     ImageProvider.GetImageSource(Images.SmallImage.Protect_Small_16x16_32),
                                     TLanguage.GetString(4591));

            commandProtect.EvaluateCanExecute += OnCommandProtectCanExecute;
            commandProtect.Executed += OnCommandProtectExecuted;
            AddCommand(commandProtect);

            var commandUnProtect = new ReportCommand(
                                       this,
                                       ImageProvider.GetImageSource(Images.SmallImage.UnProtect_Small_16x16_32),
                                       TLanguage.GetString(4592));

            commandUnProtect.EvaluateCanExecute += OnCommandUnprotectCanExecute;
            commandUnProtect.Executed += OnCommandUnprotectExecuted;
            AddCommand(commandUnProtect);

            var commandDeleteHit = new ReportCommand(
                                       this,
                                       ImageProvider.GetImageSource(Images.SmallImage.Delete1),
                                       TLanguage.GetString(12823));

            commandDeleteHit.EvaluateCanExecute += OnCommandDeleteHitCanExecute;
            commandDeleteHit.Executed += OnCommandDeleteHitExecuted;
            AddCommand(commandDeleteHit);
        }

        /// <summary>
        /// Inserts default set of fields.
        /// </summary>
        protected override void InsertDefaultFields()
        {
            // Sets the same ultimate metadata type that the Metadata filter attribute in
            // LprHitsReportFilter names.
            ReportType = Lantedor.LicensePlateManagement.Common.Enumerations.MetadataType.ultimate;

            // The hit-specific fields are inserted before base.InsertDefaultFields runs. The
            // second argument is true for the first five fields and false for the rest.
            InsertField("LprRuleName", true);
            InsertField("LprHitTypeName", true);
            InsertField("LprRejectReason", true);
            InsertField("LprAcceptReason", true);
            InsertField("LprPlateState", true);
            InsertField("LprTimestampUtcImported", false);
            InsertField("LprRead1Timestamp", false);
            InsertField("LprRead2Timestamp", false);
            // LprHitsReportResult fills a column named InventoryLocation from the zone and lot of
            // the first read.
            InsertField(InventoryLocation, false);
            InsertField("IsPostMatched", false);

            base.InsertDefaultFields();

            // Sorts rows by event timestamp, oldest first, once the base fields are in place.
            Result.SortDescriptions.Add(new SortDescription("EventTimestamp", ListSortDirection.Ascending));
        }

        /// <summary>
        /// Merges the query result.
        /// </summary>
        /// <param name="e">The event args.</param>
        protected override void MergeQueryResult(ReportQueryResultReceivedEventArgs e)
        {
            // The payload is cast directly, so a result that is not an AutoVuDataSet throws here.
            var dataSet = (AutoVuDataSet)e.Result;

            //This is the initial result when we don't know the actual result yet, when total is set to -1
            if (!IsReportCountOnly)
            {
                //First time we need the rows, so we need to reset the total that we previously received to make sure it works
                //and so if the user asks to "count only", we are ready to accept new totals
                TotalCount = null;
                // Each hit table is merged into the result and then disposed. A payload without
                // hits changes nothing except that the total is cleared.
                if (dataSet.Hits != null)
                {
                    Result.MergeResult(dataSet.Hits);
                    dataSet.Hits.Dispose();
                }
            }
            else
            {
                if ((dataSet.Statistics != null) &&
                    (dataSet.Statistics.Count > 0))
                {
                    //We got a result that contains the total for the page or an intermediate result, we can return this to be shown in reports
                    DataRow row = dataSet.Statistics.Rows[0];
                    // The first column of the first statistics row carries a count. A null there
                    // leaves the total as it was. Counts from several messages add up: a null
                    // total plus 40 becomes 40, then plus 25 becomes 65.
                    if (!row.IsNull(0))
                    {
                        TotalCount = (TotalCount == null) ? 0 : TotalCount;
                        TotalCount += (int)row[0];
                    }
                }
                else
                {
                    //We don't have the count So we just accumulate the counts until we do (with images returned as nulles)
                    if (dataSet.Hits != null)
                    {
                        TotalCount = (TotalCount == null) ? 0 : TotalCount;
                        TotalCount += dataSet.Hits.Count;
                        dataSet.Hits.Dispose();
                    }
                    else
                    {
                        // With neither statistics nor hits, the total goes back to null and any
                        // counts gathered so far are discarded.
                        TotalCount = null;
                    }
                }
            }
        }
    }

    /// <summary>
    /// LPR report filter.
    /// </summary>
    [XmlRoot]
    public class LprHitsReportFilter : LprReportFilter
    {
        /// <summary>
        /// Accept reasons.
        /// </summary>
        [ReportFilter(7438, false, typeof(AcceptReasonFilter))]
        [XmlElementAttribute(IsNullable = true)]
        public AcceptReasonCriteria AcceptReasons { get; set; }

        /// <summary>
        /// Hit action taken by the user.
        /// </summary>
        [ReportFilter(4563, false, typeof(EnumerationFilter), typeof(HitUserAction))]
        [XmlElementAttribute(IsNullable = true)]
        public EnumCriteria<HitUserAction> ActionTakens { get; set; }

        /// <summary>
        /// Custom fields filtering.
        /// </summary>
        [ReportFilter(1823, false, typeof(CustomFieldFilter), EntityType.LprHit, EntityType.LprRead)]
        [XmlElementAttribute(IsNullable = true)]
        public CustomFieldCriteria CustomFields { get; set; }

        /// <summary>
        /// Hit type.
        /// </summary>
        [ReportFilter(4562, false, typeof(EnumerationFilter), typeof(HitType))]
        [XmlElementAttribute(IsNullable = true)]
        public EnumCriteria<HitType> HitTypes { get; set; }

        /// <summary>
        /// Filter by whether data was post matched or not.
        /// </summary>
        [ReportFilter(13094, false, typeof(IsPostMatchedCriterionFilter))]
        [XmlElementAttribute(IsNullable = true)]
        public BooleanCriteria IsPostMatchedCriterion { get; set; }

        /// <summary>
        /// Filter by metadata.
        /// </summary>
        [ReportFilter(3594, false, typeof(MetadataFilter), Lantedor.LicensePlateManagement.Common.Enumerations.MetadataType.ultimate)]
        [XmlElementAttribute(IsNullable = true)]
        public MetadataCriteria Metadata { get; set; }

        /// <summary>
        /// An error reason (i.e.: Hot list fail).
        /// </summary>
        [ReportFilter(4564, false, typeof(RejectReasonFilter), RejectReasonFilter.FilterDisplay.CheckBoxes, RejectReasonFilter.RejectLists.HotlistHit | RejectReasonFilter.RejectLists.OvertimeHit | RejectReasonFilter.RejectLists.PermitHit)]
        [XmlElementAttribute(IsNullable = true)]
        public GenericListFilterCriteria<string> RejectReasons { get; set; }

        /// <summary>
        /// Rule filtering.
        /// </summary>
        [ReportFilter(4239, false, typeof(EntityFilter), 1, typeof(EntityBrowserFlatView), EntityType.LprHotlist, EntityType.LprOvertimeRule, EntityType.LprPermitRule, EntityType.LprMlpiRule, WarningMode.None)]
        [XmlElementAttribute(IsNullable = true)]
        public EntityCriteria Rules { get; set; }

    }
}
