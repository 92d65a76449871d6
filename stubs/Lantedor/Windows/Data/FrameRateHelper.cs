// Stand-in for the framework's WPF helpers (the framework assembly is not here): the frame rate that animations are
// allowed; the application sets it from its configuration, and 1 or less turns animations off.
namespace Lantedor.Windows.Data
{
    public static class FrameRateHelper
    {
        public static int? DesiredFrameRate { get; set; } = 60;
    }
}
