/*
 * Describes one entry in the event search tree: the entity type used for its icon and visibility
 * check, its event type, a display name, child entries, and the kind of extra input it asks for
 * together with a label and a numeric upper bound. Every constructor chains down to the
 * seven-argument one, and the properties are set only there. An entry built with a name and
 * children gets EventType.Invalid, which EventSearchFilter treats as a non-selectable group
 * header.
 */
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using System;
using System.Collections.Generic;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    /// <summary>
    /// An event search item
    /// </summary>
    public class EventSearchItem
    {
        /// <summary>
        /// The text that is used diring a search when the user provides input
        /// but did not provide the actual text.
        /// </summary>
        public static string DefaultSearchText = TLanguage.GetString(118);

        /// <summary>
        /// Builds a plain selectable event with no children, no name, no label and no input.
        /// </summary>
        public EventSearchItem(EntityType entityType, EventTypeData eventTypeData)
            : this(entityType, eventTypeData, string.Empty, new List<EventSearchItem>(), string.Empty, EventSearchInputType.None)
        {
        }

        /// <summary>
        /// Stores a label but uses input kind None. The default-label fallback does not apply, and
        /// EventSearchFilter offers no input for this item.
        /// </summary>
        public EventSearchItem(EntityType entityType, EventType eventType, string searchText) : this(entityType,
                                                                                                     new EventTypeData(eventType),
                                                                                                     string.Empty,
                                                                                                     new List<EventSearchItem>(),
                                                                                                     searchText,
                                                                                                     EventSearchInputType.None)
        {
        }

        /// <summary>
        /// Asks for input without a label, so when the kind is not None the label falls back to
        /// DefaultSearchText.
        /// </summary>
        public EventSearchItem(EntityType entityType, EventType eventType, EventSearchInputType searchInputType) : this(entityType,
                                                                                                                         new EventTypeData(eventType),
                                                                                                                         string.Empty,
                                                                                                                         new List<EventSearchItem>(),
                                                                                                                         string.Empty,
                                                                                                                         searchInputType)
        {
        }

        /// <summary>
        /// Sets both the label and the input kind. An empty label with a kind other than None still
        /// falls back to DefaultSearchText.
        /// </summary>
        public EventSearchItem(EntityType entityType, EventType eventType, string searchText, EventSearchInputType searchInputType) : this(entityType,
                                                                                                                                            new EventTypeData(eventType),
                                                                                                                                            string.Empty,
                                                                                                                                            new List<EventSearchItem>(),
                                                                                                                                            searchText,
                                                                                                                                            searchInputType)
        {
        }

        /// <summary>
        /// Builds a group header: EventType.Invalid marks it as a header, and itemName becomes the
        /// text shown on its node.
        /// </summary>
        public EventSearchItem(EntityType entityType, string itemName, IList<EventSearchItem> childrens) : this(entityType,
                                                                                                                 new EventTypeData(EventType.Invalid),
                                                                                                                 itemName,
                                                                                                                 childrens,
                                                                                                                 string.Empty,
                                                                                                                 EventSearchInputType.None)
        {
        }

        /// <summary>
        /// The numeric bound defaults to Int32.MaxValue, so a numeric input is limited only by the
        /// range of int.
        /// </summary>
        public EventSearchItem(EntityType entityType,
                               EventTypeData eventTypeData,
                               string eventName,
                               IList<EventSearchItem> childrens,
                               string searchText,
                               EventSearchInputType searchInputType) : this(entityType,
                                                                            eventTypeData,
                                                                            eventName,
                                                                            childrens,
                                                                            searchText,
                                                                            searchInputType,
                                                                            Int32.MaxValue)
        {
        }

        public EventSearchItem(EntityType entityType,
                               EventTypeData eventTypeData,
                               string eventName,
                               IList<EventSearchItem> childrens,
                               string searchText,
                               EventSearchInputType searchInputType,
                               int maxNum)
        {
            EntityType = entityType;
            EventTypeData = eventTypeData;
            ItemName = eventName;
            Children = childrens;
            SearchText = searchText;
            SearchInputType = searchInputType;
            MaxNumerical = maxNum;

            // The fallback runs after every field is assigned. An item that asks for input always
            // has a label, while an item with kind None keeps whatever label it was given,
            // including an empty one.
            if (string.IsNullOrEmpty(SearchText) && SearchInputType != EventSearchInputType.None)
            {
                SearchText = DefaultSearchText;
            }
        }

        /// <summary>
        /// Holds the list passed to the constructor as given.
        /// </summary>
        public IList<EventSearchItem> Children { get; private set; }

        /// <summary>
        /// Returns the number of children, or 1 for an entry without children. For example, a
        /// header with three children gives 3, and a leaf gives 1.
        /// </summary>
        public int Count
        {
            get
            {
                if (Children.Count > 0)
                {
                    return Children.Count;
                }
                return 1;
            }
        }

        public EntityType EntityType { get; private set; }

        public EventTypeData EventTypeData { get; private set; }

        public string ItemName { get; private set; }

        /// <summary>
        /// EventSearchFilter compares this value across the selected items to decide which input
        /// editor is shown.
        /// </summary>
        public EventSearchInputType SearchInputType { get; private set; }

        public string SearchText { get; private set; }

        /// <summary>
        /// Becomes the numeric editor's Maximum when this item is the first one selected.
        /// </summary>
        public int MaxNumerical { get; private set; }
    }
}
