/*
 * Criteria holding selected event types, serialized as XML elements, that builds a short summary
 * of their names for display. Values come either from a list of EventTypeData or from integers
 * converted one by one. GetSummary uses the names when any value is present and otherwise defers
 * to the base class. Names come from the system configuration for negative types and from
 * localized resources for the others.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Windows.Data.Criterias;
using Lantedor.Sentinel.Resources;
using Lantedor.Utils;
using System.Text;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    /// <summary>
    /// Event Type Criteria.
    /// </summary>
    [XmlRoot]
    public class EventTypeCriteria : Criteria
    {
        /// <summary>
        /// Gets the list of selected values.
        /// </summary>
        [XmlElement]
        public virtual Collection<EventTypeData> Values { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="EventTypeCriteria"/> class.
        /// </summary>
        public EventTypeCriteria()
        {
            Values = new Collection<EventTypeData>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EventTypeCriteria"/> class.
        /// </summary>
        /// <param name="values">The values.</param>
        public EventTypeCriteria(IList<EventTypeData> values)
        {
            // Collection wraps the given list rather than copying it, so later changes to the
            // argument show through Values.
            Values = new Collection<EventTypeData>(values);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EventTypeCriteria"/> class.
        /// </summary>
        /// <param name="values">The values.</param>
        public EventTypeCriteria(List<int> values)
        {
            Values = new Collection<EventTypeData>();
            foreach (int value in values)
            {
                // Each integer is converted to EventTypeData and added in list order.
                Values.Add(value.SafeCast<EventTypeData>());
            }
        }

        /// <summary>
        /// Gets the events data.
        /// </summary>
        public Collection<EventTypeData> GetEventsData()
        {
            // Returns the same collection instance as Values, not a copy.
            return Values;
        }

        /// <summary>
        /// Gets the criteria summary.
        /// </summary>
        /// <param name="proxy">The proxy.</param>
        /// <returns>Returns the criteria summary.</returns>
        public override CriteriaSummary GetSummary(IDatastoreProxy proxy)
        {
            // A null or empty Values falls back to the base summary.
            if (Values != null && Values.Count > 0)
            {
                return GetSummaryFromNames(proxy);
            }

            return base.GetSummary(proxy);
        }

        /// <summary>
        /// Gets the event summary from the event names.
        /// </summary>
        private CriteriaSummary GetSummaryFromNames(IDatastoreProxy proxy)
        {
            if (Values != null)
            {
                //Insure that the summary is not too large.
                List<string> lines = new List<string>();
                var summary = new StringBuilder();
                IList<EventTypeData> identicalStringsSummary = new List<EventTypeData>();
                // The counter counts every entry examined, duplicates and nameless ones included.
                // When a sixth entry is reached it appends "..." and stops, so at most five
                // entries are examined.
                int counter = 1;
                foreach (EventTypeData phoneEvent in Values)
                {
                    if (counter == 6)
                    {
                        summary.Append("...");
                        break;
                    }

                    if (!identicalStringsSummary.Contains(phoneEvent))
                    {
                        identicalStringsSummary.Add(phoneEvent);
                        string eventName = string.Empty;
                        // Negative type values are looked up as custom events in the system
                        // configuration; with no configuration the name stays empty and the entry
                        // is left out of the text.
                        if ((int)phoneEvent.Type < 0)
                        {
                            var systemConfiguration = proxy.EntityManager.SystemConfiguration;
                            if (systemConfiguration != null)
                            {
                                eventName = systemConfiguration.GetCustomEvent((int) phoneEvent.Type).EventName;
                            }
                        }
                        else
                        {
                            eventName = TLanguage.GetString(EventBuilder.GetName(phoneEvent));
                        }

                        if (!string.IsNullOrEmpty(eventName))
                        {
                            // Wraps to a new line before a name would pass 100 characters; the
                            // ellipsis itself is appended without this check.
                            if (summary.Length + eventName.Length > 100)
                            {
                                lines.Add(summary.ToString());
                                summary.Clear();
                            }
                            summary.AppendFormat("{0}, ", eventName);
                        }
                    }

                    counter++;
                }

                // Trims the trailing ", " unless the text ends with the ellipsis. Example: seven
                // distinct named entries give "A, B, C, D, E, ..." kept as is, while two give "A,
                // B, " trimmed to "A, B".
                if (summary.Length > 2 && summary[summary.Length - 1] != '.')
                {
                    summary = summary.Remove(summary.Length - 2, 2);
                }
                lines.Add(summary.ToString());

                var resultSummary = new CriteriaSummary();
                { foreach (string line in lines) resultSummary.Add(null, line); }

                return resultSummary;
            }

            // Reached only when Values is null.
            return new CriteriaSummary(string.Empty);
        }

    }
}
