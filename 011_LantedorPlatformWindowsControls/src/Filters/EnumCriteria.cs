/*
 * Criteria that stores selected enum values of type T and turns them into a wrapped, localized
 * summary. EnumCriteriaBase lets callers add, remove and read items as plain objects without
 * knowing T. The generic class accepts only objects that are both T and an Enum, and skips
 * duplicates on add. Each value's display text comes from its enumeration attribute's resource id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Windows.Data.Criterias;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    public abstract class EnumCriteriaBase:Criteria
    {
        /// <summary>
        /// Returns all the selected filter values in a list
        /// </summary>
        [XmlIgnore]
        public abstract IList ItemsList { get; }

        public abstract void AddItem(object item);
        public abstract void RemoveItem(object item);
    }

    [XmlRoot]
    public class EnumCriteria<T> : EnumCriteriaBase
        where T : IConvertible
    {
        [XmlIgnore]
        public override IList ItemsList { get { return Value.ToList(); } }

        [XmlElement]
        public List<T> Value
        {
            get;
        }

        public EnumCriteria()
        {
            Value = new List<T>();
        }

        public bool Contains(T value)
        {
            return Value.Contains(value);
        }

        public override void AddItem(object item)
        {
            // Objects that are not both T and an Enum are ignored silently, and an already present
            // value is not added twice.
            if (item is T && item is Enum)
            {
                T enumItem = (T)item;
                if (!Value.Contains(enumItem))
                {
                    Value.Add(enumItem);
                }
            }
        }

        public override CriteriaSummary GetSummary(IDatastoreProxy proxy)
        {
            // An empty list falls back to the base summary.
            if (Value.Count > 0)
            {
                return GetSummaryFromValueNames();
            }

            return base.GetSummary(proxy);
        }


        private CriteriaSummary GetSummaryFromValueNames()
        {
            List<string> resultList = new List<string>();
            IList<T> uniqueCollection = new List<T>();
            List<string> lines = new List<string>();
            int identicalStringsSummary = 1;

            //Insure that the summary is not too large.
            foreach (T phoneEvent in Value)
            {
                if (!uniqueCollection.Contains(phoneEvent))
                {
                    var attribute = (phoneEvent as Enum).GetEnumerationAttribute();
                    if (attribute != null)
                    {
                        string eventName = TLanguage.GetString(attribute.ResourceId);
                        uniqueCollection.Add(phoneEvent);
                        resultList.Add(eventName);

                        // The counter advances only for names actually added; duplicates and
                        // values without an attribute do not move it. Collection stops once
                        // MaximumNumberOfElementsInSummary names are gathered.
                        if (identicalStringsSummary == MaximumNumberOfElementsInSummary)
                            break;

                        identicalStringsSummary++;
                    }
                }
            }

            // Sorting happens before the ellipsis is appended, so "..." stays last.
            resultList.Sort();

            // For example, three distinct named values leave the counter at 4, so 3 - 4 is not
            // positive and no ellipsis is added.
            if (Value.Count - identicalStringsSummary > 0)
            {
                resultList.Add("...");
            }

            StringBuilder sb = new StringBuilder();

            foreach (string valueName in resultList)
            {
                // Starts a new line when adding the name would pass 100 characters; earlier lines
                // keep their trailing comma and space.
                if (sb.Length + valueName.Length > 100)
                {
                    lines.Add(sb.ToString());
                    sb.Clear();
                }
                sb.AppendFormat("{0}, ", valueName);
            }

            // Only the last line loses its trailing ", ".
            if (sb.Length > 2)
                sb = sb.Remove(sb.Length - 2, 2);

            lines.Add(sb.ToString());

            var resultSummary = new CriteriaSummary();
            { foreach (string line in lines) resultSummary.Add(null, line); }

            return resultSummary;
        }

        public override void RemoveItem(object item)
        {
            if (item is T && item is Enum)
            {
                T enumItem = (T)item;
                if (Value.Contains(enumItem))
                {
                    Value.Remove(enumItem);
                }
            }
        }
    }
}
