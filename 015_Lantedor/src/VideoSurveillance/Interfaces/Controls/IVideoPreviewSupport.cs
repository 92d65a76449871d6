namespace Lantedor.VideoSurveillance.Interfaces.Controls
{
    /// <summary>
    /// A view that can show the video preview of the entity it displays.
    /// </summary>
    public interface IVideoPreviewSupport
    {
        /// <summary>
        /// Gets or sets the preview control the view shows, or null for none.
        /// </summary>
        IEntityPreviewControl VideoPreviewControl { get; set; }
    }
}
