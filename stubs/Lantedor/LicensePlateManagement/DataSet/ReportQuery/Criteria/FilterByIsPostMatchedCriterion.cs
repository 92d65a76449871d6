// Stand-in for the LPR server's query criteria (not available here): keeps the reads or hits whose PostMatched flag has this value.
namespace Lantedor.LicensePlateManagement.DataSet.ReportQuery.Criteria
{
    public class FilterByIsPostMatchedCriterion
    {
        public bool IsPostMatched { get; set; }
    }
}
