// Stand-in for the reporting framework's report contract (the framework assembly is not here): a report and its fields.
namespace Lantedor.Synergis.Common.Interfaces.Reporting
{
    public interface IReport
    {
        IFieldCollection Fields { get; }
    }
}
