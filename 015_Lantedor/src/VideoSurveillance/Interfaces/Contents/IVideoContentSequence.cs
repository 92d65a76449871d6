using System;
using System.Windows.Media.Imaging;

namespace Lantedor.VideoSurveillance.Interfaces.Contents
{
    /// <summary>
    /// Interface for a video sequence
    /// </summary>
    public interface IVideoContentSequence
    {
        /// <summary>
        /// Gets or sets the guid of the choose source archive
        /// </summary>
        Guid ArchiveSourceGuid { get; set; }
        /// <summary>
        /// Gets or sets the explicit begin time of the video sequence
        /// </summary>
        DateTime BeginTime { get; set; }
        /// <summary>
        /// Gets the camera GUID
        /// If the camera is deleted, it will be System.Guid.Empty
        /// </summary>
        Guid CameraGuid { get; }
        /// <summary>
        /// Gets or sets the explicit end time of the video sequence
        /// </summary>
        DateTime EndTime { get; set; }
        /// <summary>
        /// Gets the ID of the content this sequence is built on
        /// </summary>
        Guid Id { get; }
        /// <summary>
        /// Gets or sets a flag indicating if the sequence time was overridden or not
        /// </summary>
        bool IsTimeValid { get; set; }
        /// <summary>
        /// Gets or sets the preview snaphshot thumbnail of the sequence
        /// </summary>
        BitmapSource PreviewSnaphshotThumbnail { get; set; }
        /// <summary>
        /// Gets the video profile
        /// </summary>
        string StreamId { get; }
    }
}
