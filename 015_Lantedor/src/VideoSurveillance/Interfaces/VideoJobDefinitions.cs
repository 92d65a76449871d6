/*
 * Declares handler delegates for video export start, statistics and completion events; completion
 * handlers receive the export state and duration.
 */
using Lantedor.VideoSurveillance.Interfaces.Services;

namespace Lantedor.VideoSurveillance.Interfaces
{
   public delegate void ExportCompletedEventHandler(object sender, VideoExportCompletedEventArgs e);
   public delegate void ExportStartedEventHandler(object sender, VideoExportStartedEventArgs e);
   public delegate void ExportStatisticsReceivedEventHandler(object sender, VideoExportStatisticsReceivedEventArgs e);
}
