// Stand-in for the SDK's enumeration (the framework assembly is not here): why a report query failed.
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum ReportError
    {
        None,
        TimeOut,
        Cancelled,
        QueryFailed
    }
}
