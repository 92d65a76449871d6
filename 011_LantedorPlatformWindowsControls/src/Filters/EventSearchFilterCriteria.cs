using System.Collections.Generic;
using System.Xml.Serialization;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Windows.Data.Criterias;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    /// <summary>
    /// Allows to search events.
    /// </summary>
    [XmlRoot]
    public class EventSearchFilterCriteria : Criteria
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EventSearchFilterCriteria"/> class.
        /// </summary>
        public EventSearchFilterCriteria()
        {
            Events = new EventTypeCriteria();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EventSearchFilterCriteria"/> class.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="events">The events.</param>
        public EventSearchFilterCriteria(object input, EventTypeCriteria events)
        {
            Input = input;
            Events = events;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the search input.
        /// </summary>
        [XmlElement]
        public object Input { get; set; }

        /// <summary>
        /// Gets or sets the event types.
        /// </summary>
        [XmlElement]
        public EventTypeCriteria Events { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Retrieves the list of event types and subtypes.
        /// </summary>
        public IList<EventTypeData> GetEventsDataCriterion()
        {
            var events = new List<EventTypeData>();
            if (Input != null && Events.Values != null)
            {
                events = new List<EventTypeData>(Events.GetEventsData());
            }

            return events;
        }

        /// <summary>
        /// Retrieves the summary that describes this criteria.
        /// </summary>
        /// <param name="proxy">The datastore proxy.</param>
        public override CriteriaSummary GetSummary(IDatastoreProxy proxy)
        {
            return Input == null ? base.GetSummary(proxy) : Events.GetSummary(proxy);
        }

        #endregion Methods
    }
}
