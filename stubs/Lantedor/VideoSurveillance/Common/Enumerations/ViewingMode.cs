// Stand-in for the framework's enumeration (the framework assembly is not here): ViewingMode, members as the code names them.

namespace Lantedor.VideoSurveillance.Common.Enumerations
{
    public enum ViewingMode
    {
    }
}
