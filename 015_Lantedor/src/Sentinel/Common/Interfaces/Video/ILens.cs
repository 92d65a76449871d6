namespace Lantedor.Sentinel.Common.Interfaces.Video
{
    /// <summary>
    /// The lens of a camera (for a fisheye lens, the one its video is dewarped with).
    /// </summary>
    public interface ILens
    {
    }
}
