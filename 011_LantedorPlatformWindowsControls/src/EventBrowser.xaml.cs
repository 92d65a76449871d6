/*
 * Presents the event types the logged-on user may see in a tree view, narrowed by an entity type
 * chosen from a combo list and by a text filter applied on Return or the search button. Initialize
 * stores the workspace and its proxy, then either fills the entity type list or records the
 * caller's own event list; until it runs, Refresh does nothing because Proxy is null.
 * FillEventsList builds the full item list once, then on each refresh filters it, groups items
 * sharing an event id under a parent node, and repopulates the bound collection while trying to
 * keep the previous selection. EventTypeData and SelectedEvent mirror each other, and
 * m_isUpdatingEvent and m_isSelectingEventTypeData stop a change from bouncing back between them.
 */
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.Enumerations.Images;
using Lantedor.Sentinel.DSProxy.BO;
using Lantedor.Sentinel.DSProxy.Helpers;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Synergis.Windows.Data.Enums;
using Lantedor.Synergis.Windows.Data.Events;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Lantedor.Platform.Windows.Controls
{
	

	/// <summary>
	/// Interaction logic for EventBrowser.xaml
	/// </summary>
	public partial class EventBrowser : UserControl
	{
		#region Fields

		/// <summary>
		/// Setting this selects the matching tree item, or waits for the tree's Loaded event to do
		/// so, and raises EventTypeDataChanged.
		/// </summary>
		public static readonly DependencyProperty EventTypeDataProperty =
			DependencyProperty.Register("EventTypeData", typeof(EventTypeData), typeof(EventBrowser), new PropertyMetadata(OnPropertyEventTypeDataChanged));

		public static readonly DependencyProperty IsCustomFilterEnabledProperty =
			DependencyProperty.Register("IsCustomFilterEnabled", typeof(bool), typeof(EventBrowser), new PropertyMetadata(true));

		public static readonly DependencyProperty IsSearchAllowedProperty =
			DependencyProperty.Register("IsSearchAllowed", typeof(bool), typeof(EventBrowser), new PropertyMetadata(true));

		/// <summary>
		/// Changing the chosen entity type triggers a full Refresh of the event list.
		/// </summary>
		public static readonly DependencyProperty SelectedEnumerationItemProperty =
			DependencyProperty.Register("SelectedEnumerationItem", typeof(EnumerationItem), typeof(EventBrowser), new PropertyMetadata(null, OnPropertySelectedEnumerationItemChanged));

		/// <summary>
		/// Set from the tree view's selection or by code; its change callback writes the item's
		/// type back into EventTypeData and raises SelectionChanged.
		/// </summary>
		public static readonly DependencyProperty SelectedEventProperty =
			DependencyProperty.Register("SelectedEvent", typeof(EventTypeItem), typeof(EventBrowser), new PropertyMetadata(OnPropertySelectedEventChanged));

		/// <summary>
		/// Settable only inside the control; holds the applied filter text alongside TextFilter and
		/// is cleared by ClearFilter.
		/// </summary>
		private static readonly DependencyPropertyKey SearchTextPropertyKey =
			DependencyProperty.RegisterReadOnly("SearchText", typeof(string), typeof(EventBrowser), null);
		/// <summary>
		/// Event list given to Initialize; when empty, FillEventsList falls back to every event in
		/// the system configuration.
		/// </summary>
		private readonly List<EventTypeData> m_eventTypeDatas = new List<EventTypeData>();

		/// <summary>
		/// Backing list for EntityTypeItems; after FillEntityTypes, index 0 is the catch-all entry
		/// whose value is EntityType.None.
		/// </summary>
		private readonly SortableObservableCollection<EnumerationItem> m_entityTypeItems = new SortableObservableCollection<EnumerationItem>();

		/// <summary>
		/// Unfiltered items the user may see; null until the first FillEventsList, which builds it
		/// and reuses it on every later refresh.
		/// </summary>
		private List<EventTypeItem> m_allEventItems;
		private bool m_isFiltered;

		/// <summary>
		/// True while FillEventsList rebuilds the list, so the selection changes it causes do not
		/// raise SelectionChanged.
		/// </summary>
		private bool m_isRefreshing;

		/// <summary>
		/// True while SelectEventTypeDataItem sets SelectedEvent from EventTypeData, so
		/// OnSelectedEventChanged does not write EventTypeData back.
		/// </summary>
		private bool m_isSelectingEventTypeData;

		/// <summary>
		/// True while OnSelectedEventChanged writes EventTypeData, so the resulting change does not
		/// start a new tree selection.
		/// </summary>
		private bool m_isUpdatingEvent;

		/// <summary>
		/// Backing list for EventItems, cleared and refilled in name order by each FillEventsList.
		/// </summary>
		private readonly SortableObservableCollection<EventTypeItem> m_eventItems = new SortableObservableCollection<EventTypeItem>();
		/// <summary>
		/// Filter applied by the last search; while it differs from the text box,
		/// UpdateFilterButtons shows the search button.
		/// </summary>
		private string m_textFilter;

		#endregion

		#region Constructor

		public EventBrowser()
		{
			// The read-only wrappers are created before InitializeComponent so they already exist
			// when the XAML is loaded.
			EntityTypeItems = new ReadOnlyObservableCollection<EnumerationItem>(m_entityTypeItems);
			EventItems = new ReadOnlyObservableCollection<EventTypeItem>(m_eventItems);
			InitializeComponent();
			// Makes Initialize move keyboard focus to the search box; set it to false before
			// Initialize to skip that.
			IsSearchFocused = true;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the collection that can be used to fill the list of entity types inside a combo box.
		/// </summary>
		public ReadOnlyObservableCollection<EnumerationItem> EntityTypeItems { get; }

		/// <summary>
		/// Gets the collection that can be used to fill the list boxes containing events and sub events.
		/// </summary>
		public ReadOnlyObservableCollection<EventTypeItem> EventItems { get; }

		public EventTypeData EventTypeData
		{
			get { return (EventTypeData)GetValue(EventTypeDataProperty); }
			set { SetValue(EventTypeDataProperty, value); }
		}

		public bool IsApplyingFilter { get; set; }

		public bool IsCustomFiltered
		{
			get
			{
				// True only when an entity type other than the catch-all None entry is chosen.
				return SelectedEnumerationItem != null && (EntityType)SelectedEnumerationItem.Value != EntityType.None;
			}
		}

		public bool IsCustomFilterEnabled
		{
			get
			{
				return (bool)GetValue(IsCustomFilterEnabledProperty);
			}
			set
			{
				SetValue(IsCustomFilterEnabledProperty, value);
			}
		}

		/// <summary>
		/// Gets if this object is disposed or in the process of being disposed.
		/// </summary>
		public bool IsDisposed { get; private set; }

		public bool IsFiltered
		{
			get
			{
				return m_isFiltered;
			}
			private set
			{
				// The filter buttons are refreshed only on a real change of the flag.
				if (value != m_isFiltered)
				{
					m_isFiltered = value;
					UpdateFilterButtons();
				}
			}
		}

		public bool IsSearchAllowed
		{
			get
			{
				return (bool)GetValue(IsSearchAllowedProperty);
			}
			set
			{
				SetValue(IsSearchAllowedProperty, value);
			}
		}

		public bool IsSearchFocused { get; set; }

		public bool IsSelectionValid
		{
			get
			{
				// Null or EventType.All is never valid; a subtype of 0 stands for the whole type
				// and is valid if the builder yields any event for it, while a nonzero subtype
				// must build to one specific event.
				if (EventTypeData != null && EventTypeData.Type != (int)EventType.All)
				{
					if (EventTypeData.SubType == 0)
					{
						return EventBuilder.BuildAllEvents(EventTypeData.EventType).Any();
					}
					else
					{
						return EventBuilder.Build((EventType)EventTypeData.Type, EventTypeData.SubType, true) != null;
					}
				}
				return false;
			}
		}

		public bool IsTextFiltered => !string.IsNullOrEmpty(TextFilter);

		public string SearchText
		{
			get { return (string)GetValue(SearchTextPropertyKey.DependencyProperty); }
			private set { SetValue(SearchTextPropertyKey, value); }
		}

		public EntityType SelectedEntityType
		{
			get
			{
				if (SelectedEnumerationItem == null)
				{
					return EntityType.None;
				}
				return (EntityType)SelectedEnumerationItem.Value;
			}
			set
			{
				// A type missing from the list, for example one FillEntityTypes left out, is
				// ignored and the current selection stays.
				EnumerationItem target = m_entityTypeItems.FirstOrDefault(item => (EntityType)item.Value == value);

				if (target != null)
				{
					SelectedEnumerationItem = target;
				}
			}
		}

		public EnumerationItem SelectedEnumerationItem
		{
			get
			{
				return (EnumerationItem)GetValue(SelectedEnumerationItemProperty);
			}
			set
			{
				SetValue(SelectedEnumerationItemProperty, value);
			}
		}

		public EventTypeItem SelectedEvent
		{
			get
			{
				return (EventTypeItem)GetValue(SelectedEventProperty);
			}
			set
			{
				SetValue(SelectedEventProperty, value);
			}
		}

		public string TextFilter
		{
			get
			{
				return m_textFilter;
			}

			// Setting this alone does not refresh the list; ApplyTextFilter pairs it with Refresh.
			set
			{
				m_textFilter = value;
			}
		}

		/// <summary>
		/// Null until Initialize, which keeps FillEventsList a no-op before then.
		/// </summary>
		protected Lantedor.Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy Proxy { get; private set; }

		/// <summary>
		/// Gets the workspace to which this object is attached.
		/// </summary>
		protected Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; private set; }

		#endregion

		#region Events

		/// <summary>
		/// Event raised when EventTypeData property changed.
		/// </summary>
		public event EventHandler EventTypeDataChanged;

		/// <summary>
		/// Event raised when the selection has changed.
		/// </summary>
		public event EventHandler SelectionChanged;

		#endregion

		#region Event handlers

		private static void OnPropertyEventTypeDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			EventBrowser eventBrowser = d as EventBrowser;
			eventBrowser?.OnEventTypeDataChanged();
		}

		private static void OnPropertySelectedEnumerationItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			EventBrowser eventBrowser = d as EventBrowser;
			eventBrowser?.OnSelectedEnumerationItemChanged();
		}

		private static void OnPropertySelectedEventChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			EventBrowser eventBrowser = d as EventBrowser;
			eventBrowser?.OnSelectedEventChanged();
		}

		protected void OnEventTypeDataChanged()
		{
			// Tree item containers exist only after the tree has loaded, so the first selection
			// waits for its Loaded event.
			if (m_tvEventTypes.IsLoaded)
			{
				SelectEventTypeDataItem();
			}
			else
			{
				m_tvEventTypes.Loaded += OnTreeViewLoaded;
			}

			if (EventTypeDataChanged != null)
			{
				EventTypeDataChanged(this, EventArgs.Empty);
			}
		}

		protected void OnSelectedEventChanged()
		{
			if (m_isSelectingEventTypeData == false)
			{
				m_isUpdatingEvent = true;

				// User-defined events get a fresh EventTypeData built from their EventId rather
				// than the item's own data; a null selection maps to NoEvent.
				if (SelectedEvent != null && SelectedEvent.EventTypeData != EventTypeData)
				{
					EventTypeData = SelectedEvent.EventTypeData.Type == (int)EventType.UserDefinedEvent ? new EventTypeData(SelectedEvent.EventId) : SelectedEvent.EventTypeData;
				}
				else if (SelectedEvent == null)
				{
					EventTypeData = new EventTypeData(EventType.NoEvent);
				}

				m_isUpdatingEvent = false;
			}
			// Raised even when the change came from SelectEventTypeDataItem, so listeners see
			// selections made in code as well.
			OnSelectionChanged();
		}

		protected virtual void OnSelectionChanged()
		{
			// Suppressed here; FillEventsList raises it once itself when the previous selection
			// does not survive.
			if (m_isRefreshing)
			{
				// The refreshing may cause the selection to change (ie. the previously selected item doesn't exist anymore.
				return;
			}

			if (SelectionChanged != null)
			{
				SelectionChanged(this, EventArgs.Empty);
			}
		}

		private void OnButtonClearFilterClick(object sender, RoutedEventArgs e)
		{
			// IsApplyingFilter stays true across the clear and refresh, so code reached from them
			// can tell the change comes from filtering.
			IsApplyingFilter = true;
			ClearFilter();
			Refresh();
			IsApplyingFilter = false;
		}

		private void OnButtonTextSearchClick(object sender, RoutedEventArgs e)
		{
			ApplyTextFilter(m_tbFilter.Text);
		}

		private void OnSelectedEnumerationItemChanged()
		{
			Refresh();
		}

		private void OnSelectedEventTypeItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			// Skips the write when both already agree, avoiding a redundant change callback.
			if (SelectedEvent != m_tvEventTypes.SelectedItem)
			{
				SelectedEvent = (EventTypeItem)m_tvEventTypes.SelectedItem;
			}
		}

		private void OnTextFilterKeyDown(object sender, KeyEventArgs e)
		{
			switch (e.Key)
			{
				case Key.Return:
					// Marking the key handled keeps Return from reaching other handlers after the
					// filter is applied.
					ApplyTextFilter(m_tbFilter.Text);
					e.Handled = true;
					break;
			}
		}

		private void OnTextFilterTextChanged(object sender, TextChangedEventArgs e)
		{
			// Typing only toggles the buttons; the list is filtered when Return or the search
			// button is used.
			UpdateFilterButtons();
		}

		private void OnTreeViewItemItemContainerGeneratorStatusChanged(object sender, EventArgs e)
		{
			ItemContainerGenerator itemContainerGenerator = sender as ItemContainerGenerator;
			// Reached from a generator SelectEventTypeDataItem subscribed to; once containers
			// exist it unsubscribes and retries the current SelectedEvent in that generator.
			if (itemContainerGenerator != null && itemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
			{
				itemContainerGenerator.StatusChanged -= OnTreeViewItemItemContainerGeneratorStatusChanged;
				SelectEventTypeDataItem(itemContainerGenerator, SelectedEvent.ObjectToList());
			}
		}

		private void OnTreeViewLoaded(object sender, EventArgs e)
		{
			// Unsubscribes first so the selection runs only for the first load.
			m_tvEventTypes.Loaded -= OnTreeViewLoaded;
			SelectEventTypeDataItem();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Clears the current text filter.
		/// </summary>
		public void ClearFilter()
		{
			// Clears the text box and both filter fields but does not refresh; callers such as the
			// clear button call Refresh afterwards.
			m_tbFilter.Text = string.Empty;
			TextFilter = null;
			SearchText = null;
		}

		/// <summary>
		/// Initializes this control with the given workspace.
		/// </summary>
		/// <param name="workspace">The workspace.</param>
		public void Initialize(Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
		{
			Initialize(workspace, null);
		}

		/// <summary>
		/// Initializes this control with the given workspace.
		/// </summary>
		/// <param name="workspace">The workspace.</param>
		/// <param name="entityType">The entity type selected initially.</param>
		public void Initialize(Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, EntityType entityType)
		{
			Initialize(workspace, null, entityType);
		}

		/// <summary>
		/// Initializes this control with the given workspace.
		/// </summary>
		/// <param name="workspace">The workspace.</param>
		/// <param name="events">The events that can be browsed.</param>
		public void Initialize(Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, IList<EventTypeData> events)
		{
			Initialize(workspace, events, EntityType.None);
		}

		/// <summary>
		/// Refreshes the event browser.
		/// </summary>
		public void Refresh()
		{
			FillEventsList();
			UpdateFilterButtons();
		}

		/// <summary>
		/// Gives the focus to the search filter textbox
		/// </summary>
		public void SearchFocus()
		{
			if (IsSearchAllowed)
			{
				// ApplicationIdle priority delays the focus call until pending higher-priority
				// dispatcher work has run.
				Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() => m_tbFilter.Focus()));
			}
		}

		private void ApplyTextFilter(string filter)
		{
			// Both TextFilter and SearchText take the same text, and IsApplyingFilter brackets the
			// refresh as in the clear button handler.
			IsApplyingFilter = true;
			TextFilter = filter;
			SearchText = filter;
			Refresh();
			IsApplyingFilter = false;
		}

		/// <summary>
		/// Checks that selected event can be used on selected entities
		/// </summary>
		/// <param name="eventTypeData">The event type to check.</param>
		private bool CanUseEvent(EventTypeData eventTypeData)
		{
			// Returns true if the user has View access to at least one entity type the event can
			// come from, and false when the builder cannot build the event.
			bool result = false;
			Event eventType = EventBuilder.Build((EventType)eventTypeData.Type, eventTypeData.SubType, true); //get the type of event to use with its available sub types
			if (eventType != null)
			{
				IEntityTypeCollection possibleEntityTypes = eventType.SourceEntityTypes;
				// A negative type marks a custom event, whose supported entity type is added to
				// the candidates from the system configuration.
				if (eventTypeData.Type < 0)
				{
					Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOSystemConfiguration sysConfig = Proxy.EntityManager.GetEntity<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOSystemConfiguration>(Guids.SystemConfiguration);
					if (sysConfig != null)
					{
						Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.ICustomEvent customEvent = sysConfig.GetCustomEvent(eventTypeData.Type);
						//user custom event
						if (customEvent != null)
						{
							possibleEntityTypes.Add(customEvent.SupportedEntityType);
						}
					}
				}

				foreach (EntityType entityType in possibleEntityTypes)
				{
					// Access on any single entity type is enough; the results are OR-ed together.
					result |= Proxy.SecurityManager.AreAccessLevelsOnLoggedOnUserSufficient(EntityAccessLevel.View, entityType);
				}
			}
			return result;
		}

		private void FillEntityTypes()
		{
			foreach (EntityType entityType in GlobalTypes.SupportActionsEntityTypes)
			{
				// A type is listed only if the user is an administrator or passes the access
				// check, it has an enumeration item, its feature is available and it has at least
				// one event.
				bool isAdmin = Workspace.Proxy.IsAdministrator || Workspace.Proxy.SecurityManager.AreAccessLevelsOnLoggedOnUserSufficient(EntityAccessLevel.None, entityType);

				if (isAdmin)
				{
					EnumerationItem enumerationItem = EnumerationItem.BuildEnumerationItem(entityType);
					if (enumerationItem != null && FeatureAvailabilityManager.Instance.IsAvailable(entityType))
					{
						List<EventTypeData> eventTypes = new List<EventTypeData>();
						TEntityHelper.GetEntityTypeEvents(entityType, ref eventTypes);

						if (eventTypes.Count > 0)
						{
							m_entityTypeItems.Add(enumerationItem);
						}
					}
				}
			}

			// Sorting before inserting the catch-all entry keeps that entry first regardless of
			// its name.
			m_entityTypeItems.Sort(x => x.Name, System.ComponentModel.ListSortDirection.Ascending);
			m_entityTypeItems.Insert(0, new EnumerationItem(TLanguage.GetString(826), EntityType.None, SmallImage.All, -1));

			// Selecting the catch-all entry triggers Refresh through the property's change
			// callback.
			SelectedEnumerationItem = m_entityTypeItems[0];
		}

		private void FillEventsList()
		{
			if (Proxy == null)
			{
				return;
			}
			m_isRefreshing = true;

			// The unfiltered list is computed once; later refreshes only refilter it.
			if (m_allEventItems == null)
			{
				HashSet<EventTypeData> added = new HashSet<EventTypeData>();
				m_allEventItems = new List<EventTypeItem>();
				var user = Proxy.EntityManager.CurrentUser;

				List<EventTypeData> eventTypeDatas = new List<EventTypeData>();
				if (m_eventTypeDatas.Count > 0)
				{
					eventTypeDatas.AddRange(m_eventTypeDatas); //source is given, fill according to this source
				}
				else // fill according to all possible events if source is not given
				{
					var config = Proxy.EntityManager.GetEntity<TBOSystemConfig>(Guids.SystemConfiguration);

					if (config != null)
					{
						eventTypeDatas.AddRange(config.Events);
					}
				}

				foreach (EventTypeData eventData in eventTypeDatas)
				{
					// The order of checks matters: added.Add rejects duplicates before
					// CanUseEvent, so a repeated entry never reaches the access checks twice.
					if (eventData.Type != (int)EventType.All
						 && EventBuilder.IsVisible(eventData)
						 && Proxy.SecurityManager.IsEventDisplayed((EventType)eventData.Type)
						 && added.Add(eventData)
						 && CanUseEvent(eventData))
					{
						// Positive types become items from their data; other types are looked up
						// as custom events and skipped when not found.
						if (eventData.Type > 0)
						{
							if (Proxy.SecurityManager.IsEventDisplayed((EventType)eventData.Type)
								&& PrivilegeHelper.IsDisplayed(user, (EventType)eventData.Type)
								&& FeatureAvailabilityManager.Instance.IsAvailable(eventData.EventType))
							{
								m_allEventItems.Add(new EventTypeItem(eventData));
							}
						}
						else
						{
							var customEvent = Proxy.EntityManager.SystemConfiguration.GetCustomEvent(eventData.Type);
							if (customEvent != null)
							{
								m_allEventItems.Add(new EventTypeItem(customEvent));
							}
						}
					}
				}
			}

			// A copy, so the filtering below leaves the cached list intact.
			var baseEventList = new List<EventTypeItem>(m_allEventItems);

			// With an entity type chosen, only its events are kept, then custom events supporting
			// that type are appended as new items.
			if (SelectedEnumerationItem != null && (EntityType)SelectedEnumerationItem.Value != EntityType.None)
			{
				List<EventTypeData> eventTypes = new List<EventTypeData>();
				TEntityHelper.GetEntityTypeEvents((EntityType)SelectedEnumerationItem.Value, ref eventTypes);

				baseEventList = baseEventList.Where(eventItem => eventTypes.Contains(eventItem.EventTypeData)).ToList();

				var sysConfig = Proxy.EntityManager.GetEntity<TBOSystemConfig>(Guids.SystemConfiguration);

				if (sysConfig != null)
				{
					baseEventList.AddRange((sysConfig.CustomEvents.Where(custom => custom.SupportedEntityType == (EntityType)SelectedEnumerationItem.Value).Select(x => new EventTypeItem(x)).ToList()));
				}
			}

			// Items sharing an event id are folded into one parent. Example: three items with the
			// same id and subtypes 0, 1 and 2 become one new parent with subtype 0 and children
			// for subtypes 1 and 2; the original subtype-0 item is dropped.
			var groups = baseEventList.GroupBy(e => e.EventId).Where(g => g.Count() > 1);
			foreach (var group in groups)
			{
				EventTypeData eventData = group.First().EventTypeData;
				EventTypeItem eventItem = new EventTypeItem(new EventTypeData(eventData.Type, 0), TLanguage.GetString(EventBuilder.GetTypeName(eventData.EventType)), EventBuilder.GetIcon(eventData.EventType));

				// When the parent's own name matches the filter, every child is kept.
				var matchRootName = IsTextFiltered && eventItem.Name.ToLower().Contains(TextFilter.ToLower());

				foreach (EventTypeItem item in group.OrderBy(x => x.Name))
				{
					baseEventList.Remove(item);

					// Otherwise only children whose names contain the filter, ignoring case, are
					// kept.
					if (IsTextFiltered && !matchRootName)
					{
						if (!item.Name.ToLower().Contains(TextFilter.ToLower()))
						{
							continue;
						}
					}
					if (item.EventTypeData.SubType != 0)
					{
						eventItem.Childrens.Add(item);
					}
				}

				// The parent is added with no filter, on a name match, or when at least one child
				// matched.
				if (!IsTextFiltered || matchRootName || eventItem.Childrens.Count > 0)
				{
					baseEventList.Add(eventItem);
				}
			}

			if (IsTextFiltered)
			{
				// Final case-insensitive pass keeps items whose own name or any child's name
				// contains the filter.
				baseEventList = baseEventList.Where(eventItem => eventItem.Name.ToLower().Contains(TextFilter.ToLower()) || eventItem.Childrens.Any(x => x.Name.ToLower().Contains(TextFilter.ToLower()))).ToList();
			}

            // The previous selection's type is saved before the list is rebuilt so it can be
            // selected again.
            var lastSelectedEventType = SelectedEvent?.EventTypeData;
			// Clearing goes through OnSelectedEventChanged, which sets EventTypeData to NoEvent,
			// while m_isRefreshing mutes SelectionChanged.
			SelectedEvent = null;

			m_eventItems.Clear();
			var callOnSelectionChanged = true;
			foreach (EventTypeItem eventItem in baseEventList.OrderBy(x => x.Name))
			{
				m_eventItems.Add(eventItem);

				// Reselecting an item with the previous type restores EventTypeData and means no
				// extra notification is needed.
				if (eventItem.EventTypeData == lastSelectedEventType)
				{
					SelectedEvent = eventItem;
					callOnSelectionChanged = false;
				}
			}

			m_isRefreshing = false;

			// If the previous selection vanished, for example filtered out by the text,
			// SelectionChanged is raised once now that m_isRefreshing is false.
			if (callOnSelectionChanged && lastSelectedEventType != null)
			{
				SelectedEvent = null;
				OnSelectionChanged();
			}
		}

		private void Initialize(Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, IList<EventTypeData> events, EntityType entityType)
		{
			// A null workspace fails here, before any state is changed.
			Guard.ArgumentNotNull(workspace, "workspace");
			Workspace = workspace;
			Proxy = workspace.Proxy;

			if (IsSearchFocused)
			{
				SearchFocus();
			}

			// With events given, the entity list is neither filled nor selected, so no entity type
			// filter applies.
			this.m_eventTypeDatas.Clear();

			if (events == null)
			{
				FillEntityTypes();
				// Runs after FillEntityTypes so the value can be found; None selects the catch-all
				// entry.
				SelectedEntityType = entityType;
			}
			else
			{
				this.m_eventTypeDatas.AddRange(events);
			}
		}

		private void SelectEventTypeDataItem()
		{
			SelectEventTypeDataItem(m_tvEventTypes.ItemContainerGenerator, m_eventItems);
		}

		private void SelectEventTypeDataItem(ItemContainerGenerator itemContainerGenerator, IEnumerable<EventTypeItem> eventItems)
		{
			// Skips selection when EventTypeData was just written from SelectedEvent, which
			// already holds the right item.
			if (m_isUpdatingEvent)
			{
				return;
			}
			IsApplyingFilter = true;
			m_isSelectingEventTypeData = true;
			// An exact type and subtype match is selected at the top level; otherwise the matching
			// child is searched and its parent expanded.
			if (EventTypeData != null && EventTypeData.Type != (int)EventType.All)
			{
				foreach (EventTypeItem eventItem in eventItems)
				{
					if (eventItem == null)
					{
						continue;
					}

					if (EventTypeData.Type == eventItem.EventTypeData.Type)
					{
						if (EventTypeData.SubType == eventItem.EventTypeData.SubType)
						{
							SelectedEvent = eventItem;
							SelectEventTypeItem(itemContainerGenerator, eventItem);
							break;
						}
						else
						{
							foreach (EventTypeItem item in eventItem.Childrens)
							{
								if (EventTypeData.SubType == item.EventTypeData.SubType)
								{
									SelectedEvent = item;
									TreeViewItem treeViewEvent = itemContainerGenerator.ContainerFromItem(eventItem) as TreeViewItem;

									if (treeViewEvent == null)
									{
										break;
									}

									treeViewEvent.IsExpanded = true;

									// Child containers may not exist right after expanding, so the
									// selection waits for the child generator's StatusChanged.
									if (treeViewEvent.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
									{
										SelectEventTypeItem(treeViewEvent.ItemContainerGenerator, item);
									}
									else
									{
										treeViewEvent.ItemContainerGenerator.StatusChanged += OnTreeViewItemItemContainerGeneratorStatusChanged;
									}
									break;
								}
							}
						}
					}
				}
			}

			// If the top-level containers are not generated yet, the selection is retried once
			// they are.
			if (m_tvEventTypes.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
			{
				m_tvEventTypes.ItemContainerGenerator.StatusChanged += OnTreeViewItemItemContainerGeneratorStatusChanged;
			}

			IsApplyingFilter = false;
			m_isSelectingEventTypeData = false;
		}

		private void SelectEventTypeItem(ItemContainerGenerator itemContainerGenerator, EventTypeItem item)
		{
			TreeViewItem treeViewItem = itemContainerGenerator.ContainerFromItem(item) as TreeViewItem;

			if (treeViewItem != null)
			{
				treeViewItem.IsSelected = true;
				treeViewItem.BringIntoView();
			}
		}

		private void UpdateFilterButtons()
		{
			// Pending means the text box differs from the applied filter, with null and empty
			// treated alike. Example: applied "door" and typed "door" shows only the clear button;
			// typed "doors" shows only the search button.
			bool hasPendingFilter = m_tbFilter.Text != TextFilter;

			if (string.IsNullOrEmpty(m_tbFilter.Text) && string.IsNullOrEmpty(TextFilter))
			{
				hasPendingFilter = false;
			}

			m_btnTextSearch.Visibility = hasPendingFilter ? Visibility.Visible : Visibility.Hidden;
			m_btnClearTextSearch.Visibility = IsTextFiltered && !hasPendingFilter ? Visibility.Visible : Visibility.Hidden;
		}

		#endregion
	}
}
