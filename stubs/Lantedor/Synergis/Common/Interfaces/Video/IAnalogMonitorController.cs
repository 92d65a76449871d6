// Stand-in for the SDK's video contract (the framework assembly is not here): drives analog monitors of a video matrix.
namespace Lantedor.Synergis.Common.Interfaces.Video
{
    public interface IAnalogMonitorController
    {
    }
}
