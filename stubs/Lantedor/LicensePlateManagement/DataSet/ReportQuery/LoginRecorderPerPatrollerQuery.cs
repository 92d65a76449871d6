// Stand-in for the LPR server's report queries (not available here): the log-ons and log-offs of the users of a
// patroller, filtered by time and users. The in-process directory answers it from its lprLogin elements (see LprData).
using System;
using System.Linq;
using System.Xml.Linq;
using Lantedor.DirectoryServer;
using Lantedor.Sentinel.Common.DataSet;

namespace Lantedor.LicensePlateManagement.DataSet.ReportQuery
{
    public class LoginRecorderPerPatrollerQuery : ReportQueryBase
    {
        public LoginRecorderPerPatrollerQuery(bool useDeviceTimeZones)
        {
            UseDeviceTimeZones = useDeviceTimeZones;
        }

        public bool UseDeviceTimeZones { get; }

        public Guid PatrollerId { get; set; }

        public override System.Data.DataSet Execute(InProcessDirectory directory)
        {
            var result = new AutoVuDataSet();
            LprData.EntityFilter entities = LprData.GetEntityFilter(directory, this);
            entities.Sources.Clear();
            foreach (XElement login in LprData.Logins(directory)
                .Where(l => (PatrollerId == Guid.Empty || LprData.GetGuid(l, "patroller") == PatrollerId)
                    && IsInRange(TimeRange, LprData.GetTime(l, "date"))
                    && entities.Matches(LprData.GetGuid(l, "user"), Guid.Empty, Guid.Empty, Guid.Empty))
                .Take(MaxResultsCount))
            {
                AutoVuDataSet.LoginRecorderPerPatrollerReportDataTable table = result.LoginRecorderPerPatrollerReport;
                AutoVuDataSet.LoginRecorderPerPatrollerReportRow row = table.NewLoginRecorderPerPatrollerReportRow();
                LprData.Set(row, table.PatrollerIdColumn, login, "patroller");
                LprData.Set(row, table.DateColumn, login, "date");
                LprData.Set(row, table.UserIdColumn, login, "user");
                LprData.Set(row, table.LoginColumn, login, "login");
                LprData.Set(row, table.LogoutColumn, login, "logout");
                table.AddLoginRecorderPerPatrollerReportRow(row);
            }
            return result;
        }
    }
}
