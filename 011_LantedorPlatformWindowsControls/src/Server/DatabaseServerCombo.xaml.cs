/*
 * Lists the available database servers through an IBOServer and tracks the selected or typed one
 * in DatabaseServer. Initialize sets Server and calls Refresh while m_isInitialization suppresses
 * Modified. Refresh clears the list, writes DatabaseServer into the combo text, and starts both a
 * timer and BeginGetDatabaseServers. The callback builds a sorted list and posts it to the
 * dispatcher, which applies it only if m_asyncResult still matches. A timer tick or Cancel drops
 * the pending request. Modified is raised for DatabaseServer changes, text input and selection
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls.Server
{
    /// <summary>
    /// Interaction logic for DatabaseServerCombo.xaml
    /// </summary>
    public partial class DatabaseServerCombo
    {
        public static readonly DependencyProperty ComboBackgroundProperty = DependencyProperty.Register("ComboBackground", typeof(Brush), typeof(DatabaseServerCombo), new PropertyMetadata(Brushes.Black));
        public static readonly DependencyProperty DatabaseServerProperty = DependencyProperty.Register("DatabaseServer", typeof(string), typeof(DatabaseServerCombo),
            new PropertyMetadata(string.Empty, OnPropertyDatabaseServerChanged));
        public static readonly DependencyProperty IsEditableProperty = DependencyProperty.Register("IsEditable", typeof(bool), typeof(DatabaseServerCombo), new PropertyMetadata(true));
        private static readonly DependencyPropertyKey IsRefreshingPropertyKey = DependencyProperty.RegisterReadOnly("IsRefreshing", typeof(bool), typeof(DatabaseServerCombo),
            new PropertyMetadata(false));
        public static readonly DependencyProperty IsValidServerProperty = DependencyProperty.Register("IsValidServer", typeof(bool), typeof(DatabaseServerCombo), new PropertyMetadata(false));
        public static readonly DependencyProperty TimeoutProperty = DependencyProperty.Register("Timeout", typeof(TimeSpan), typeof(DatabaseServerCombo), new PropertyMetadata(TimeSpan.FromSeconds(15.0)));

        private readonly ObservableCollection<string> m_databaseServers = new ObservableCollection<string>();
        private readonly DispatcherTimer m_timer = new DispatcherTimer();

        private IBOServer m_boServer;
        private IAsyncResult m_asyncResult;
        /// <summary>
        /// True only while Initialize runs, so the setup's own changes do not raise Modified.
        /// </summary>
        private bool m_isInitialization;

        public DatabaseServerCombo()
        {
            InitializeComponent();

            m_timer.Tick += OnTimerTimeoutTick;
            m_timer.Interval = Timeout;
        }

        public Brush ComboBackground
        {
            get { return (Brush)GetValue(ComboBackgroundProperty); }
            set { SetValue(ComboBackgroundProperty, value); }
        }

        public string DatabaseServer
        {
            get { return (string)GetValue(DatabaseServerProperty); }
            set { SetValue(DatabaseServerProperty, value); }
        }

        /// <summary>
        /// List of the available database servers.
        /// </summary>
        public ObservableCollection<string> DatabaseServers
        {
            get { return m_databaseServers; }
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

        public bool IsValidServer
        {
            get { return (bool)GetValue(IsValidServerProperty); }
            private set { SetValue(IsValidServerProperty, value); }
        }

        public IBOServer Server
        {
            get { return m_boServer; }
            private set { m_boServer = value; IsValidServer = (m_boServer != null); }
        }

        /// <summary>
        /// A plain property that is read at each Refresh and passed to BeginGetDatabaseServers, so
        /// a change applies from the next request.
        /// </summary>
        public bool ExpandLocalOnly { get; set; }

        public TimeSpan Timeout
        {
            get { return (TimeSpan)GetValue(TimeoutProperty); }
            set { SetValue(TimeoutProperty, value); }
        }

        public event EventHandler Modified;

        public void Initialize(IBOServer server)
        {
            if (server == null)
                throw new ArgumentNullException("server");

            // The flag covers only what runs synchronously inside Refresh. The results arrive
            // later, after it is reset.
            m_isInitialization = true;
            Server = server;
            Refresh();
            m_isInitialization = false;
        }

        public void Cancel()
        {
            m_asyncResult = null;
            m_timer.Stop();
            IsRefreshing = false;
        }

        public void Refresh()
        {
            // One request at a time: a call made while one is pending returns without clearing the
            // list.
            if (IsRefreshing || m_asyncResult != null)
                return;

            m_databaseServers.Clear();
            // Emptying the item list can disturb the editable combo's text, so the current
            // DatabaseServer is written back into it.
            m_combo.Text = DatabaseServer;

            // Unlike the database list, no server name is needed; only Server must be set.
            if (Server != null)
            {
                m_timer.Interval = Timeout;
                m_timer.Start();

                m_asyncResult = Server.BeginGetDatabaseServers(ExpandLocalOnly, OnDatabaseServersReceived, null);
                IsRefreshing = true;
            }
        }

        private void FireModified()
        {
            // Skipped during Initialize and when nothing is subscribed.
            if (!m_isInitialization && Modified != null)
                Modified(this, EventArgs.Empty);
        }

        private void OnDatabaseServerChanged()
        {
            FireModified();
        }

        private static void OnPropertyDatabaseServerChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var ctl = sender as DatabaseServerCombo;
            if (ctl != null)
                ctl.OnDatabaseServerChanged();
        }

        private void OnButtonRefreshClick(object sender, RoutedEventArgs e)
        {
            Refresh();
        }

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

        /// <summary>
        /// Same flow as the database list: any exception from EndGetDatabaseServers is swallowed
        /// and gives an empty list. The sorted copy is then applied on the dispatcher.
        /// </summary>
        private void OnDatabaseServersReceived(IAsyncResult ar)
        {
            var databaseServers = new List<string>();
            if (Server != null && ar.IsCompleted)
            {
                try
                {
                    var enumerable = Server.EndGetDatabaseServers(ar);
                    if (enumerable != null)
                    {
                        databaseServers.AddRange(enumerable);
                    }
                }
                catch { }
            }
            databaseServers.Sort();
            Action a = () =>
                {
                    // Both operands are typed as IAsyncResult, so != compares references. Results
                    // from a cancelled, timed-out or replaced request are dropped.
                    if (m_asyncResult != ar)
                        return;

                    m_asyncResult = null;
                    m_timer.Stop();

                    m_databaseServers.Clear();

                    foreach (var item in databaseServers)
                    {
                        m_databaseServers.Add(item);
                    }

                    // Cleared only after the list is refilled, so a Refresh cannot start while the
                    // list is partly filled.
                    IsRefreshing = false;
                };

            Dispatcher.BeginInvoke(a);
        }

        /// <summary>
        /// PreviewTextInput fires before the typed text reaches the combo, so Modified is raised on
        /// each keystroke before the text updates.
        /// </summary>
        private void OnComboPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            FireModified();
        }

        /// <summary>
        /// Choosing an item from the list also raises Modified, even when DatabaseServer itself is
        /// left unchanged.
        /// </summary>
        private void OnComboSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FireModified();
        }
    }
}
