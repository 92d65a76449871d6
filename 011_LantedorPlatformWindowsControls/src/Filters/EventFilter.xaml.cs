/*
 * A WPF filter control that shows event types in a tree supplied by an EventEnumerator and turns
 * the checked ones into an EventTypeCriteria. SetParameters chooses what the enumerator lists:
 * indirect source events, a config type giving a role or a set of entity types, or entity types
 * passed directly. Check-box clicks sync the enumerator's selection with Value, and Value changes
 * rebuild the summary text. Warnings and validity both require at least one selected event type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Windows.Data.Events;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    
    /// <summary>
    /// Interaction logic for EventFilter.xaml
    /// </summary>
    public partial class EventFilter
    {
        #region Variables

        /// <summary>
        /// Owns the tree nodes and their selection state; the tree view binds straight to its Nodes
        /// collection.
        /// </summary>
        EventEnumerator m_enumerator = new EventEnumerator();

        #endregion

        #region Constructors

        public EventFilter()
        {
            InitializeComponent();
            m_treeView.ItemsSource = m_enumerator.Nodes;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Resets the filter value back to the factory state
        /// </summary>
        public override void Reset()
        {
            // An empty collection unchecks every node before Value is cleared.
            m_enumerator.SetSelectedItems(new Collection<EventTypeData>());
            Value = null;
        }

        /// <summary>
        /// Sets the type of the entities.
        /// </summary>
        /// <param name="objParams">The parameters.</param>
        /// <exception cref="System.NotSupportedException">
        /// </exception>
        public override void SetParameters(params object[] objParams)
        {
            List<EntityType> entityTypes = new List<EntityType>();
            if (objParams != null && objParams.Length > 0)
            {
                int startIndex = 0;
                // A leading bool is skipped, so entity types or a config type are read from the
                // next argument.
                if (objParams[0] is bool)
                    startIndex = 1;

                if (objParams[0] is string)
                {
                    // This mode passes an empty entity type array and stops, so any further
                    // arguments are ignored.
                    if ((string)objParams[0] == "IndirectSourceEvents")
                    {
                        m_enumerator.SetIndirectSourceEventType(Proxy, entityTypes.ToArray());
                        return;
                    }
                }

                if (startIndex < objParams.Length && objParams[startIndex] is Type) //config
                {
                    Type configType = (Type)objParams[startIndex];
                    // A Type that does not derive from EventFilterConfig falls through with
                    // nothing configured.
                    if (configType.IsSubclassOf(typeof(EventFilterConfig)))
                    {
                        EventFilterConfig config = (EventFilterConfig)System.Activator.CreateInstance(configType);
                        // A non-empty role type takes precedence; otherwise the config's entity
                        // types are used, with its exclusions in both cases.
                        if (config.RoleType != System.Guid.Empty)
                        {
                            m_enumerator.SetRoleTypeFilter(Proxy, config.RoleType, config.Exclusions);
                        }
                        else
                        {
                            m_enumerator.SetEntityEventTypes(Proxy, config.EntityTypes, config.Exclusions, true);
                        }
                        return;
                    }
                }
                else
                {
                    // Non-EntityType arguments are skipped silently; with none left the enumerator
                    // gets an empty array.
                    for (int i = startIndex; i < objParams.Length; i++)
                    {
                        if (objParams[i] is EntityType)
                            entityTypes.Add((EntityType)objParams[i]);
                    }

                    m_enumerator.SetEntityEventTypes(Proxy, entityTypes.ToArray());
                }
            }
            else
            {
                m_enumerator.SetEntityEventTypes(Proxy, entityTypes.ToArray());
            }
        }

        #endregion

        #region Event Handlers

        private void OnCheckBoxClick(object sender, System.Windows.RoutedEventArgs e)
        {
            var checkbox = sender as ToggleButton;
            if (checkbox != null)
            {
                if (checkbox.IsChecked == true)
                {
                    // Value is refreshed first so its values can be pushed back into the
                    // enumerator, and the criteria is then rebuilt from the enumerator's resulting
                    // selection.
                    RefreshValue();
                    m_enumerator.SetSelectedItems((Value as EventTypeCriteria).Values);
                    Value = new EventTypeCriteria(m_enumerator.GetSelectedEventTypes());
                }
                else
                {
                    EventTypeCriteria eventTypeCriteria = Value as EventTypeCriteria;
                    Collection<EventTypeData> events = m_enumerator.GetSelectedEventTypes();
                    if (eventTypeCriteria != null)
                    {
                        // The enumerator's current selection is removed from the criteria, and the
                        // values that remain are then passed to RemoveSelectedItems.
                        foreach (EventTypeData eventTypeData in events)
                        {
                            if (eventTypeCriteria.Values.Contains(eventTypeData))
                            {
                                eventTypeCriteria.Values.Remove(eventTypeData);
                            }
                        }

                        m_enumerator.RemoveSelectedItems(new List<EventTypeData>(eventTypeCriteria.Values));
                        (Value as EventTypeCriteria).Values = m_enumerator.GetSelectedEventTypes();
                    }
                    RefreshValue();
                }
            }
            else
            {
                // Clicks from anything other than a ToggleButton just rebuild Value from the
                // enumerator.
                RefreshValue();
            }

        }
        #endregion

        #region Abstract Methods

        /// <summary>
        /// Initializes the filter's value according to the query definition
        /// </summary>
        protected override void InitializeValue()
        {
            var criteria = Value as EventTypeCriteria;
            // A missing or foreign Value unchecks everything instead of leaving earlier checks in
            // place.
            m_enumerator.SetSelectedItems(criteria != null ? criteria.Values : new Collection<EventTypeData>());
            UpdateSummary();
        }

        protected override void OnValueChanged()
        {
            base.OnValueChanged();
            UpdateSummary();
        }

        protected override void RefreshValue()
        {
            base.RefreshValue();
            // A fresh criteria is built each time rather than editing the old one.
            Value = new EventTypeCriteria { Values = m_enumerator.GetSelectedEventTypes() };
        }

        protected override void UpdateSummary()
        {
            string singleSelectionText;
            List<EventTypeData> items = m_enumerator.GetSelectedItems(out singleSelectionText);

            // With no selection ShortSummary gets the localized text plus the lowercased title;
            // the early return keeps it from being overwritten below.
            if (items.Count == 0)
            {
                Summary = null;
                ShortSummary = TLanguage.GetString(5712) + " " + (string.IsNullOrEmpty(Title) ? null : (Title.ToLower()));
                return;
            }
            else if (items.Count == 1)
            {
                Summary = singleSelectionText;
            }
            else
            {
                // Several selections show the localized count format, for example 4 for four
                // checked event types, and ShortSummary then copies Summary.
                Summary = string.Format(TLanguage.GetString(1811), items.Count);
            }
            ShortSummary = Summary;
        }

        #endregion

        #region IFilter Members

        protected override void UpdateWarnings()
        {
            Warnings.Clear();
            EventTypeCriteria eventCriteria = Value as EventTypeCriteria;
            // Warns only when applied with an existing but empty criteria; a null Value raises no
            // warning.
            if ((IsApplied) && (eventCriteria != null) && (eventCriteria.Values.Count == 0))
            {
                Warnings.Add(new Warning(this.Title, TLanguage.GetString(4221)));
            }
        }

        protected override void ValidateState()
        {
            EventTypeCriteria criteria = Value as EventTypeCriteria;
            // Valid only when Value is an EventTypeCriteria with at least one value.
            IsStateValid = criteria != null && (criteria.Values != null && criteria.Values.Count > 0);
        }

        #endregion
    }
}
