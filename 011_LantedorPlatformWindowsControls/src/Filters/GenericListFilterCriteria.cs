using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Windows.Data.Criterias;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    /// <summary>
    /// Base class for criteria holding a list of values.
    /// </summary>
    public abstract class GenericListFilterCriteriaBase : Criteria
    {
        /// <summary>
        /// Gets all the item in the criteria Value list
        /// </summary>
        [XmlIgnore]
        public abstract IList ItemsList { get; }

        /// <summary>
        /// Adds an item to the Value List
        /// </summary>
        public abstract void AddItem(object item);

        /// <summary>
        /// Removes an item from the Value list
        /// </summary>
        public abstract void RemoveItem(object item);
    }

    /// <summary>
    /// Criteria holding a list of values of type <typeparamref name="T"/>.
    /// </summary>
    [XmlRoot]
    public class GenericListFilterCriteria<T> : GenericListFilterCriteriaBase where T : IConvertible
    {
        #region Overrides of CriteriaBase

        /// <summary>
        /// Retrieves the criteria summary.
        /// </summary>
        /// <param name="proxy">The server proxy.</param>
        /// <returns>The criteria summary.</returns>
        public override CriteriaSummary GetSummary(IDatastoreProxy proxy)
        {
            if (Value.Count > 0)
            {
                return GetSummeryFromValueNames();
            }
            return base.GetSummary(proxy);
        }

        private CriteriaSummary GetSummeryFromValueNames()
        {
            var splittedSummaryList = new List<string>();
            var summary = new StringBuilder();
            IList<T> addedValue = new List<T>();
            foreach (var value in Value)
            {
                if (!addedValue.Contains(value))
                {
                    addedValue.Add(value);

                    if (summary.Length + value.ToString().Length > 100)
                    {
                        splittedSummaryList.Add(summary.ToString());
                        summary.Clear();
                    }

                    summary.AppendFormat("{0}, ", value);
                }
            }

            if (summary.Length > 2)
            {
                summary = summary.Remove(summary.Length - 2, 2);
            }

            splittedSummaryList.Add(summary.ToString());

            var returnValue = new CriteriaSummary();
            foreach (var listItem in splittedSummaryList)
            {
                returnValue.Add(null, listItem);
            }
            return returnValue;
        }

        #endregion Overrides of CriteriaBase

        /// <summary>
        /// Gets all the item in the criteria Value list
        /// </summary>
        [XmlIgnore]
        public override IList ItemsList
        {
            get { return Value.ToList(); }
        }

        /// <summary>
        /// The list of values for the report's filtering.
        /// </summary>
        [XmlElement]
        public List<T> Value { get; }

        /// <summary>
        /// Default ctor
        /// </summary>
        public GenericListFilterCriteria()
        {
            Value = new List<T>();
        }

        /// <summary>
        /// Adds an item to the Value List
        /// </summary>
        public override void AddItem(object item)
        {
            if (item is T && !Value.Contains((T)item))
            {
                Value.Add((T)item);
            }
        }

        /// <summary>
        /// Removes an item from the Value list
        /// </summary>
        public override void RemoveItem(object item)
        {
            if (item is T && Value.Contains((T)item))
            {
                Value.Remove((T)item);
            }
        }
    }
}
