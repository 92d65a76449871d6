// Stand-in for the directory server's client API (not available here): the report kinds that ReportManager.CreateReportQuery makes.
namespace Lantedor.Sdk
{
    public enum ReportType
    {
        EntityConfiguration = 0,
    }
}
