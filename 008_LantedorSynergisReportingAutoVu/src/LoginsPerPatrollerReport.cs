/*
 * Defines the logins-per-patroller report: the filter picks a patroller, a time range and users,
 * Execute copies them into a LoginRecorderPerPatrollerQuery and starts it through the report
 * manager, and MergeQueryResult hands each returned login table to LoginsPerPatrollerReportResult.
 * Login, logout and event time fields get UTC-to-text converters here; other fields fall back to
 * the base report.
 */
namespace Lantedor.Synergis.Reporting.AutoVu
{
    using System;
    using Lantedor.LicensePlateManagement.DataSet.ReportQuery;
    using Lantedor.Platform.Resources;
    using Lantedor.Platform.Windows.Controls.Filters;
    using Lantedor.Sentinel.Common.DataSet;
    using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
    using Lantedor.Synergis.Common.Config.Enumerations;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
    using Lantedor.Synergis.Common.Interfaces.Reporting;
    using Lantedor.Synergis.Reporting.Filters;
    using Lantedor.Synergis.Windows.Data.Converters;
    using Lantedor.Synergis.Windows.Data.Fields;

    [DrillDown(EntityType.AutoVuPatroller)]
    [FeatureAvailability("64436af5-fefd-42f4-a618-9d6c8c564d99")]
    [ReportAttribute("{8B07CD10-11DB-45b5-BF00-8687E2397DF5}", 4642, "{789E8929-5211-47bc-B834-2F27513D332C}", Lantedor.Sentinel.Common.Enumerations.Images.SmallImage.LoginRecorder, Lantedor.LicensePlateManagement.Resources.Images.LargeImage.SA_LoginRecorder, 3655, 7054, TechnologyType.AutoVu)]
    [PrivilegeSecurity("{ca036ede-0384-4005-85f1-3e80a8e4e73f}")]
    [ReportPageLayout(PageLayout.Portrait)]
    [ExportFullReport(true)]
    public class LoginsPerPatrollerReport : AutoVuReport
    {
        /// <summary>
        /// Returns null for any other name, which CreateField turns into a fall-back to the base
        /// report's fields. Each field built here uses one converter instance for both display and
        /// print.
        /// </summary>
        public static Field BuildField(Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, string fieldName)
        {
            Field field = null;
            switch (fieldName)
            {
                case LoginTime:
                    {
                        field = new Field(LoginTime, typeof(DateTime), true, 4660);
                        field.DisplayValueConverter = field.PrintValueConverter = new UtcTimeToStringConverter(workspace, LoginTime);
                        break;
                    }

                case LogoutTime:
                    {
                        field = new Field(LogoutTime, typeof(DateTime), true, 4661);
                        field.DisplayValueConverter = field.PrintValueConverter = new UtcTimeToStringConverter(workspace, LogoutTime);
                        break;
                    }

                case "EventTimestamp":
                {
                    field = new Field("EventTimestamp", typeof(DateTime), true, 1821);
                    field.DisplayValueConverter = field.PrintValueConverter = new UtcTimeToStringConverter(workspace, "EventTimestamp", false);
                    break;
                }
            }

            return field;
        }

        public override IField CreateField(string fieldName)
        {
            var field = BuildField(Workspace, fieldName);
            return field ?? base.CreateField(fieldName);
        }

        public override void Execute()
        {
            // Base setup runs first; the filter's criteria are then copied onto the query before
            // it is sent.
            base.Execute();

            LoginsPerPatrollerReportFilter filter = Filter as LoginsPerPatrollerReportFilter;
            var query = ReportQuery as LoginRecorderPerPatrollerQuery;

            AddEntityToQuery(filter.Patroller, query);
            if (filter.Patroller != null)
            {
                // We only support one patroller, no support for multi-patroller yet so we use 0 index.
                query.PatrollerId = filter.Patroller.IncludedEntities[0];
            }

            if (filter.TimeRange != null)
            {
                query.TimeRange = FlattenTime(filter.TimeRange);
            }

            // Each selected user or group is added with its entity type; GUIDs that don't resolve
            // to an entity are skipped.
            if (filter.Users != null)
            {
                foreach (var userGuid in filter.Users.IncludedEntities)
                {
                    var entity = Proxy.EntityManager.GetEntity<IBOEntity>(userGuid);

                    if (entity != null)
                    {
                        query.AddEntityToQuery(userGuid, entity.Type);
                    }
                }
            }

            // The cookie returned for the started query is kept on the report.
            Cookie = Proxy.ReportManager.BeginReportQuery(query, Timeout);
        }

        protected override ReportFilterBase CreateReportFilter()
        {
            return new LoginsPerPatrollerReportFilter();
        }

        protected override ReportResultBase CreateReportResult()
        {
            return new LoginsPerPatrollerReportResult();
        }

        protected override IQuery CreateReportQuery()
        {
            var theFilter = Filter as LoginsPerPatrollerReportFilter;
            // Device time zones are used only when the current user's setting asks for them and
            // the filter has an absolute time range; otherwise the query is built with false.
            bool recorderLocalTimeQuery = Proxy.EntityManager.CurrentUser.QueryUsingDeviceTimeZones && theFilter != null && theFilter.TimeRange != null && theFilter.TimeRange.IsAbsolute;

            var result = new LoginRecorderPerPatrollerQuery(recorderLocalTimeQuery) {MaxResultsCount = MaximumResultCount};

            return result;
        }

        protected override void InsertDefaultFields()
        {
            // UserGuid is the one default field inserted with false; the other four pass true.
            InsertField("EventTimestamp", true);
            InsertField("UserGuid", false);
            InsertField("UserName", true);
            InsertField(LoginTime, true);
            InsertField(LogoutTime, true);
        }

        protected override void MergeQueryResult(ReportQueryResultReceivedEventArgs e)
        {
            var resultSet = (AutoVuDataSet)e.Result;
            // A result set without a login table is ignored.
            if (resultSet.LoginRecorderPerPatrollerReport == null)
            {
                return;
            }

            Result.MergeResult(resultSet.LoginRecorderPerPatrollerReport);

            // The typed table is disposed once its rows have been merged into the result.
            resultSet.LoginRecorderPerPatrollerReport.Dispose();
        }

        /// <summary>
        /// These names are also the ones LoginsPerPatrollerReportResult gives the login and logout
        /// columns, so fields and columns line up.
        /// </summary>
        public const string LoginTime = "LoginTime";
        public const string LogoutTime = "LogoutTime";
    }
}
