/*
 * Declares handler delegates for video file conversion start, statistics and completion events,
 * each taking its Services event-arguments type.
 */
namespace Lantedor.VideoSurveillance.Interfaces
{
    public delegate void ConversionCompletedEventHandler(object sender, Services.ConversionCompletedEventArgs e);
    public delegate void ConversionStartedEventHandler(object sender, Services.ConversionStartedEventArgs e);
    public delegate void ConversionStatisticsReceivedEventHandler(object sender, Services.ConversionStatisticsReceivedEventArgs e);
}
