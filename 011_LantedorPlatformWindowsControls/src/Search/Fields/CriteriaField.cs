/*
 * Turns a filter into a search criterion. The name and value are copied only from an applied
 * filter, so an unapplied one gives a criterion with both left null.
 */
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Synergis.Common.Interfaces.Services;

namespace Lantedor.Platform.Windows.Controls.Search.Fields
{
    public class CriteriaField : ISearchCriteria
    {
        public string FieldName { get; set; }
        public object Value { get; set; }

        public CriteriaField(FilterBase filter)
        {
            if (filter.IsApplied)
            {
                Value = filter.Value;
                FieldName = filter.FilterName;
            }
        }

        public CriteriaField()
        {
        }
    }
}
