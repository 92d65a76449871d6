/*
 * Tracks which visible tiles show alarm content and which show event content, and holds two event
 * collections for the page. Whenever a tile state's content changes, UpdateHighlightedEvents
 * rescans the tiles and publishes both id lists as dependency properties, so bindings get a new
 * list each time. Any change to the selected-events collection is passed to the overridable
 * OnSelectionChanged hook. Dispose empties and drops both collections and detaches the selection
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles.Events;

namespace Lantedor.Synergis.Tiles.Layouts
{
    /// <summary>
    /// Defines a base class for layouts with an events view
    /// </summary>
    public class EventsLayout : TileLayout
    {
        #region Properties

        /// <summary>
        /// Registered read-only, so only this class and its subclasses can write DisplayedEvents,
        /// through the key. With empty metadata the value is null until UpdateHighlightedEvents
        /// first runs.
        /// </summary>
        private static readonly DependencyPropertyKey DisplayedEventsPropertyKey =
            DependencyProperty.RegisterReadOnly("DisplayedEvents",
                                                typeof(List<Guid>),
                                                typeof(EventsLayout),
                                                new PropertyMetadata());

        /// <summary>
        /// Gets or sets the id of events displayed in the tile pattern
        /// </summary>
        public List<Guid> DisplayedEvents
        {
            get => (List<Guid>)GetValue(DisplayedEventsProperty);
            protected set => SetValue(DisplayedEventsPropertyKey, value);
        }

        /// <summary>
        /// Identifies the <see cref="DisplayedAlarmEvents"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DisplayedAlarmEventsProperty =
            DependencyProperty.Register("DisplayedAlarmEvents", typeof(List<Guid>), typeof(EventsLayout), new PropertyMetadata());

        /// <summary>
        /// Dependency property for the <see cref="DisplayedEvents"/>.
        /// </summary>
        public static readonly DependencyProperty DisplayedEventsProperty = DisplayedEventsPropertyKey.DependencyProperty;

        /// <summary>
        /// Gets or sets the id of alarm events displayed in the tile pattern
        /// </summary>
        public List<Guid> DisplayedAlarmEvents
        {
            get => (List<Guid>)GetValue(DisplayedAlarmEventsProperty);
            set => SetValue(DisplayedAlarmEventsProperty, value);
        }

        /// <summary>
        /// Backs Events. Dispose sets it to null, and after that Events returns null.
        /// </summary>
        private EventCollection m_events = new EventCollection();

        /// <summary>
        /// Gets the list of events
        /// </summary>
        public Epsilon.Common.Interfaces.Pages.IEventCollection Events => m_events;

        private EventCollection m_selectedEvents = new EventCollection();

        /// <summary>
        /// Gets the list of selected events
        /// </summary>
        public Epsilon.Common.Interfaces.Pages.IEventCollection SelectedEvents => m_selectedEvents;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="EventsLayout"/> class.
        /// </summary>
        protected EventsLayout()
        {
            // This subscription sends every change to SelectedEvents into OnSelectionChanged for
            // the life of the layout. Dispose removes it.
            m_selectedEvents.Modified += OnSelectedEventsModified;
        }
        #endregion

        #region Virtual Methods

        /// <summary>
        /// Called when the selection changes.
        /// </summary>
        protected virtual void OnSelectionChanged()
        {
        }
        #endregion

        #region Methods

        /// <summary>
        /// Updates the highlighted events from the pattern states
        /// </summary>
        protected void UpdateHighlightedEvents()
        {
            // Sets drop duplicates, so two tiles showing the same content id give one entry.
            var displayedEvents = new HashSet<Guid>();
            var displayedAlarmEvents = new HashSet<Guid>();
            // Only positions present in both lists are examined. With 6 states and a 4-tile
            // pattern, indices 0 to 3 are scanned and the other two states are ignored.
            var imax = Math.Min(States.Count, Pattern.Count);
            for (int i = 0; i < imax; i++)
            {
                var tile = States[i];
                ITileContentGroup content = tile.Content;

                // The alarm test runs first, so content that is both alarm and event content is
                // counted only as an alarm.
                if (content is IAlarmContent)
                {
                    displayedAlarmEvents.Add(content.UniqueId); //Add alarm event into the category
                }
                else if (content is IEventContent)
                {
                    displayedEvents.Add(content.UniqueId);
                }
            }

            // New lists are assigned every time. The new reference differs from the old one, so
            // WPF raises a property change even when the ids are the same.
            DisplayedEvents = new List<Guid>(displayedEvents);
            DisplayedAlarmEvents = new List<Guid>(displayedAlarmEvents);
        }
        #endregion

        #region Event Handlers

        private void OnSelectedEventsModified(object sender, EventArgs e)
        {
            OnSelectionChanged();
        }

        /// <summary>
        /// Called when the content of the tile state changed
        /// </summary>
        /// <param name="state">The new tile state</param>
        protected override void OnStateContentChanged(ITileState state)
        {
            base.OnStateContentChanged(state);
            // Every content change leads to a full rescan of all visible tiles, not an update of
            // only the changed one.
            UpdateHighlightedEvents();
        }
        #endregion

        /// <summary>
        /// Called when the instance is being disposed
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_events != null)
                {
                    m_events.Clear();
                    m_events = null;
                }
                if (m_selectedEvents != null)
                {
                    // The handler is detached before Clear, so any Modified raised while clearing
                    // no longer reaches OnSelectionChanged during teardown.
                    m_selectedEvents.Modified -= OnSelectedEventsModified;
                    m_selectedEvents.Clear();
                    m_selectedEvents = null;
                }
            }
            // Base disposal runs last, whether or not disposing is true.
            base.Dispose(disposing);
        }
    }
}
