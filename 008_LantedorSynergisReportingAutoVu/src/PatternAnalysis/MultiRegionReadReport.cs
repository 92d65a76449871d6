/*
 * Runs one reads query per region polygon in the filter and keeps only the plates that were read
 * in every region. Each query's message id is the key of a QueryInfo that collects its result
 * tables as they arrive. When the last query completes, errors and timeouts are reported, rows
 * whose plate is missing from any region are removed, and the remaining tables are merged into the
 * result and then disposed. Execute must fill the map before results arrive, because
 * MergeQueryResult and the completion handler look queries up by message id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.LicensePlateManagement.Common;
using Lantedor.LicensePlateManagement.Common.Collections;
using Lantedor.LicensePlateManagement.Common.Enumerations;
using Lantedor.LicensePlateManagement.DataSet;
using Lantedor.LicensePlateManagement.DataSet.ReportQuery;
using Lantedor.LicensePlateManagement.DataSet.ReportQuery.Criteria;
using Lantedor.LicensePlateManagement.Resources.Images;
using Lantedor.Platform.Interfaces.LicensePlateManagement;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.DataSet;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Entities;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Common.Interfaces.XmlBusinessObject;
using Lantedor.Synergis.Reporting.AutoVu.Filters;
using Lantedor.Synergis.Reporting.Filters;
using Lantedor.Synergis.Reporting.Templates;
using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.Synergis.Windows.Data.Fields;
using FeatureAvailabilityAttribute = Lantedor.Synergis.Common.Enumerations.FeatureAvailabilityAttribute;
using SmallImage = Lantedor.Sentinel.Common.Enumerations.Images.SmallImage;

namespace Lantedor.Synergis.Reporting.AutoVu.PatternAnalysis
{
    /// <summary>
    /// Multi region report implementation. This report allows to return results by region.
    /// </summary>
    [PrivilegeSecurity("{569744F6-2197-41C6-A051-E847BA3E34FB}")]
    [Report("{5B60869B-0125-4911-9760-DE387647B712}", 10571, "{789E8929-5211-47bc-B834-2F27513D332C}", SmallImage.ic_lpr_reads_16x16,
        LargeImage.ic_lpr_reads_32x32, 3689, 10572, TechnologyType.AutoVu)]
    [ReportPageLayout(PageLayout.LandscapeLetter)]
    [FeatureAvailability("64436af5-fefd-42f4-a618-9d6c8c564d99")]
    public sealed class MultiRegionReadReport : AutoVuReport
    {
        /// <summary>
        /// Maps each query message id to the completion state, completion arguments and result
        /// tables of one region's query. Execute clears and refills it on every run.
        /// </summary>
        private readonly Dictionary<int, QueryInfo<AutoVuDataSet.ReadsDataTable>> m_cookies = new Dictionary<int, QueryInfo<AutoVuDataSet.ReadsDataTable>>();

        /// <summary>
        /// Do not load images because of the memory overhead to view reads that have images.
        /// </summary>
        protected override bool SupportsImages => false;

        /// <summary>
        /// View by region results
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnProxyReportQueryCompleted(object sender, ReportQueryCompletedEventArgs e)
        {
            // Ignores completions for queries this report did not start, such as those from an
            // earlier run.
            if (!m_cookies.ContainsKey(e.MessageId))
            {
                return;
            }

            m_cookies[e.MessageId].Completed = true;
            m_cookies[e.MessageId].Arguments = e;


            // Each region completes separately, so nothing is merged until every entry in the map
            // is marked completed.
            if (!JobCompleted(m_cookies))
            {
                return;
            }

            if (HasError(m_cookies.Values, out var error, out var errorSeverity, out var timeout, out var sub))
            {
                ThrowError(new ReportQueryError(errorSeverity, error, string.Empty, sub));
            }

            // A timeout in any region is handled after the error has been raised.
            if (timeout)
            {
                OnTimeout();
            }

            try
            {
                // If region A read plates {X, Y} and region B read {Y, Z}, the intersection is
                // {Y}, so only reads of Y stay in the result.
                var intersection = GetIntersection(m_cookies.Values);

                PruneData(m_cookies.Values, intersection);

                foreach (var table in m_cookies.Values.SelectMany(c => c.Tables))
                {
                    Result.MergeResult(table);
                }

                // Runs after merging, since MergeResult copies the rows out of these tables first.
                DisposeQueries(m_cookies.Values);
            }
            finally
            {
                // Raised in finally so the report still completes if pruning or merging throws.
                OnCompleted(new ReportCompletedEventArg(e));
            }
        }

        private static void DisposeQueries(IEnumerable<QueryInfo<AutoVuDataSet.ReadsDataTable>> cookies)
        {
            foreach (var table in cookies.SelectMany(c => c.Tables))
            {
                table.Dispose();
            }
        }

        /// <summary>
        /// The first region's plate set seeds the result and each later set narrows it, so a plate
        /// survives only if it appears in every region's tables.
        /// </summary>
        private static HashSet<string> GetIntersection(IEnumerable<QueryInfo<AutoVuDataSet.ReadsDataTable>> cookies)
        {
            HashSet<string> intersection = null;

            foreach (var cookie in cookies)
            {
                HashSet<string> plate = new HashSet<string>();
                foreach (var table in cookie.Tables)
                {
                    foreach (AutoVuDataSet.ReadsRow row in table.Rows)
                    {
                        plate.Add(row.Plate);
                    }
                }

                if (intersection == null)
                {
                    intersection = plate;
                }
                else
                {
                    intersection.IntersectWith(plate);
                }
            }

            return intersection;
        }

        /// <summary>
        /// Scans every query and every sub-result and keeps the error whose severity compares
        /// lowest, starting from Success. Only a severity ordered below the current one replaces
        /// the error and its sub-results. The timeout flag is set if any failing query or
        /// sub-result timed out, even when that one is not the error that gets reported.
        /// </summary>
        private static bool HasError(IEnumerable<QueryInfo<AutoVuDataSet.ReadsDataTable>> values, out ReportError reportError,
                                     out Severity severity, out bool timedOut,
                                     out List<SubReportQueryResult> subReportQueryResult)
        {
            reportError = ReportError.None;
            severity = Severity.Success;

            timedOut = false;

            subReportQueryResult = new List<SubReportQueryResult>();

            bool hasError = false;

            foreach (var value in values)
            {
                // A failed query reports all of its sub-results. A successful query is searched
                // for its single worst failing sub-result.
                if (!value.Arguments.Successful || value.Arguments.Error != ReportError.None)
                {
                    hasError = true;

                    timedOut |= value.Arguments.Error == ReportError.TimeOut;

                    if (value.Arguments.ErrorSeverity < severity)
                    {
                        reportError = value.Arguments.Error;
                        severity = value.Arguments.ErrorSeverity;
                        subReportQueryResult.Clear();
                        subReportQueryResult.AddRange(value.Arguments.SubResults);
                    }
                }
                else
                {
                    foreach (SubReportQueryResult result in value.Arguments.SubResults)
                    {
                        if (result.Error != ReportError.None)
                        {
                            hasError = true;

                            timedOut |= result.Error == ReportError.TimeOut;
                            if (result.ErrorSeverity < severity)
                            {
                                reportError = result.Error;
                                severity = result.ErrorSeverity;
                                subReportQueryResult.Clear();
                                subReportQueryResult.Add(result);
                            }
                        }
                    }
                }
            }

            return hasError;
        }

        private static bool JobCompleted(Dictionary<int, QueryInfo<AutoVuDataSet.ReadsDataTable>> cookies)
        {
            // True for an empty map as well, since All holds when there are no values.
            return cookies.Values.All(v => v.Completed);
        }

        public override void Cancel()
        {
            // Every region query started by Execute is cancelled by its message id before base
            // cancellation runs.
            foreach (var cookie in m_cookies.Keys)
            {
                Proxy.ReportManager.CancelQuery(cookie);
            }

            base.Cancel();
        }

        public static IField BuildField(IWorkspace workspace, string fieldName)
        {
            switch (fieldName)
            {
                // The import timestamp gets a DateTime field that prints UTC values through a
                // converter. Every other name goes to AutoVuReport.BuildField, and the cast gives
                // null when that result is not a Field.
                case "LprTimestampUtcImported":
                    var datatemplateTo = new GenericReportingDataTemplate<DateTimeTemplateCtl>(workspace, fieldName);
                    return new Field(fieldName, typeof(DateTime), true, 7639,
                                     datatemplateTo)
                    {
                        PrintValueConverter = new UtcTimeToStringConverter(workspace, fieldName)
                    };
                default:
                    return AutoVuReport.BuildField(workspace, fieldName) as Field;
            }
        }

        public override IField CreateField(string fieldName)
        {
            // Falls back to the base implementation when BuildField gives no field.
            return BuildField(Workspace, fieldName) ?? base.CreateField(fieldName);
        }


        public override void Execute()
        {
            base.Execute();

            var filter = Filter as MultiRegionReportFilter;

            m_cookies.Clear();
            foreach (var polygon in filter!.Regions.Regions)
            {
                // Each region gets its own query that holds a clone of its polygon rather than the
                // filter's instance.
                var query = BuildRegionQuery(filter, (IPolygon)polygon.Clone());
                // The returned message id becomes the key that completion and merge events are
                // matched against.
                m_cookies.Add(Proxy.ReportManager.BeginReportQuery(query, Timeout), new QueryInfo<AutoVuDataSet.ReadsDataTable>());
            }
        }

        protected override ReportFilterBase CreateReportFilter()
        {
            return new MultiRegionReportFilter();
        }

        protected override IQuery CreateReportQuery()
        {
            var filter = Filter as MultiRegionReportFilter;

            // Device time zones are used only when the current user asks for them and the filter's
            // event time range is absolute.
            var query = new ReadsReportQuery(Proxy.EntityManager.CurrentUser.QueryUsingDeviceTimeZones &&
                                             filter is { EventTime.IsAbsolute: true });
            query.MaxResultsCount = MaximumResultCount;
            query.MaxResultsCount = CriticalMaximumResultCount;
            return query;
        }

        protected override ReportResultBase CreateReportResult()
        {
            return new MultiRegionReadsReportResult();
        }

        protected override void InsertDefaultCommands()
        {
            base.InsertDefaultCommands();

            // Protect Command

            var protectCommand = new ReportCommand(this, ImageProvider.GetImageSource(SmallImage.ic_protect_16x16), TLanguage.GetString(4591));

            // Protect and unprotect commands are wired to the same kind of can-execute and
            // executed handlers, so each command decides per selection whether it applies.
            protectCommand.EvaluateCanExecute += OnCommandProtectCanExecute;
            protectCommand.Executed += OnCommandProtectExecuted;

            AddCommand(protectCommand);

            // Unprotect Command

            var unprotectCommand = new ReportCommand(this, ImageProvider.GetImageSource(SmallImage.ic_unprotect_16x16), TLanguage.GetString(4592));

            unprotectCommand.EvaluateCanExecute += OnCommandUnprotectCanExecute;
            unprotectCommand.Executed += OnCommandUnprotectExecuted;

            AddCommand(unprotectCommand);
        }

        /// <summary>
        /// Insert default fields
        /// </summary>
        protected override void InsertDefaultFields()
        {
            // Fields are inserted in the order they are listed, and the default sort by plate is
            // added last.
            ReportType = MetadataType.License;
            InsertField("LprPlate", true);
            InsertField("LprPlateState", false);
            InsertField("Address", true);
            InsertField("Latitude", false);
            InsertField("Longitude", false);
            InsertField("PatrollerName", true);
            InsertField("LprUnitName", true);
            InsertField("LprCameraDeviceName", false);
            InsertField("UserName", true);
            InsertField("EventTimestamp", true);
            InsertField(IsProtected, false);
            InsertField("ProtectionExpiration", false);

            InsertMetadataFields();

            // Hidden columns
            InsertField("PatrollerGuid");
            InsertField("LprUnitGuid");
            AddCorrespondingCustomFields(EntityType.LPRPatroller);
            AddCorrespondingCustomFields(EntityType.LPRVehicle);
            AddCorrespondingCustomFields(EntityType.LPRUnit);
            InsertField(LotName, false);
            InsertField(InventoryLocation, false);

            InsertField("LprRuleName", true);
            InsertField("IsManualEntry", true);
            InsertField(PermitCategoryName, false);
            InsertField("LprTimestampUtcImported", false);
            InsertField("IsEditedRead", false);
            InsertField("IsHit", false);

            // Sorting by plate keeps the reads of one plate from different regions next to each
            // other.
            Result.SortDescriptions.Add(new SortDescription("LprPlate", ListSortDirection.Ascending));
        }


        protected override void MergeQueryResult(ReportQueryResultReceivedEventArgs e)
        {
            // Each partial result adds its reads table to the list of its query. The indexer
            // throws if the message id is not in the map, and VerifyCookie reports exactly those
            // ids.
            var result = (AutoVuDataSet)e.Result;
            if (result.Reads != null)
            {
                m_cookies[e.MessageId].Tables.Add(result.Reads);
            }
        }
        protected override bool VerifyCookie(int cookie)
        {
            return m_cookies.ContainsKey(cookie);
        }

        private static void PruneData(IEnumerable<QueryInfo<AutoVuDataSet.ReadsDataTable>> cookies, ICollection<string> intersection)
        {
            foreach (var dataTable in cookies.SelectMany(c => c.Tables))
            {
                // Walking backwards keeps the remaining indexes valid while rows are deleted.
                for (var i = dataTable.Rows.Count - 1; i >= 0; i--)
                {
                    var row = (AutoVuDataSet.ReadsRow)dataTable.Rows[i];
                    if (!intersection.Contains(row.Plate))
                    {
                        dataTable.Rows[i].Delete();
                    }
                }

                // Commits the deletions so rows marked deleted are removed before the table is
                // merged.
                dataTable.AcceptChanges();
            }
        }

        private ReadsReportQuery BuildRegionQuery(MultiRegionReportFilter filter, IPolygon regionPolygon)
        {
            // Starts from the shared query settings and then applies the filter criteria that do
            // not depend on the region.
            var query = (ReadsReportQuery)CreateReportQuery();
            query.QueryMode = QueryMode;
            query.GetOnlyTotalCount = IsReportCountOnly;
            query.UserToImpersonate = UserToImpersonate;
            query.MaxResultsCount = CriticalMaximumResultCount;

            // Filter on Patrollers
            if (filter.Patrollers != null)
            {
                // Criteria that need expansion are passed to the query as included and excluded
                // sets. Otherwise each entity is resolved, and keys that resolve to no entity are
                // skipped.
                if (filter.Patrollers.RequiresExpansion)
                {
                    query.SetExpansion(filter.Patrollers.IncludedEntities, filter.Patrollers.ExcludedEntities);
                }
                else
                {
                    foreach (var key in filter.Patrollers.IncludedEntities)
                    {
                        var patroller = Proxy.EntityManager.GetEntity<IBOEntity>(key);
                        if (patroller != null)
                        {
                            query.AddEntityToQuery(key, patroller.Type);
                        }
                    }
                }
            }

            if (filter.EventTime != null)
            {
                query.TimeRange = FlattenTime(filter.EventTime);
            }

            if (filter.IsProtectedCriterion != null)
            {
                query.IsProtectedCriterion = new FilterByIsProtectedCriterion { IsProtected = filter.IsProtectedCriterion.Value };
            }

            if (filter.Plate != null)
            {
                query.Plates.Add(filter.Plate.Plate);
                query.PartialMatchPlates = filter.Plate.IsPartial;
            }

            // Images are never requested, which matches SupportsImages being false.
            query.RetrieveImagesOptions = RetrieveImagesOptions.None;
            // Limits this query to the single region it was built for.
            query.Locations = new PolygonCollection { regionPolygon };
            return query;
        }
    }

    /// <summary>
    /// Merges rows one at a time so that a row which violates a constraint of Data, such as a
    /// duplicate key, is skipped and the rows after it are still imported. The merging flag is
    /// cleared and the view invalidated in finally, even if an import throws another exception.
    /// </summary>
    public class MultiRegionReadsReportResult : LprReadsReportResult
    {
        protected override void MergeRows(System.Data.DataTable dt)
        {
            try
            {
                m_isMergingRows = true;
                foreach (DataRow row in dt.Rows)
                {
                    try
                    {
                        Data.ImportRow(row);
                    }
                    catch (ConstraintException)
                    {
                    }
                }
            }
            finally
            {
                m_isMergingRows = false;
                InvalidateDataView();
            }
        }
    }
}
