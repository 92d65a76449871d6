// Stand-in for the client's report service (the host hands it in; the host is not here): opens a report of the report
// types the loaded assemblies declare (see ReportsProvider): makes it and initializes it on the workspace; its page
// (not here) then shows its filters, runs it and shows its rows. Tells whether the user may run a report: the user has
// each privilege of the report's PrivilegeSecurity attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Lantedor.Epsilon.Common.Interfaces.Reporting;
using Lantedor.Synergis.Common.Enumerations;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace Lantedor.Synergis.Reporting
{
    public class ReportService : IReportService
    {
        readonly IWorkspace m_workspace;
        readonly List<ReportBase> m_reports = new List<ReportBase>();

        public ReportService(IWorkspace workspace)
        {
            m_workspace = workspace ?? throw new ArgumentNullException(nameof(workspace));
        }

        /// <summary>
        /// The reports opened, in order.
        /// </summary>
        public IReadOnlyList<ReportBase> Reports => m_reports;

        public bool CreateReport(Guid reportId)
        {
            Type type = ReportsProvider.GetReportType(reportId);
            if (type == null || !typeof(ReportBase).IsAssignableFrom(type) || !HasPrivilege(reportId))
            {
                return false;
            }
            var report = (ReportBase)Activator.CreateInstance(type);
            report.Initialize(m_workspace);
            m_reports.Add(report);
            return true;
        }

        public bool HasPrivilege(Guid reportId)
        {
            Type type = ReportsProvider.GetReportType(reportId);
            return type != null && m_workspace.Privileges != null && type.GetCustomAttributes<PrivilegeSecurityAttribute>(true)
                .SelectMany(a => a.RequiredPrivileges).All(privilege => m_workspace.Privileges.HasPrivilege(privilege));
        }

        /// <summary>
        /// Whether the user may run the report without the directory (offline): when the user is an administrator or has
        /// the report's privileges.
        /// </summary>
        public bool HasCustomSecurityClearance(Guid reportId)
        {
            return (m_workspace.Proxy != null && m_workspace.Proxy.IsAdministrator) || HasPrivilege(reportId);
        }
    }
}
