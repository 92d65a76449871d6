/*
 * Gives one monitor window a WPF-bindable context that mirrors live state from its monitor and
 * from the shared workspace. The constructor sets up one-way bindings onto this object's own
 * dependency properties. They come from the monitor's active page and active flag, and from the
 * workspace's administrator, connection, offline, idle and idle-warning flags. UI bound here
 * therefore follows those sources without manual updates. Passthrough properties such as Pages,
 * Window, Options and Privileges read straight from the monitor or workspace, casting them to the
 * workspace-level interfaces where needed. A string indexer keeps named extensions in a
 * case-insensitive table and raises an indexer change notification so that bindings on it refresh.
 */
#region #using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Lantedor.Diagnostics.Logging;
using Lantedor.Epsilon.Common.Interfaces.Monitors;
using Lantedor.Epsilon.Common.Interfaces.Pages;
using Lantedor.Epsilon.Common.Interfaces.Privileges;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Workspace;
using Lantedor.Workspace.Interfaces.Monitors.Notifications;
using Lantedor.Workspace.Monitors;
using Lantedor.Workspace.Monitors.Notifications;
using Lantedor.Workspace.Options;
using Lantedor.Workspace.Pages;
using IPage = Lantedor.Workspace.Pages.IPage;

#endregion


namespace Lantedor.Platform.Workspace.Monitors
{
    /// <summary>
    /// Represents a monitor context.
    /// </summary>
    public class MonitorContext : DependencyObject, IMonitorContext, INotifyPropertyChanged
    {
        /// <summary>
        /// Extension table keyed by lower-cased names. Only the indexer reads or writes it, so
        /// every key here is lower case and no key is null or empty.
        /// </summary>
        private readonly Dictionary<string, IMonitorContextExtension> m_extensions = new Dictionary<string, IMonitorContextExtension>();

        #region Class Members

