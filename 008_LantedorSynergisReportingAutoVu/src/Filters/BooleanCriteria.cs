using System.Xml.Serialization;
using System.Globalization;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Windows.Data.Criterias;

namespace Lantedor.Synergis.Reporting.AutoVu.Filters
{
    /// <summary>
    /// A yes or no criterion (is a hit, is protected, is post-matched).
    /// </summary>
    [XmlRoot]
    public class BooleanCriteria : Criteria
    {
        public BooleanCriteria()
        {
        }

        public BooleanCriteria(bool value)
        {
            Value = value;
        }

        [XmlAttribute]
        public bool Value { get; set; }

        public override CriteriaSummary GetSummary(IDatastoreProxy proxy)
        {
            return new CriteriaSummary(Value.ToString(CultureInfo.CurrentCulture));
        }
    }
}
