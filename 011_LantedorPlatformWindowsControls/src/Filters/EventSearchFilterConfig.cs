using System.Collections.Generic;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    /// <summary>
    /// The base class that all the event search filter configs derive from.
    /// </summary>
    public abstract class EventSearchFilterConfig
    {
        /// <summary>
        /// The entities and their corresponding events.
        /// </summary>
        public virtual IList<EventSearchItem> EventSearchItems
        {
            get { return null; }
        }
    }
}
