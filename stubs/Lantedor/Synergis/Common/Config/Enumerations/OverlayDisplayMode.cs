// Stand-in for the framework's enumeration (the framework assembly is not here): OverlayDisplayMode, members as the code names them.

namespace Lantedor.Synergis.Common.Config.Enumerations
{
    public enum OverlayDisplayMode
    {
    }
}
