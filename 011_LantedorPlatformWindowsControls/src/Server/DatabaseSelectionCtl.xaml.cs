/*
 * Lets the user pick a database with m_comboDatabaseServer, m_comboDatabaseInstance, and user name
 * and password fields. Initialize takes DatabaseServer from the server's default, initializes both
 * combos with null credentials, then sets IsAzure from the server name. Editing the user name or
 * password pushes both values to m_comboDatabaseInstance and refreshes it. IsAzure turning false
 * clears both fields. IsValidDatabaseName mirrors the instance combo and is reported through
 * IsValidDatabaseNameChanged only when it changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Data;

namespace Lantedor.Platform.Windows.Controls.Server
{
    /// <summary>
    /// Interaction logic for DatabaseSelectionCtl.xaml
    /// </summary>
    public partial class DatabaseSelectionCtl : IDisposable
    {
        public static readonly DependencyProperty DatabasePasswordProperty = DependencyProperty.Register("DatabasePassword", typeof(string), typeof(DatabaseSelectionCtl), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty DatabaseProperty = DependencyProperty.Register("Database",typeof(string),typeof(DatabaseSelectionCtl),new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty DatabaseServerProperty = DependencyProperty.Register("DatabaseServer", typeof(string), typeof(DatabaseSelectionCtl), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty DatabaseUserNameProperty = DependencyProperty.Register("DatabaseUserName", typeof(string), typeof(DatabaseSelectionCtl), new PropertyMetadata(string.Empty));
        /// <summary>
        /// Defaults to false; the change callback forwards to the instance method, which acts only
        /// when the new value is false.
        /// </summary>
        public static readonly DependencyProperty IsAzureProperty = DependencyProperty.Register("IsAzure", typeof(bool), typeof(DatabaseSelectionCtl), new PropertyMetadata(false, OnIsAzurePropertyChanged));
        private static void OnIsAzurePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DatabaseSelectionCtl)?.OnIsAzurePropertyChanged(e);
        }

        public DatabaseSelectionCtl()
        {
            InitializeComponent();
        }

        public string Database
        {
            get { return (string)GetValue(DatabaseProperty); }
            set { SetValue(DatabaseProperty, value); }
        }

        public string DatabasePassword
        {
            get { return (string)GetValue(DatabasePasswordProperty); }
            set { SetValue(DatabasePasswordProperty, value); }
        }

        public string DatabaseServer
        {
            get { return (string)GetValue(DatabaseServerProperty); }
            set { SetValue(DatabaseServerProperty, value); }
        }

        public string DatabaseUserName
        {
            get { return (string)GetValue(DatabaseUserNameProperty); }
            set { SetValue(DatabaseUserNameProperty, value); }
        }

        public bool IsAzure
        {
            get { return (bool)GetValue(IsAzureProperty); }
            set { SetValue(IsAzureProperty, value); }
        }

        /// <summary>
        /// A plain property that starts false, while the combo's flag starts true. The first
        /// Modified with a legal name therefore flips it to true and raises
        /// IsValidDatabaseNameChanged.
        /// </summary>
        public bool IsValidDatabaseName { get; private set; }

        public event Action<bool> IsValidDatabaseNameChanged;

        public void Dispose()
        {
            m_comboDatabaseInstance.Dispose();
        }

        void OnDatabaseInstanceModified(object sender, EventArgs e)
        {
            // Copies the combo's flag and raises the event only on a real change, so repeated
            // Modified events with the same validity stay silent.
            if (IsValidDatabaseName != m_comboDatabaseInstance.IsValidDatabaseName)
            {
                IsValidDatabaseName = m_comboDatabaseInstance.IsValidDatabaseName;
                if (IsValidDatabaseNameChanged != null)
                    IsValidDatabaseNameChanged(IsValidDatabaseName);
            }
        }

        void OnDatabasePasswordChanged(object sender, RoutedEventArgs e)
        {
            // PasswordBox.Password is not a dependency property, so it is copied into
            // DatabasePassword by hand. The comparison skips the credential push and refresh when
            // the value is unchanged.
            if (DatabasePassword != m_textPassword.Password)
            {
                DatabasePassword = m_textPassword.Password;

                m_comboDatabaseInstance.SetCredentials(m_textUserName.Text, m_textPassword.Password);
                m_comboDatabaseInstance.Refresh();
            }
        }

        void OnDatabaseServerModified(object sender, EventArgs e)
        {
            // Derives IsAzure from the current server name with TSqlDatabaseHelper.IsAzure; a
            // change to it may clear the credential fields.
            IsAzure = TSqlDatabaseHelper.IsAzure(DatabaseServer);
        }

        void OnDatabaseUserNameChanged(object sender, RoutedEventArgs e)
        {
            // No equality check here, so each call pushes credentials and calls Refresh. Refresh
            // ignores the call while a request is pending.
            m_comboDatabaseInstance.SetCredentials(m_textUserName.Text, m_textPassword.Password);
            m_comboDatabaseInstance.Refresh();
        }

        private void OnIsAzurePropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (!IsAzure)
            {
                // Both fields are emptied, and the combo's stored credentials are set to empty
                // strings rather than null.
                m_textPassword.Password = "";
                m_textUserName.Text = "";
                m_comboDatabaseInstance.SetCredentials(m_textUserName.Text, m_textPassword.Password);
            }
        }

        public void Initialize(IBOServer server, DatabaseTypes databaseType)
        {
            if (server == null)
                throw new ArgumentNullException("server");

            // Throws before DatabaseServer is touched when server is null.
            DatabaseServer = server.DefaultDatabaseServer;
            m_comboDatabaseServer.Initialize(server);
            m_comboDatabaseInstance.Initialize(server, databaseType, null, null);
            // Computed last. If the name is not judged to be Azure, IsAzure keeps its default
            // false, no change callback fires, and the fields are left as they are.
            IsAzure = TSqlDatabaseHelper.IsAzure(DatabaseServer);
        }
    }
}
