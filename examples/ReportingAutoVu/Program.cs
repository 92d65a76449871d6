using System;
using System.Data;
using System.Linq;
using System.Threading;
using Lantedor.DirectoryServer;
using Lantedor.Epsilon.Common.Interfaces.Privileges;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Reporting;
using Lantedor.Synergis.Reporting.AutoVu;
using Lantedor.Synergis.Reporting.AutoVu.Filters;
using Lantedor.Workspace.Services;

namespace Lantedor.Examples.ReportingAutoVu
{
    /// <summary>
    /// Usage: ReportingAutoVuExample [user] [password]  (defaults: admin, admin)
    /// </summary>
    static class Program
    {
        static readonly Guid InventoryReportId = new Guid("{E20964CC-2C6C-41b2-AC36-687310683EDB}");
        static readonly Guid LotP1 = new Guid("6f1c2b5e-0c1d-4c57-9a33-0d9b3e0a0121");

        static int Main(string[] args)
        {
            string user = args.Length > 0 ? args[0] : "admin";
            string password = args.Length > 1 ? args[1] : "admin";
            var client = new DirectoryClient(InProcessDirectory.Default);
            if (!client.LogOn(user, password))
            {
                Console.WriteLine("Log-on refused for " + user);
                return 1;
            }

            // The host's part: a workspace with the report and action services.
            var host = new Host(client);
            IWorkspace workspace = MemberDispatchProxy.Create<IWorkspace>(host);
            var reports = new ReportService(workspace);
            host.Services.Add(reports);
            host.Services.Add(new DirectoryActionService(client.Directory));

            if (!reports.CreateReport(InventoryReportId))
            {
                Console.WriteLine("The inventory report cannot be opened.");
                return 1;
            }
            ReportBase report = reports.Reports.Last();
            var filter = (InventoryReportFilter)report.Filter;
            filter.Source.MlpiRule = LotP1;
            filter.Source.SourceType = InventorySourceType.Specific;
            filter.Source.Inventory = 2;
            filter.Comparison = new InventoryComparisonCriteria(1);
            filter.Comparison.Actions.AddRange(new[] { MlpiAction.Added, MlpiAction.Removed, MlpiAction.Moved, MlpiAction.NoAction });

            using (var completed = new ManualResetEventSlim())
            {
                report.Completed += (sender, e) => completed.Set();
                report.Run();
                if (!completed.Wait(TimeSpan.FromSeconds(30)))
                {
                    Console.WriteLine("The report did not end.");
                    return 1;
                }
            }

            Console.WriteLine(report.GetType().Name + ": " + report.Result.Data.Rows.Count + " reads");
            foreach (DataRow row in report.Result.Data.Rows)
            {
                string action = row["Action"] is DBNull ? "-" : ((MlpiAction)Convert.ToInt32(row["Action"])).ToString();
                Console.WriteLine("  {0,-8} inventory {1}  {2,-8} {3} {4}  by {5}", row["LprPlate"], row["InventoryIndex"], action, row["MlpiZoneName"], row["MlpiRowName"], row["PatrollerName"]);
            }
            DataRow footer = report.Result.FooterData.Rows[0];
            Console.WriteLine("Added {0}, removed {1}, moved {2}", footer["FooterTotalAdded"], footer["FooterTotalRemoved"], footer["FooterTotalMoved"]);
            return 0;
        }

        /// <summary>
        /// The members of the workspace that the reports read.
        /// </summary>
        sealed class Host
        {
            readonly DirectoryClient m_client;

            public Host(DirectoryClient client)
            {
                m_client = client;
                Privileges = MemberDispatchProxy.Create<IPrivilegesManager>(new UserPrivileges(client));
            }

            public Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy Proxy => m_client.Proxy;

            public ServiceCollection Services { get; } = new ServiceCollection();

            public IPrivilegesManager Privileges { get; }

            public bool IsInitialized => true;

            public bool IsConnected => m_client.IsLoggedOn;
        }

        /// <summary>
        /// The privileges of the logged-on user, as the directory grants them.
        /// </summary>
        sealed class UserPrivileges
        {
            readonly DirectoryClient m_client;

            public UserPrivileges(DirectoryClient client)
            {
                m_client = client;
            }

            public bool HasPrivilege(Guid privilege)
            {
                return m_client.Proxy.SecurityManager.IsPrivilegeGranted(privilege, m_client.Proxy.CurrentUserGuid, Guid.Empty);
            }
        }
    }
}
