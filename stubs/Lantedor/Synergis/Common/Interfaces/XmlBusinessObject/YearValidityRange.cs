// Stand-in for the SDK's business objects (the framework assembly is not here): the days of the year (first and last
// month and day) something is valid on.
namespace Lantedor.Synergis.Common.Interfaces.XmlBusinessObject
{
    public class YearValidityRange
    {
        public int FirstMonth { get; set; } = 1;

        public int FirstDay { get; set; } = 1;

        public int LastMonth { get; set; } = 12;

        public int LastDay { get; set; } = 31;
    }
}
