/*
 * Checks that the HealthMessage factories build diagnostic log items with the matching result and
 * details, and that GlobalArchiverEvents.OnFileClosed delivers its very arguments object to
 * FileClosed subscribers.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Lantedor.Archiver.Common;
using Lantedor.Archiver.Common.EventArgs;
using Lantedor.Archiver.Common.HeathMonitoring;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables.Actions.Diagnostic;
using Xunit;

namespace Lantedor.Tests.ArchiverCommon
{
    public class HealthAndEventsTests
    {
        [Fact]
        public void HealthMessage_BecomesADiagnosticLine_WithTheMatchingResult()
        {
            // Error maps to Failure and puts the exception text in the details. A warning with a
            // null exception gets empty details. NotVisible and Success both map to Neutral.
            DiagnosticLogItem error = HealthMessage.Error("Disk", "Write failed", new IOException("disk full"), Guid.NewGuid());
            DiagnosticLogItem warning = HealthMessage.Warning("Disk", "Slow", (Exception)null);
            DiagnosticLogItem hidden = HealthMessage.NotVisible("Disk", "Idle");

            Assert.Equal(Result.Failure, error.Result);
            Assert.Equal("Write failed", error.Message);
            Assert.Contains("disk full", error.Details);
            Assert.Equal(Result.Warning, warning.Result);
            Assert.Equal(string.Empty, warning.Details);
            Assert.Equal(Result.Neutral, hidden.Result);
            Assert.Equal(Result.Neutral, ((DiagnosticLogItem)HealthMessage.Success("Disk", "Ok")).Result);
        }

        [Fact]
        public void OnFileClosed_RaisesFileClosed_OnAnotherThread()
        {
            // The event is raised on another thread, so the test waits up to ten seconds on this
            // signal instead of checking right after the call.
            var raised = new ManualResetEventSlim();
            FileClosedEventArgs received = null;
            EventHandler<FileClosedEventArgs> handler = (sender, e) => { received = e; raised.Set(); };
            GlobalArchiverEvents.FileClosed += handler;
            try
            {
                var closed = new FileClosedEventArgs(7, 2, "x.g64");
                GlobalArchiverEvents.OnFileClosed(closed);

                Assert.True(raised.Wait(TimeSpan.FromSeconds(10)));
                Assert.Same(closed, received);
                Assert.Equal("{ FileNo='7'; Path='x.g64'; SourceNo='2' }", closed.ToString());
            }
            finally
            {
                // FileClosed is static, so the handler is removed even when an assertion fails,
                // keeping it from firing during later tests.
                GlobalArchiverEvents.FileClosed -= handler;
            }
        }
    }
}
