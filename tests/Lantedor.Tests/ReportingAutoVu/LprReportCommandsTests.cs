/*
 * Checks two behaviours of the LPR reports over the shared data from
 * LprReportsTests.CreateDirectory: the delete-hit command can execute on the rows of a Day5 hits
 * report, and a reads report whose settings require a reason builds no query when it is run
 * without one.
 */
using System.Data;
using System.Linq;
using Lantedor.Synergis.Reporting;
using Lantedor.Synergis.Reporting.AutoVu;
using Xunit;

namespace Lantedor.Tests.ReportingAutoVu
{
    /// <summary>
    /// The can-execute check of the hit commands and the reason a report is run for.
    /// </summary>
    public class LprReportCommandsTests
    {
        [Fact]
        public void DeleteHit_CanRunOnAHitOfAReadWithoutCamera()
        {
            LprTestDirectory directory = LprReportsTests.CreateDirectory();
            var report = new CommandedHitsReport();
            report.Initialize(directory.Workspace);
            ((LprHitsReportFilter)report.Filter).EventTime = LprReportsTests.Day5();
            LprTestDirectory.RunAndWait(report);

            var e = new ReportCommandCanExecuteEventArgs(report.Result.Data.Rows.Cast<DataRow>().ToList());
            report.CanDelete(e);

            Assert.True(e.CanExecute);
        }

        /// <summary>
        /// Exposes the protected can-execute handler of the delete command, passing the report
        /// itself as sender.
        /// </summary>
        sealed class CommandedHitsReport : LprHitsReport
        {
            public void CanDelete(ReportCommandCanExecuteEventArgs e) => OnCommandDeleteHitCanExecute(this, e);
        }

        [Fact]
        public void Run_WhenAReasonIsRequiredAndNoneIsGivenRunsNoQuery()
        {
            LprTestDirectory directory = LprReportsTests.CreateDirectory().WithLprSettings(
                "<LicensePlateManagement><ReportSettings RequireReason=\"true\" /></LicensePlateManagement>");
            var report = new LprReadsReport();
            report.Initialize(directory.Workspace);

            // Called directly, not through RunAndWait, and checked as soon as it returns.
            report.Run();

            Assert.Null(report.ReportQuery);
            Assert.False(report.IsRunning);
        }
    }
}
