// Stand-in for the framework's enumeration (the framework assembly is not here): Severity, members as the code names them.

namespace Lantedor.Sentinel.Common.Config.Enumerations
{
    public enum Severity
    {
        Critical,
        Information,
        Success,
        Warning
    }
}
