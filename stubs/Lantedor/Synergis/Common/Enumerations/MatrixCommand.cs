// Stand-in for the framework's enumeration (the framework assembly is not here): MatrixCommand, members as the code names them.

namespace Lantedor.Synergis.Common.Enumerations
{
    public enum MatrixCommand
    {
    }
}
