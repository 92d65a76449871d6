// Stand-in for the framework's enumerations (the framework assembly is not here): what a stream session is for.
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum StreamingMode
    {
        Live,
        Playback,
        Export,
        Ptz,
        Unicast,
    }
}
