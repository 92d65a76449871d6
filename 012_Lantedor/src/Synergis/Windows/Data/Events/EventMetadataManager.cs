/*
 * Holds the display metadata, such as colour, for each event type and subtype, keeps it in step
 * with the event-type configuration on the server, and writes local changes back. One shared
 * instance is used through Instance. Initialize attaches a datastore proxy and subscribes to its
 * log-on and entity-invalidation events. Each of those events runs Update, which rebuilds the
 * working set from built-in defaults and then overlays the server's colours. Until the first
 * Update the working set is null, so the indexer returns null and Contains returns false. Setting
 * an entry through the indexer stores it, pushes the whole serialized set to the server and raises
 * Modified.
 */
namespace Lantedor.Synergis.Windows.Data.Events
{
    using Lantedor.Sentinel.Common.XmlBusinessObjects.SystemConfig;
    using Lantedor.Synergis.Common;
    using Lantedor.Synergis.Common.Config;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Routables.Events;
    using System;
    using System.Linq;

    /// <summary>
    /// Manages the metadata (such as colors) of the event types.
    /// </summary>
    public class EventMetadataManager : System.Windows.Threading.DispatcherObject, IDisposable
    {
        #region Fields

        /// <summary>
        /// Colours are #AARRGGBB strings, and all three share the alpha byte 80.
        /// </summary>
        public const string HighPriorityColor = "#80FF9900";

        public const string LowPriorityColor = "#80666666";

        public const string NormalPriorityColor = "#800088FF";

        /// <summary>
        /// Created lazily by Instance; the constructor is private, so Instance is the only way to
        /// obtain the manager.
        /// </summary>
        private static EventMetadataManager s_instance;
        /// <summary>
        /// Set to true once the first log-on has run Update.
        /// </summary>
        private bool m_proxyHasReallyLoggedOn;
        /// <summary>
        /// Built-in metadata for every event EventBuilder knows, filled once by the static
        /// constructor; Reset starts each working set from it.
        /// </summary>
        private static readonly XmlEvents s_defaultXmlEvents;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes the <see cref="EventMetadataManager"/> class.
        /// </summary>
        static EventMetadataManager()
        {
            s_defaultXmlEvents = new XmlEvents();
            foreach (var availableEvent in EventBuilder.Events)
            {
                // Events with a subtype are keyed by type and subtype, the others by type alone,
                // so lookups must use the same key form to match.
                if (availableEvent.SubType != 0)
                {
                    s_defaultXmlEvents.AddEventMetadata(new EventTypeData(availableEvent.Type, availableEvent.SubType), new EventMetadata((int)availableEvent.Type, availableEvent.SubType) { Color = availableEvent.DefaultColor });
                }
                else
                {
                    s_defaultXmlEvents.AddEventMetadata(new EventTypeData(availableEvent.Type), new EventMetadata((int)availableEvent.Type) { Color = availableEvent.DefaultColor });
                }
            }
        }

