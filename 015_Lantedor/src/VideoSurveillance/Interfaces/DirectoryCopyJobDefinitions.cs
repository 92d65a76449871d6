/*
 * Declares handler delegates for directory copy start, progress statistics and completion events,
 * each typed to its matching event-arguments class.
 */
using Lantedor.VideoSurveillance.Interfaces.Services;

namespace Lantedor.VideoSurveillance.Interfaces
{
   public delegate void DirectoryCopyCompletedEventHandler(object sender, DirectoryCopyCompletedEventArgs e);
   public delegate void DirectoryCopyStartedEventHandler(object sender, DirectoryCopyStartedEventArgs e);
   public delegate void DirectoryCopyStatisticsReceivedEventHandler(object sender, DirectoryCopyStatisticsReceivedEventArgs e);
}