        /// <summary>
        /// One logger for the whole class, found through reflection on the declaring type and
        /// shared by all instances.
        /// </summary>
        private static readonly ILogger Logger = GlobalLogManager.GetClassLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Identifies the <see cref="MonitorContext.ActivePage"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ActivePageProperty = DependencyProperty.Register(
            "ActivePage",
            typeof(IPage),
            typeof(MonitorContext),
            new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="Background"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register(
            "Background",
            typeof(Brush),
            typeof(MonitorContext),
            new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="MonitorContext.IsActive"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(MonitorContext), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the IsAdministrator dependency property.
        /// </summary>
        public static readonly DependencyProperty IsAdministratorProperty =
            DependencyProperty.Register("IsAdministrator", typeof(bool), typeof(MonitorContext), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the IsConnected dependency property.
        /// </summary>
        public static readonly DependencyProperty IsConnectedProperty =
            DependencyProperty.Register("IsConnected", typeof(bool), typeof(MonitorContext), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="MonitorContext.IsHomePageVisible"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsHomePageVisibleProperty = DependencyProperty.Register(
            "IsHomePageVisible",
            typeof(bool),
            typeof(MonitorContext),
            new PropertyMetadata(true));

        /// <summary>
        /// Identifies the <see cref="MonitorContext.IsOfflineMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsOfflineModeProperty = DependencyProperty.Register(
            "IsOfflineMode",
            typeof(bool),
            typeof(MonitorContext),
            new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="MonitorContext.IsIdleMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsIdleModeProperty = DependencyProperty.Register(
            "IsIdleMode",
            typeof(bool),
            typeof(MonitorContext),
            new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="MonitorContext.IsIdleWarningMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsIdleWarningModeProperty = DependencyProperty.Register(
            "IsIdleWarningMode",
            typeof(bool),
            typeof(MonitorContext),
            new PropertyMetadata(false));


        /// <summary>
        /// Identifies the <see cref="MonitorContext.IsEnhancedCommandMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsEnhancedCommandModeProperty = DependencyProperty.Register(
            "IsEnhancedCommandMode",
            typeof(bool),
            typeof(MonitorContext),
            new PropertyMetadata(false));

        #endregion


        #region Public Events

        /// <summary>
        /// Event that occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region IMonitorContext

        /// <summary>
        /// See <see cref="IMonitorContext.this"/>.
        /// </summary>
        public IMonitorContextExtension this[string name]
        {
            // Lookup is case-insensitive because the name is lower-cased exactly as the setter
            // stores it, so "Map" finds an entry stored under "MAP".
            get
            {
                // A null or empty name returns null here, whereas the setter throws for the same
                // input.
                if (string.IsNullOrEmpty(name))
                {
                    return null;
                }

                var lname = name.ToLower();

                IMonitorContextExtension extension;
                // TryGetValue leaves extension null when the key is absent, so an unknown name
                // yields null rather than an exception.
                m_extensions.TryGetValue(lname, out extension);

                return extension;
            }

            // Stores or replaces the entry. A null value is kept as a real entry, after which the
            // getter returns null just as it does for an unknown name.
            set
            {
                if (string.IsNullOrEmpty(name))
                {
                    // Rejecting null or empty names keeps the table free of empty keys; the
                    // exception carries no message or parameter name.
                    throw new ArgumentException();
                }

                Logger.TraceDebug("Setting {0} = {1}", name, value);

                // string.ToLower uses the current culture; the getter makes the same call, so
                // reads and writes agree on the key.
                var lname = name.ToLower();

                // Adding and replacing both leave one entry per lower-cased name. Setting "Map"
                // and then "map" leaves a single entry holding the second value.
                if (m_extensions.ContainsKey(lname))
                {
                    m_extensions[lname] = value;
                }
                else
                {
                    m_extensions.Add(lname, value);
                }

                if (PropertyChanged != null)
                {
                    // "Item[]" is the property name WPF watches for indexer bindings, so a binding
                    // such as [name] on this context re-reads after every set, even when the value
                    // did not change.
                    PropertyChanged(this, new PropertyChangedEventArgs("Item[]"));
                }
            }
        }

        /// <summary>
        /// See <see cref="IMonitorContext.ActivePage"/>.
        /// </summary>
        public IPage ActivePage
        {
            get
            {
                // Callers can only read this value; it arrives solely through the one-way binding
                // to the monitor's ActivePage set up in the constructor.
                return (IPage)GetValue(ActivePageProperty);                
            }
        }

        /// <summary>
        /// See <see cref="IMonitorContext.Background"/>.
        /// </summary>
        public Brush Background
        {
            get
            {
                return (Brush)GetValue(BackgroundProperty);
            }

            set
            {
                // Background is not bound to anything, so it holds only what callers set here and
                // starts as null.
                SetValue(BackgroundProperty, value);
            }
        }

        /// <summary>
        /// See <see cref="IMonitorContext.IsActive"/>.
        /// </summary>
        public bool IsActive
        {
            get
            {
                // Follows the monitor's IsActive through the constructor's binding; it reads false
                // until that binding supplies a value.
                return (bool)GetValue(IsActiveProperty);
            }
        }

        /// <summary>
        /// See <see cref="IMonitorContext.IsHomePageVisible"/>.
        /// </summary>
        public bool IsHomePageVisible
        {
            // This property is not bound and defaults to true from its registration, so it changes
            // only through this setter.
            get
            {
                return (bool)GetValue(IsHomePageVisibleProperty);
            }

	        set
	        {
                SetValue(IsHomePageVisibleProperty, value);
	        }
        }

        /// <summary>
        /// Mirrors the platform workspace's offline flag through the constructor binding; callers
        /// cannot set it.
        /// </summary>
        public bool IsOfflineMode
        {
            get
            {
                return (bool) GetValue(IsOfflineModeProperty);
            }
        }

        /// <summary>
        /// Mirrors the platform workspace's idle flag through the constructor binding.
        /// </summary>
        public bool IsIdleMode
        {
            get
            {
                return (bool)GetValue(IsIdleModeProperty);
            }
        }

        /// <summary>
        /// Mirrors the platform workspace's idle-warning flag through the constructor binding.
        /// </summary>
        public bool IsIdleWarningMode
        {
            get
            {
                return (bool)GetValue(IsIdleWarningModeProperty);
            }
        }

        /// <summary>
        /// Assigned once in the constructor and never null afterwards, since the constructor
        /// rejects a null monitor.
        /// </summary>
        public Lantedor.Epsilon.Common.Interfaces.Monitors.IMonitor Monitor { get; private set; }

        public ObservableCollection<ISlidingNotification> SlidingNotifications
        {
            // The monitor is held under the common-interfaces type. This and the other
            // passthroughs cast it to the workspace-level monitor interface and throw
            // InvalidCastException if the object does not implement both.
            get { return ((Lantedor.Workspace.Monitors.IMonitor)Monitor).SlidingNotifications; }
        }

        public INotificationTrayCollection NotificationsTray
        {
            get { return ((Lantedor.Workspace.Monitors.IMonitor)Monitor).NotificationsTray; }
        }

        public IOptionsCollection Options
        {
            get
            {
                // Reverses the constructor's cast, back to the workspace-level interface the
                // constructor received, which exposes Options.
                return ((Lantedor.Workspace.IWorkspace)Workspace).Options;
            }
        }

        public IPageCollection Pages
        {
            get
            {
                return ((Lantedor.Workspace.Monitors.IMonitor)Monitor).Pages;
            }
        }

        public IPrivilegesManager Privileges
        {
            get
            {
                // No cast is needed here because Privileges is already on the interface type that
                // Workspace is stored as.
                return Workspace.Privileges;
            }
        }

        public System.Windows.Window Window
        {
            get
            {
                // Returns the monitor's own window on every read; nothing is cached in this
                // context.
                return ((Lantedor.Workspace.Monitors.IMonitor)Monitor).Window;
            }
        }

        /// <summary>
        /// Assigned once in the constructor and never null afterwards.
        /// </summary>
        public Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; private set; }

        /// <summary>
        /// See <see cref="IMonitorContext.IsEnhancedCommandMode"/>.
        /// </summary>
        public bool IsEnhancedCommandMode
        {
            // Not bound; it starts false from registration and changes only through this setter.
            get
            {
                return (bool)GetValue(IsEnhancedCommandModeProperty);
            }
            set
            {
               SetValue(IsEnhancedCommandModeProperty, value);
            }
        }
        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MonitorContext"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="monitor">The monitor.</param>
        public MonitorContext(Lantedor.Workspace.IWorkspace workspace, Lantedor.Epsilon.Common.Interfaces.Monitors.IMonitor monitor)
        {
            // Both dependencies are required. The exception carries no parameter name, so it does
            // not say which argument was null.
            if (workspace == null || monitor == null)
            {
                throw new ArgumentNullException();
            }

            // The explicit cast throws InvalidCastException if the workspace object does not also
            // implement the common workspace interface.
            Workspace = (Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace)workspace;
            Monitor = monitor;

            // Each binding targets the source's dependency property directly and runs one way, so
            // changes on the monitor or workspace flow into this context and nothing flows back.
            var activePagebinding = new Binding { Source = monitor, Path = new PropertyPath(MonitorBase.ActivePageProperty), Mode = System.Windows.Data.BindingMode.OneWay };
            BindingOperations.SetBinding(this, ActivePageProperty, activePagebinding);

            var IsActivebinding = new Binding { Source = monitor, Path = new PropertyPath(MonitorBase.IsActiveProperty), Mode = System.Windows.Data.BindingMode.OneWay };
            BindingOperations.SetBinding(this, IsActiveProperty, IsActivebinding);

            // IsAdministrator and IsConnected come from the core Workspace class's properties. The
            // offline and idle flags below come from the platform Workspace class's properties,
            // with the same workspace object as source for all of them.
            var isAdministrator = new Binding { Source = workspace, Path = new PropertyPath(Lantedor.Workspace.Workspace.IsAdministratorProperty), Mode = System.Windows.Data.BindingMode.OneWay };
            BindingOperations.SetBinding(this, IsAdministratorProperty, isAdministrator);

            var IsConnectedbinding = new Binding { Source = workspace, Path = new PropertyPath(Lantedor.Workspace.Workspace.IsConnectedProperty), Mode = System.Windows.Data.BindingMode.OneWay };
            BindingOperations.SetBinding(this, IsConnectedProperty, IsConnectedbinding);

            var IsOfflineModebinding = new Binding { Source = workspace, Path = new PropertyPath(Lantedor.Platform.Workspace.Workspace.IsOfflineModeProperty), Mode = System.Windows.Data.BindingMode.OneWay };
            BindingOperations.SetBinding(this, IsOfflineModeProperty, IsOfflineModebinding);

            var IsIdleModebinding = new Binding { Source = workspace, Path = new PropertyPath(Lantedor.Platform.Workspace.Workspace.IsIdleModeProperty), Mode = System.Windows.Data.BindingMode.OneWay };
            BindingOperations.SetBinding(this, IsIdleModeProperty, IsIdleModebinding);

            // Last binding. All seven are attached before the constructor returns, so the context
            // reflects current values as soon as it exists.
            var IsIdleWarningModeBinding = new Binding { Source = workspace, Path = new PropertyPath(Lantedor.Platform.Workspace.Workspace.IsIdleWarningModeProperty), Mode = System.Windows.Data.BindingMode.OneWay };
            BindingOperations.SetBinding(this, IsIdleWarningModeProperty, IsIdleWarningModeBinding);
        }
        #endregion

        /// <summary>
        /// Returns a <see cref="String"/> that represents the current <see cref="Object"/>.
        /// </summary>
        public override String ToString()
        {
            // For a monitor with UniqueId 3 this gives "Monitor context #3", and "Monitor context
            // #3 (default)" when the monitor is the default one.
            var context = string.Format("Monitor context #{0}", ((Lantedor.Workspace.Monitors.IMonitor)Monitor).UniqueId);

            if (((Lantedor.Workspace.Monitors.IMonitor)Monitor).IsDefault)
                context += " (default)";

            return context;
        }

    }
}
