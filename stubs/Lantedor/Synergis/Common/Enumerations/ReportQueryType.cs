// Stand-in for the framework's enumeration (the framework assembly is not here): the kinds of report queries, each
// allowed by a privilege.
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum ReportQueryType
    {
        None,
        AuditTrails,
        ActivityTrails,
        AlarmActivity,
        AreaActivity,
        CameraEvents,
        DoorActivity,
        LprReads,
        LprHits
    }
}
