/*
 * Loads the list of databases on the chosen database server through an IBOServer, and checks that
 * the entered database name is legal. Initialize stores the server and credentials and sets
 * DatabaseType, then calls Refresh; a change to DatabaseServer or DatabaseType also calls Refresh.
 * Refresh starts BeginGetDatabases and a DispatcherTimer together. The request is ended by the
 * result callback (posted to the dispatcher), by the timer tick, or by Cancel, whichever comes
 * first. The callback applies its sorted list only if m_asyncResult still refers to its own
 * request, so late replies are dropped. A change to Database updates IsValidDatabaseName and
 * raises Modified.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Data;
using Lantedor.Windows.Data.Converters;
using TS = Lantedor.Data.TSqlDatabaseHelper;

namespace Lantedor.Platform.Windows.Controls.Server
{
    /// <summary>
    /// Interaction logic for DatabaseInstanceCombo.xaml
    /// </summary>
    public partial class DatabaseInstanceCombo : IDisposable
    {
        public static readonly DependencyProperty ComboBackgroundProperty = DependencyProperty.Register("ComboBackground", typeof(Brush), typeof(DatabaseInstanceCombo), new PropertyMetadata(Brushes.Black));
        /// <summary>
        /// Defaults to an empty name; the change callback revalidates the name and raises Modified.
        /// </summary>
        public static readonly DependencyProperty DatabaseProperty = DependencyProperty.Register("Database", typeof(string), typeof(DatabaseInstanceCombo),
            new PropertyMetadata(string.Empty, OnPropertyDatabaseChanged));
        /// <summary>
        /// No default is given, so it starts as null. Each change calls Refresh, which starts no
        /// request while the value is null or blank.
        /// </summary>
        public static readonly DependencyProperty DatabaseServerProperty = DependencyProperty.Register("DatabaseServer", typeof(string), typeof(DatabaseInstanceCombo),
            new PropertyMetadata(OnPropertyDatabaseServerChanged));
        /// <summary>
        /// Starts at the enum's zero value. Each change calls Refresh, which passes the type to
        /// BeginGetDatabases.
        /// </summary>
        public static readonly DependencyProperty DatabaseTypeProperty = DependencyProperty.Register("DatabaseType", typeof(DatabaseTypes), typeof(DatabaseInstanceCombo),
            new PropertyMetadata(OnPropertyDatabaseTypeChanged));
        public static readonly DependencyProperty IsEditableProperty = DependencyProperty.Register("IsEditable", typeof(bool), typeof(DatabaseInstanceCombo), new PropertyMetadata(true));
        /// <summary>
        /// Starts true because an empty name counts as valid.
        /// </summary>
        public static readonly DependencyProperty IsValidDatabaseNameProperty = DependencyProperty.Register("IsValidDatabaseName", typeof(bool), typeof(DatabaseInstanceCombo), new UIPropertyMetadata(true));
        /// <summary>
        /// Stays false until Server is assigned a non-null value.
        /// </summary>
        public static readonly DependencyProperty IsValidServerProperty = DependencyProperty.Register("IsValidServer", typeof(bool), typeof(DatabaseInstanceCombo), new PropertyMetadata(false));
        /// <summary>
        /// Defaults to 15 seconds. The value is copied into the timer interval in the constructor
        /// and again each time Refresh starts a request.
        /// </summary>
        public static readonly DependencyProperty TimeoutProperty = DependencyProperty.Register("Timeout", typeof(TimeSpan), typeof(DatabaseInstanceCombo), new PropertyMetadata(TimeSpan.FromSeconds(15.0)));
        /// <summary>
        /// Read-only to callers: only this control sets IsRefreshing, through the private setter.
        /// </summary>
        private static readonly DependencyPropertyKey IsRefreshingPropertyKey = DependencyProperty.RegisterReadOnly("IsRefreshing", typeof(bool), typeof(DatabaseInstanceCombo),
            new PropertyMetadata(false));

        /// <summary>
        /// Backing store for Databases. Refresh clears it, and it is refilled on the dispatcher
        /// when results arrive.
        /// </summary>
        private readonly ObservableCollection<string> m_databases = new ObservableCollection<string>();
        private readonly DispatcherTimer m_timer = new DispatcherTimer();
        /// <summary>
        /// Token for the one pending request, or null when none is pending. The callback, the timer
        /// tick and Cancel all compare against it or clear it.
        /// </summary>
        private IAsyncResult m_asyncResult;
        private IBOServer m_boServer;
        /// <summary>
        /// Passed as they are to BeginGetDatabases and may be null, because Initialize accepts null
        /// credentials.
        /// </summary>
        private string m_password;
        private string m_user;

        public DatabaseInstanceCombo()
        {
            InitializeComponent();

            m_timer.Tick += OnTimerTimeoutTick;
            // Refresh reads Timeout again, so a later change to Timeout applies from the next
            // request.
            m_timer.Interval = Timeout;
        }

        public Brush ComboBackground
        {
            get { return (Brush)GetValue(ComboBackgroundProperty); }
            set { SetValue(ComboBackgroundProperty, value); }
        }

        public string Database
        {
            get { return (string)GetValue(DatabaseProperty); }
            set { SetValue(DatabaseProperty, value); }
        }

        /// <summary>
        /// List of the different databases for this database instance.
        /// </summary>
        public ObservableCollection<string> Databases
        {
            get { return m_databases; }
        }

        /// <summary>
        /// The server on which the database resides.
        /// </summary>
        public string DatabaseServer
        {
            get { return (string)GetValue(DatabaseServerProperty); }
            set { SetValue(DatabaseServerProperty, value); }
        }

        public DatabaseTypes DatabaseType
        {
            get { return (DatabaseTypes)GetValue(DatabaseTypeProperty); }
            set { SetValue(DatabaseTypeProperty, value); }
        }

        public bool IsEditable
        {
            get { return (bool)GetValue(IsEditableProperty); }
            set { SetValue(IsEditableProperty, value); }
        }

        public bool IsRefreshing
        {
            get { return (bool)GetValue(IsRefreshingPropertyKey.DependencyProperty); }
            private set { SetValue(IsRefreshingPropertyKey, value); }
        }

        public bool IsValidDatabaseName
        {
            get { return (bool)GetValue(IsValidDatabaseNameProperty); }
            set { SetValue(IsValidDatabaseNameProperty, value); }
        }

        public bool IsValidServer
        {
            get { return (bool)GetValue(IsValidServerProperty); }
            private set { SetValue(IsValidServerProperty, value); }
        }

        public IBOServer Server
        {
            get { return m_boServer; }
            // IsValidServer follows Server: false when it is set to null.
            private set { m_boServer = value; IsValidServer = (m_boServer != null); }
        }

        public TimeSpan Timeout
        {
            get { return (TimeSpan)GetValue(TimeoutProperty); }
            set { SetValue(TimeoutProperty, value); }
        }

        public event EventHandler Modified;

        public void Dispose()
        {
            // Stops the timer and unhooks the tick handler, so the timer no longer calls into this
            // control.
            m_timer.Stop();
            m_timer.Tick -= OnTimerTimeoutTick;
        }

        public void Cancel()
        {
            // Clearing the token makes the later callback fail its reference check, so its results
            // are discarded. The server call itself keeps running.
            m_asyncResult = null;
            m_timer.Stop();
            IsRefreshing = false;
        }

        public void Initialize(IBOServer server, DatabaseTypes databaseType, string user, string password)
        {
            // Throws before any state changes when no server is passed.
            if (server == null)
                throw new ArgumentNullException("server");

            Server = server;
            SetCredentials(user, password);
            // Credentials are stored before DatabaseType because setting the type can start a
            // Refresh through its change callback. If the type did not change, the Refresh below
            // starts the request; if a request is already pending, that call returns at once.
            DatabaseType = databaseType;
            Refresh();
        }

        public void Refresh()
        {
            // Only one request runs at a time. Calls made while one is pending are ignored, not
            // queued.
            if (IsRefreshing || m_asyncResult != null)
                return;

            // The list is cleared even when no request is started, for example when DatabaseServer
            // is blank, so it stays empty.
            m_databases.Clear();

            if (Server != null && !string.IsNullOrWhiteSpace(DatabaseServer))
            {
                m_timer.Interval = Timeout;
                // The timer starts before the request, so the timeout counts from the moment the
                // request begins.
                m_timer.Start();
                m_asyncResult = Server.BeginGetDatabases(DatabaseServer, m_user, m_password, DatabaseType, OnDatabaseInstancesReceived, null);
                IsRefreshing = true;
            }
        }

        /// <summary>
        /// Only stores the credentials; callers must call Refresh for them to take effect.
        /// </summary>
        public void SetCredentials(string user, string password)
        {
            m_user = user;
            m_password = password;
        }

        private static void OnPropertyDatabaseChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var ctl = sender as DatabaseInstanceCombo;
            if (ctl != null)
            {
                var database = e.NewValue as string;
                // Only a non-empty name that TS.IsDatabaseNameLegal rejects is invalid. Null or ""
                // gives IsValidDatabaseName = true.
                if (!string.IsNullOrEmpty(database) && !TS.IsDatabaseNameLegal(database))
                    ctl.IsValidDatabaseName = false;
                else
                    ctl.IsValidDatabaseName = true;
                ctl.OnDatabaseChanged();
            }
        }

        private static void OnPropertyDatabaseServerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctl = d as DatabaseInstanceCombo;
            if (ctl != null)
            {
                ctl.OnDatabaseServerChanged();
            }
        }

        private static void OnPropertyDatabaseTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctl = d as DatabaseInstanceCombo;
            if (ctl != null)
            {
                ctl.OnDatabaseTypeChanged();
            }
        }

        private void OnButtonRefreshClick(object sender, RoutedEventArgs e)
        {
            Refresh();
        }

        private void OnDatabaseChanged()
        {
            if (Modified != null)
                Modified(this, EventArgs.Empty);
        }

        /// <summary>
        /// Builds the result list here, then posts the update to the dispatcher. The list is empty
        /// if Server is null, if the request is not completed, or if EndGetDatabases throws,
        /// because the exception is swallowed. A failure therefore looks the same as an empty
        /// server.
        /// </summary>
        private void OnDatabaseInstancesReceived(IAsyncResult ar)
        {
            var databases = new List<string>();
            if (Server != null && ar.IsCompleted)
            {
                try
                {
                    var enumerable = Server.EndGetDatabases(ar);
                    if (enumerable != null)
                    {
                        databases.AddRange(enumerable);
                    }
                }
                catch { }
            }
            // Sorted with the default string comparer before being handed to the dispatcher.
            databases.Sort();
            Action a = () =>
                {
                    // Drops the results of a request that was cancelled, timed out, or replaced
                    // since it started.
                    if (!ReferenceEquals(m_asyncResult, ar))
                        return;

                    m_asyncResult = null;
                    m_timer.Stop();

                    // The list is replaced as a whole rather than merged, so a second reply cannot
                    // add duplicates.
                    m_databases.Clear();

                    foreach (var item in databases)
                    {
                        m_databases.Add(item);
                    }

                    IsRefreshing = false;

                    // Updates the display.
                    Database = Database;
                };

            // m_databases and the dependency properties belong to the control's dispatcher, so the
            // update runs there.
            Dispatcher.BeginInvoke(a);
        }

        private void OnDatabaseServerChanged()
        {
            Refresh();
        }

        private void OnDatabaseTypeChanged()
        {
            Refresh();
        }

        /// <summary>
        /// Fires once the Timeout interval has passed since the request started; setting
        /// m_asyncResult to null here makes any later reply fail the reference check.
        /// </summary>
        private void OnTimerTimeoutTick(object sender, EventArgs e)
        {
            if (m_asyncResult != null)
            {
                // The request took too long: stop waiting for it.
                m_asyncResult = null;
                m_timer.Stop();
                IsRefreshing = false;
            }
        }
    }

    /// <summary>
    /// Converter class used to provide the color for the database instance combo.
    /// </summary>
    internal sealed class DatabaseInstanceInfoToColorConverter : OneWayMultiValueConverter
    {
        /// <summary>
        /// Expects exactly [Brush, bool]. Returns the brush when the bool is true. Any other case
        /// returns dark red, including wrong types or a wrong count. Example: [Black, true] gives
        /// Black, while [Black, false] or a single value gives DarkRed.
        /// </summary>
        public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Length == 2 && values[0] is Brush && values[1] is bool)
            {
                var foreground = values[0] as Brush;
                var isValidServer = (bool)values[1];
                if (isValidServer)
                    return foreground;
            }
            return new SolidColorBrush(Colors.DarkRed);
        }
    }
}
