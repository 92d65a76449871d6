using Lantedor.Archiver.Common.EventArgs;
using Lantedor.Diagnostics.Logging;
using System;
using System.Threading;

namespace Lantedor.Archiver.Common
{
    /// <summary>
    /// Class used to publish archiver-related events to the rest of the application.
    /// This allows us to decouple archiver event publishers and consumers.
    /// </summary>
    public static class GlobalArchiverEvents
    {
        /// <summary>
        /// Fired when an archiver finishes writing an archive file.
        /// </summary>
        public static event EventHandler<FileClosedEventArgs> FileClosed;

        /// <summary>
        /// Fired when a file is deleted.
        /// </summary>
        public static event EventHandler<FileDeletedEventArgs> FileDeleted;

        private static ILogger Logger { get; } = Lantedor.Diagnostics.Logging.Core.LogManager.Instance.GetClassLogger(typeof(GlobalArchiverEvents));

        /// <summary>
        /// Fires the <see cref="FileClosed"/> event.
        /// </summary>
        /// <param name="e">Details of the closed file.</param>
        public static void OnFileClosed(FileClosedEventArgs e)
        {
            Logger.TraceInformation(new TraceEntry(nameof(OnFileClosed)) { DetailedMessage = e.ToString() });
            ThreadPool.QueueUserWorkItem(_ => FileClosed.RaiseWithExceptionHandling(null, e));
        }

        /// <summary>
        /// Fires the <see cref="FileDeleted"/> event.
        /// </summary>
        /// <param name="e">Details of the deleted file.</param>
        public static void OnFileDeleted(FileDeletedEventArgs e)
        {
            Logger.TraceInformation(new TraceEntry(nameof(OnFileDeleted)) { DetailedMessage = e.ToString() });
            ThreadPool.QueueUserWorkItem(_ => FileDeleted.RaiseWithExceptionHandling(null, e));
        }
    }
}
