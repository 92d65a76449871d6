/*
 * Logs on and builds a workspace over Host that holds a ReportService and a
 * DirectoryActionService. It then runs six AutoVu reports in turn through Run and prints their
 * rows. The reports are an inventory comparison for one parking rule, the reads and the hits of
 * one day, one patroller's logins, reads and hits per zone, and reads within two drawn regions.
 * Run creates each report by id, lets the caller's lambda set its filter, runs it and waits up to
 * 30 seconds. A report that cannot be opened or does not end makes Main return 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using Lantedor.DirectoryServer;
using Lantedor.Epsilon.Common.Interfaces.Privileges;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Interfaces.LicensePlateManagement;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Synergis.Common.Interfaces.XmlBusinessObject;
using Lantedor.Synergis.Reporting;
using Lantedor.Synergis.Reporting.AutoVu;
using Lantedor.Synergis.Reporting.AutoVu.Filters;
using Lantedor.Synergis.Reporting.AutoVu.PatternAnalysis;
using Lantedor.Workspace.Services;

namespace Lantedor.Examples.ReportingAutoVu
{
    /// <summary>
    /// Usage: ReportingAutoVuExample [user] [password]  (defaults: admin, admin)
    /// </summary>
    static class Program
    {
        /// <summary>
        /// These are the type ids handed to CreateReport, one for each report run below.
        /// </summary>
        static readonly Guid InventoryReportId = new Guid("{E20964CC-2C6C-41b2-AC36-687310683EDB}");
        static readonly Guid ReadsReportId = new Guid("{D3C3DC0B-7766-4491-A7E4-0AC66EBE0392}");
        static readonly Guid HitsReportId = new Guid("{B85FD1F1-80F4-4b75-9490-158D6C1B0E6B}");
        static readonly Guid LoginsPerPatrollerReportId = new Guid("{8B07CD10-11DB-45b5-BF00-8687E2397DF5}");
        static readonly Guid ReadsHitsPerZoneReportId = new Guid("{35225AB3-50AF-45c6-96AD-420F55E1DAAB}");
        static readonly Guid MultiRegionReadReportId = new Guid("{5B60869B-0125-4911-9760-DE387647B712}");
        static readonly Guid Patroller = new Guid("6f1c2b5e-0c1d-4c57-9a33-0d9b3e0a0100");
        static readonly Guid LotP1 = new Guid("6f1c2b5e-0c1d-4c57-9a33-0d9b3e0a0121");

        static int Main(string[] args)
        {
            // The arguments are positional: the first is the user and the second the password, and
            // each defaults to admin when missing.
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
            // The service is built over the workspace before being added to host.Services, from
            // where the workspace serves it.
            var reports = new ReportService(workspace);
            host.Services.Add(reports);
            host.Services.Add(new DirectoryActionService(client.Directory));

            // One calendar day, from midnight to 23:59:59; it is shared by the five reports
            // filtered by time.
            var day = new DateTimeCriteria(new DateTime(2026, 1, 5), new DateTime(2026, 1, 5, 23, 59, 59));

            ReportBase report = Run(reports, InventoryReportId, filters =>
            {
                var filter = (InventoryReportFilter)filters;
                filter.Source.MlpiRule = LotP1;
                // A specific source is compared through rule LotP1: its inventory 2 against
                // inventory 1.
                filter.Source.SourceType = InventorySourceType.Specific;
                filter.Source.Inventory = 2;
                filter.Comparison = new InventoryComparisonCriteria(1);
                // All four actions are listed, so every kind of change and the unchanged plates
                // appear as rows.
                filter.Comparison.Actions.AddRange(new[] { MlpiAction.Added, MlpiAction.Removed, MlpiAction.Moved, MlpiAction.NoAction });
            });
            if (report == null)
            {
                return 1;
            }
            foreach (DataRow row in report.Result.Data.Rows)
            {
                // A row with no action prints "-" instead of failing on the enum cast.
                string action = row["Action"] is DBNull ? "-" : ((MlpiAction)Convert.ToInt32(row["Action"])).ToString();
                Console.WriteLine("  {0,-8} inventory {1}  {2,-8} {3} {4}  by {5}", row["LprPlate"], row["InventoryIndex"], action, row["MlpiZoneName"], row["MlpiRowName"], row["PatrollerName"]);
            }
            // The totals are read from the footer's first row, so the footer must hold at least
            // one row.
            DataRow footer = report.Result.FooterData.Rows[0];
            Console.WriteLine("Added {0}, removed {1}, moved {2}", footer["FooterTotalAdded"], footer["FooterTotalRemoved"], footer["FooterTotalMoved"]);

            report = Run(reports, ReadsReportId, filters => ((LprReadsReportFilter)filters).EventTime = day);
            if (report == null)
            {
                return 1;
            }
            foreach (DataRow row in report.Result.Data.Rows)
            {
                // The u format prints the timestamp in the sortable form "yyyy-MM-dd HH:mm:ssZ".
                Console.WriteLine("  {0,-8} {1:u}  {2}  {3}, by {4}", row["LprPlate"], row["EventTimestamp"], row["Address"], row["LprRuleName"], row["LprUnitName"]);
            }

            report = Run(reports, HitsReportId, filters => ((LprHitsReportFilter)filters).EventTime = day);
            if (report == null)
            {
                return 1;
            }
            foreach (DataRow row in report.Result.Data.Rows)
            {
                Console.WriteLine("  {0,-8} {1:u}  {2}, {3}", row["LprPlate"], row["EventTimestamp"], (Lantedor.Synergis.Reporting.AutoVu.Enumerations.HitType)Convert.ToInt32(row["LprHitType"]), row["LprRuleName"]);
            }

            report = Run(reports, LoginsPerPatrollerReportId, filters =>
            {
                var filter = (LoginsPerPatrollerReportFilter)filters;
                filter.Patroller = new EntityCriteria();
                // Only the one patroller is included, so only its logins are listed.
                filter.Patroller.IncludedEntities.Add(Patroller);
                filter.TimeRange = day;
            });
            if (report == null)
            {
                return 1;
            }
            foreach (DataRow row in report.Result.Data.Rows)
            {
                Console.WriteLine("  {0}: {1:u} to {2:u}", row["UserName"], row["LoginTime"], row["LogoutTime"]);
            }

            report = Run(reports, ReadsHitsPerZoneReportId, filters => ((ReadsHitsPerZoneReportFilter)filters).TimeRange = day);
            if (report == null)
            {
                return 1;
            }
            foreach (DataRow row in report.Result.Data.Rows)
            {
                Console.WriteLine("  {0}: {1} reads, {2} hits ({3} enforced)", row["ZoneName"], row["ReadCount"], row["HitCount"], row["EnforcedHitsCount"]);
            }

            report = Run(reports, MultiRegionReadReportId, filters =>
            {
                var filter = (MultiRegionReportFilter)filters;
                filter.EventTime = day;
                // Region takes longitude first, so -73.5673 is the longitude and 45.5017 the
                // latitude.
                filter.Regions.Regions.Add(new Region("Peel", -73.5673, 45.5017));
                filter.Regions.Regions.Add(new Region("Lot P1", -73.5690, 45.5025));
            });
            if (report == null)
            {
                return 1;
            }
            foreach (DataRow row in report.Result.Data.Rows)
            {
                Console.WriteLine("  {0,-8} {1:u}  ({2}, {3})", row["LprPlate"], row["EventTimestamp"], row["Latitude"], row["Longitude"]);
            }
            return 0;
        }

        /// <summary>
        /// Opens a report through the report service, sets its filters, runs it and prints its row count.
        /// </summary>
        static ReportBase Run(ReportService reports, Guid reportId, Action<ReportFilterBase> setFilters)
        {
            // A report id the service cannot open prints the id and yields null, which Main turns
            // into exit code 1.
            if (!reports.CreateReport(reportId))
            {
                Console.WriteLine("The report {0} cannot be opened.", reportId);
                return null;
            }
            // This assumes the report just created is the last one in the service's list.
            ReportBase report = reports.Reports.Last();
            setFilters(report.Filter);
            using (var completed = new ManualResetEventSlim())
            {
                // The handler is attached before Run, so a report that completes at once still
                // sets the event.
                report.Completed += (sender, e) => completed.Set();
                report.Run();
                // After 30 seconds without completion the report is given up as null.
                if (!completed.Wait(TimeSpan.FromSeconds(30)))
                {
                    Console.WriteLine("The report did not end.");
                    return null;
                }
            }
            Console.WriteLine(report.GetType().Name + ": " + report.Result.Data.Rows.Count + " rows");
            return report;
        }

        /// <summary>
        /// A region drawn on the map (the map engine's part): a square of about 100 m around a point.
        /// </summary>
        sealed class Region : IPolygon
        {
            readonly List<XmlCoordinate> m_points;

            public Region(string name, double longitude, double latitude)
            {
                Name = name;
                // The corners lie ±0.0006° from the point, so each side is 0.0012°. At latitude
                // 45.5 that is about 133 m north–south and, times cos 45.5° ≈ 0.70, about 94 m
                // east–west.
                const double half = 0.0006;
                // The corners start at the south-west and go counter-clockwise; XmlCoordinate is
                // given longitude, then latitude.
                m_points = new List<XmlCoordinate>
                {
                    new XmlCoordinate(longitude - half, latitude - half), new XmlCoordinate(longitude + half, latitude - half),
                    new XmlCoordinate(longitude + half, latitude + half), new XmlCoordinate(longitude - half, latitude + half)
                };
            }

            /// <summary>
            /// Each region gets a new id, and Clone copies it together with the same point list.
            /// </summary>
            public Guid UniqueId { get; } = Guid.NewGuid();

            public string Name { get; }

            public object Clone() => MemberwiseClone();

            public IEnumerator<XmlCoordinate> GetEnumerator() => m_points.GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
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
                // The privileges manager is a proxy over UserPrivileges, so each privilege check
                // asks the directory for the logged-on user.
                Privileges = MemberDispatchProxy.Create<IPrivilegesManager>(new UserPrivileges(client));
            }

            public Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy Proxy => m_client.Proxy;

            public ServiceCollection Services { get; } = new ServiceCollection();

            public IPrivilegesManager Privileges { get; }

            /// <summary>
            /// The host always reports itself initialized; the connection state follows the
            /// client's log-on.
            /// </summary>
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
                // Asks the directory whether the privilege is granted to the current user, with
                // Guid.Empty as the third argument.
                return m_client.Proxy.SecurityManager.IsPrivilegeGranted(privilege, m_client.Proxy.CurrentUserGuid, Guid.Empty);
            }
        }
    }
}
