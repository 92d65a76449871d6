// Stand-in for the framework's enumeration (the framework assembly is not here): UserTaskScope, members as the code names them.

namespace Lantedor.Synergis.Common.Enumerations
{
    public enum UserTaskScope
    {
        Global,
        Local,
        Private,
        Public
    }
}
