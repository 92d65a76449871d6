// Stand-in for the LPR server's query criteria (not available here): keeps the reads or hits whose Hit flag has this value.
namespace Lantedor.LicensePlateManagement.DataSet.ReportQuery.Criteria
{
    public class FilterByIsHitCriterion
    {
        public bool IsHit { get; set; }
    }
}
