// Stand-in for the reporting framework's report definitions (the framework assembly is not here): a column of a data
// source of a report definition (RDL), with its title.
namespace Lantedor.Synergis.Reporting.RDL
{
    public class RdlField
    {
        public RdlField(string name, string title)
        {
            Name = name;
            Title = title;
        }

        public string Name { get; }

        public string Title { get; }
    }
}
