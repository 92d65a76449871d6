/*
 * A leaf of the event tree that stands for either a custom event or a built-in event type. Its
 * Text is the custom event's name or the localized subtype name. After the base class pushes a
 * selection change down, the node asks its parent to recompute its check state. CompareTo orders
 * nodes by Text.
 */
namespace Lantedor.Synergis.Windows.Data.Events
{
    using System;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Config;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Routables.Events;

    public sealed class EventTreeNode : ItemTreeNode, IComparable<EventTreeNode>
    {
        #region Constructors

        public EventTreeNode(ICustomEvent customEvent, ItemTreeNode parent)
            : this(parent)
        {
            m_customEvent = customEvent;
            Text = m_customEvent.EventName;
        }

        public EventTreeNode(EventType eventType, ItemTreeNode parent)
            : this(new EventTypeData(eventType), parent)
        {
        }

        public EventTreeNode(EventTypeData eventTypeData, ItemTreeNode parent)
            : this(parent)
        {
            m_eventTypeData = eventTypeData;
            Text = TLanguage.GetString(EventBuilder.GetSubtypeName(m_eventTypeData));
        }

        private EventTreeNode(ItemTreeNode parent)
            : base(parent)
        {
        }

        #endregion Constructors

        #region Properties

        public ICustomEvent CustomEvent
        {
            get { return m_customEvent; }
        }

        /// <summary>
        /// For a custom event, a new EventTypeData is built from EventID on every read. Comparisons
        /// must therefore rely on EventTypeData equality, not on references.
        /// </summary>
        public EventTypeData EventTypeData
        {
            get
            {
                if (m_customEvent != null)
                {
                    return new EventTypeData(m_customEvent.EventID);
                }

                return m_eventTypeData;
            }
        }

        #endregion Properties

        #region Methods

        protected override void OnIsSelectedChanged()
        {
            base.OnIsSelectedChanged();

            if (Parent != null)
            {
                // The parent's m_internalCheck is true while it is pushing a value down. In that
                // case this call only updates the parent's IsPartialChecked, which stops a loop.
                Parent.UpdateCheckState();
            }
        }

        public int CompareTo(EventTreeNode other)
        {
            if (other == null)
                throw new ArgumentNullException(nameof(other));

            // Uses the culture-sensitive string comparison of Text. A null argument throws
            // ArgumentNullException.
            return Text.CompareTo(other.Text);
        }

        #endregion Methods

        #region Fields

        private readonly ICustomEvent m_customEvent;

        private readonly EventTypeData m_eventTypeData;

        #endregion Fields
    }
}
