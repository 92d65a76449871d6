// Stand-in for the SDK's enumeration (the framework assembly is not here): how a report filter's warning is shown,
// members as the code names them.
namespace Lantedor.Synergis.Common.Interfaces.Reporting
{
    public enum WarningMode
    {
        None,
        Warning,
        Error,
        IconEveryLevel,
        All
    }
}
