// Stand-in for the LPR server's query criteria (not available here): keeps the reads or hits whose Protected flag has this value.
namespace Lantedor.LicensePlateManagement.DataSet.ReportQuery.Criteria
{
    public class FilterByIsProtectedCriterion
    {
        public bool IsProtected { get; set; }
    }
}
