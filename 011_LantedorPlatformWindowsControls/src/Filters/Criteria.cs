using System.Windows;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.Fields;

namespace Lantedor.Synergis.Windows.Data.Criterias
{
    /// <summary>
    /// Base class of the criteria that a report filter builds from its controls and that the report's filter
    /// serializes as XML.
    /// </summary>
    public abstract class Criteria : DependencyObject
    {
        /// <summary>
        /// The number of values that a summary names before it ends with "...".
        /// </summary>
        protected const int MaximumNumberOfElementsInSummary = 5;

        /// <summary>
        /// Initializes the criteria from the value of the field named <paramref name="fieldName"/>.
        /// </summary>
        /// <param name="proxy">The datastore proxy that will run the query.</param>
        /// <param name="fieldName">The name of the field for which the value was provided.</param>
        /// <param name="value">The value of the field; null if the datastore has no such field.</param>
        /// <param name="fields">The available fields.</param>
        public virtual void InitializeFromFields(IDatastoreProxy proxy, string fieldName, object value, FieldsCollection fields)
        {
        }

        /// <summary>
        /// Returns the display text of the criteria; a criteria that holds no value has an empty summary.
        /// </summary>
        /// <param name="proxy">The datastore proxy that would run the query.</param>
        public virtual CriteriaSummary GetSummary(IDatastoreProxy proxy)
        {
            return new CriteriaSummary();
        }
    }
}