        private EventMetadataManager()
        {
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when a new connection to a datastore has been established.
        /// </summary>
        public event EventHandler Loaded;

        /// <summary>
        /// Occurs when the configuration has changed.
        /// </summary>
        public event EventHandler<EventModifiedEventsArgs> Modified;


        /// <summary>
        /// Occurs when an SSP event type has been updated outside from here
        /// </summary>
        public event EventHandler Updated;

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the event manager instance.
        /// </summary>
        public static EventMetadataManager Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new EventMetadataManager();
                }
                return s_instance;
            }
        }

        /// <summary>
        /// Gets a value that indicates whether the manager has been initialized with a proxy.
        /// </summary>
        public bool IsInitialized
        {
            get
            {
                // Initialized means only that a proxy is attached; the metadata itself may not
                // have been loaded yet.
                return Proxy != null;
            }
        }

        /// <summary>
        /// The getter looks in the working set loaded from the server, then in the built-in
        /// defaults. Failing both, it returns a new metadata object for the type and subtype, which
        /// is not stored.
        /// </summary>
        public EventMetadata this[EventTypeData eventTypeData]
        {
            get
            {
                // Null before the first Update, so callers must handle a null result.
                if (XmlEvents == null)
                {
                    return null;
                }
                if (XmlEvents.Metadata.ContainsKey(eventTypeData))
                {
                    return XmlEvents.Metadata[eventTypeData];
                }
                if (s_defaultXmlEvents.Metadata.ContainsKey(eventTypeData))
                {
                    return s_defaultXmlEvents.Metadata[eventTypeData];
                }
                if (eventTypeData.SubType != 0 
                    || !s_defaultXmlEvents.Metadata.Any(xmlEvent => xmlEvent.Key.Type == eventTypeData.Type))
                {
                    string msg = $"Add the new event type to the list ({eventTypeData.Type}, {eventTypeData.SubType})";
                }
                // Example: a (Type, SubType) pair found in neither set yields a fresh
                // EventMetadata on every call, and nothing is added to either set.
                return new EventMetadata(eventTypeData.Type, eventTypeData.SubType);
            }
            set
            {
                // Writes are dropped while nothing has been loaded. Once loaded, they replace or
                // add the entry, then save and notify.
                if (XmlEvents != null)
                {
                    if (XmlEvents.Metadata.ContainsKey(eventTypeData))
                    {
                        XmlEvents.Metadata[eventTypeData] = value;
                    }
                    else
                    {
                        XmlEvents.AddEventMetadata(eventTypeData, value);
                    }
                    // Save sends the entire set, not just this entry, and does nothing without a
                    // proxy. Modified is raised only when a proxy is attached.
                    Save();
                    OnModified(eventTypeData);
                }
            }
        }

        public EventMetadata this[EventType eventType]
        {
            // Wraps the type in the key form the defaults use for events without a subtype.
            get => this[new EventTypeData(eventType)];
            set => this[new EventTypeData(eventType)] = value;
        }

        /// <summary>
        /// Gets the datastore proxy associated with this event metadata manager.
        /// </summary>
        private IDatastoreProxy Proxy { get; set; }
        /// <summary>
        /// The working set of metadata, replaced as a whole by Reset on each Update.
        /// </summary>
        private XmlEvents XmlEvents { get; set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Release managed and unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Releases the proxy subscriptions.
        /// </summary>
        /// <param name="disposing">True when called from Dispose.</param>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribing must come before clearing Proxy, because UnsubscribeProxy does
                // nothing once Proxy is null and the handlers would stay attached.
                UnsubscribeProxy();
                Proxy = null;
            }
        }

        /// <summary>
        /// Called when the event metadata event has been updated.
        /// </summary>
        /// <param name="eventTypeData"></param>
        private void OnModified(EventTypeData eventTypeData)
        {
            if (IsInitialized && Modified != null)
            {
                Modified(this, new EventModifiedEventsArgs(eventTypeData));
            }
        }

        /// <summary>
        /// Called when entities have been invalidated on the datastore proxy.
        /// </summary>
        private void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            foreach (var data in e.Updates)
            {
                if (data.EntityType == EntityType.EventType)
                {
                    // Invalid, configuration or colour changes on an event-type entity all trigger
                    // a reload. Update runs once per matching entry, so a batch with two such
                    // entries reloads twice.
                    if ((data.ValidFlag & ValidFlags.Invalid) == ValidFlags.Invalid ||
                        (data.ValidFlag & ValidFlags.Configuration) == ValidFlags.Configuration ||
                        data.IsFlagSet(ValidFlags.Colors))
                    {
                        Update();
                    }
                }
            }
        }

        /// <summary>
        /// Called when the datastore proxy has logged on the server.
        /// </summary>
        private void OnProxyLogOn(object sender, LoggedOnEventArgs e)
        {
            // The set is loaded before Loaded is raised, so its handlers can read metadata at
            // once.
            Update();
            m_proxyHasReallyLoggedOn = true;
            Loaded?.Invoke(this, new EventArgs());
        }

        //--------------------------------------------------------------------------------------------
        /// <summary>
        /// Determines whether the dictionary contains a
        /// custom event or system event with the specified event subtype
        /// </summary>
        /// <param name="eventType">Type of the event.</param>
        /// <returns>
        /// 	<c>true</c> if the dictionary contains a system event or custom event
        /// using the specified event type; otherwise, <c>false</c>.
        /// </returns>
        //--------------------------------------------------------------------------------------------
        public bool Contains(EventType eventType)
        {
            return Contains(new EventTypeData(eventType));
        }

        //--------------------------------------------------------------------------------------------
        /// <summary>
        /// Determines whether the dictionary contains a
        /// custom event or system event with the specified event subtype
        /// </summary>
        /// <param name="eventTypeData">Type of the event.</param>
        /// <returns>
        /// 	<c>true</c> if the dictionary contains a system event or custom event
        /// using the specified event type; otherwise, <c>false</c>.
        /// </returns>
        //--------------------------------------------------------------------------------------------
        public bool Contains(EventTypeData eventTypeData)
        {
            // Checks only the loaded set, not the built-in defaults that the indexer falls back
            // to.
            if (XmlEvents == null)
            {
                return false;
            }
            return XmlEvents.Metadata.ContainsKey(eventTypeData);
        }

        /// <summary>
        /// Initializes the manager.
        /// </summary>
        /// <param name="proxy"></param>
        public void Initialize(IDatastoreProxy proxy)
        {
            // A second Initialize throws, even with the same proxy. A null proxy leaves the
            // manager uninitialized and subscribes nothing, so Initialize can be called again
            // later.
            if (Proxy != null)
            {
                throw new Exception("The Event manager has already been initialized.");
            }

            Proxy = proxy;

            SubscribeProxy();
        }

        //--------------------------------------------------------------------------------------------
        /// <summary>
        /// Resets the manager.
        /// </summary>
        //--------------------------------------------------------------------------------------------
        private void Reset()
        {
            // A new XmlEvents is built from the defaults each time, dropping whatever was loaded
            // before.
            XmlEvents = new XmlEvents(s_defaultXmlEvents);
        }

        /// <summary>
        /// Saves the current custom event list.
        /// </summary>
        private void Save()
        {
            // Without a proxy nothing is sent, and the change lives only in memory until the next
            // Update replaces it.
            if (Proxy == null)
            {
                return;
            }

            // The whole set is stored as one event-types element with empty ids; Update reads back
            // the first element of that type.
            Proxy.EntityManager.SystemConfiguration.AddOrUpdateSystemConfigElement(SystemConfigurationType.EventTypes, Guid.Empty, Guid.Empty, XmlEvents.Serialize());
        }

        /// <summary>
        /// Subscribe to proxy event
        /// </summary>
        private void SubscribeProxy()
        {
            if (Proxy != null)
            {
                // Both handlers call Update, which dereferences Proxy, so they are only attached
                // once a proxy is set.
                Proxy.LoggedOn += OnProxyLogOn;
                Proxy.EntityManager.EntityInvalidated += OnProxyEntityInvalidated;
            }
        }

        /// <summary>
        /// Unsubscribe to proxy events
        /// </summary>
        private void UnsubscribeProxy()
        {
            if (Proxy != null)
            {
                Proxy.LoggedOn -= OnProxyLogOn;
                Proxy.EntityManager.EntityInvalidated -= OnProxyEntityInvalidated;
            }
        }

        /// <summary>
        /// Update the manager with the latest information from the datastore configuration
        /// </summary>
        private void Update()
        {
            // Requires Proxy to be set; the handlers that call this are only attached while it is.
            if (Proxy.EntityManager.SystemConfiguration != null)
            {
                var systemConfigDataList = Proxy.EntityManager.SystemConfiguration.GetSystemConfigElements(SystemConfigurationType.EventTypes);
                Reset();
                UpdateCustomEvents();
                if (systemConfigDataList.Count > 0)
                {
                    // Only the first stored element is read.
                    var xmlEvents = XmlEvents.Deserialize(systemConfigDataList[0].Data);
                    if (xmlEvents != null)
                    {
                        // Only colours are taken from the server, and only for keys already
                        // present in the defaults. Example: a server colour for a known type
                        // replaces that type's default colour, while a colour for an unknown key
                        // is dropped.
                        UpdateColors(xmlEvents);
                    }
                }

                // Updated is raised after every reload, even when the server had no stored
                // element.
                if(Updated != null && IsInitialized)
                {
                    Updated.Invoke(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Update the custom event to be sure that's
        /// only custom event current available on server and only this one are present 
        /// on manager
        /// </summary>
        private void UpdateCustomEvents()
        {
            System.Collections.Generic.IList<EventTypeData> customEventInServer = new System.Collections.Generic.List<EventTypeData>();
            System.Collections.Generic.IList<EventTypeData> customEventToRemove = new System.Collections.Generic.List<EventTypeData>();

            System.Collections.Generic.IList<ICustomEvent> customEvents = Proxy.EntityManager.SystemConfiguration.CustomEvents;

            foreach (var customEvent in customEvents)
            {
                // Each custom event on the server is added with the normal-priority colour.
                XmlEvents.AddEventMetadata(customEvent.EventID, new EventMetadata(customEvent.EventID) { Color = NormalPriorityColor }, false);
                customEventInServer.Add(new EventTypeData(customEvent.EventID));
            }

            foreach (var customEventType in XmlEvents.Metadata.Keys)
            {
                // Negative types mark custom events. Those no longer on the server are collected
                // here and deleted in a second pass, so the key collection isn't changed while it
                // is being enumerated.
                if (customEventType.Type < 0 && !customEventInServer.Contains(customEventType))
                {
                    customEventToRemove.Add(customEventType);
                }
            }

            foreach (var customEventData in customEventToRemove)
            {
                XmlEvents.DeleteEventMetadata(customEventData);
            }
        }

        /// <summary>
        /// Update the colors of element that are currently present in xmlEvents
        /// </summary>
        /// <param name="newXmlEvents"></param>
        private void UpdateColors(XmlEvents newXmlEvents)
        {
            foreach (var item in newXmlEvents.Metadata)
            {
                // An empty colour from the server keeps the current colour.
                if (!string.IsNullOrEmpty(item.Value.Color) && XmlEvents.Contains(item.Key))
                {
                    XmlEvents.Metadata[item.Key].Color = item.Value.Color;
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Carries to Modified handlers the key whose metadata was set through the indexer.
    /// </summary>
    public class EventModifiedEventsArgs : EventArgs
    {
        #region Public properties

        /// <summary>
        /// Gets the event type.
        /// </summary>
        public EventTypeData EventTypeData { get; private set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the EventModifiedEventsArgs class. 
        /// </summary>
        /// <param name="eventTypeData"></param>
        public EventModifiedEventsArgs(EventTypeData eventTypeData)
        {
            EventTypeData = eventTypeData;
        }
        #endregion
    }
}
