// Stand-in for the framework's enumeration (the framework assembly is not here): ApplicationMode, members as the code names them.

namespace Lantedor.Synergis.Common.Enumerations
{
    public enum ApplicationMode
    {
        Normal
    }
}
