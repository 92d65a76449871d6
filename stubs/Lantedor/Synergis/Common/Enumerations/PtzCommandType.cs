// Stand-in for the framework's enumerations (the framework assembly is not here): the PTZ commands sent to a camera.
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum PtzCommandType
    {
        InvalidCommand = 0,
        PanTilt,
        Zoom,
        GoToPreset,
    }
}
