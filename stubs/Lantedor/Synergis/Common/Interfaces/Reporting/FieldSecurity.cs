// Stand-in for the SDK's report field contract (the framework assembly is not here): who may see a report column.
namespace Lantedor.Synergis.Common.Interfaces.Reporting
{
    public enum FieldSecurity
    {
        None,
        Private,
        ReportManagementSecurity
    }
}
