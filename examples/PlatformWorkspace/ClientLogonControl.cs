using System.Net;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Lantedor.Platform.Windows.Controls;

namespace Lantedor.Platform.Workspace.Client
{
    /// <summary>
    /// The log-on panel of the client application: the user name, password and directory that the user types (the command
    /// line fills them), a button that logs on with them and the last event of the log-on.
    /// </summary>
    public class ClientLogonControl : LogonControlBase
    {
        readonly PasswordBox m_password = new PasswordBox();

        public ClientLogonControl()
        {
            var logOn = new Button { Content = "Log on", IsDefault = true };
            logOn.Click += (sender, e) => Connect();
            var lastEvent = new TextBlock();
            lastEvent.SetBinding(TextBlock.TextProperty, "LastEvent");
            Content = new StackPanel
            {
                Margin = new Thickness(12),
                Width = 260,
                Children = { new Label { Content = "User name" }, Field("Username"), new Label { Content = "Password" }, m_password, new Label { Content = "Directory" }, Field("Directory"), logOn, lastEvent }
            };
            m_lastFocusedElement = m_password;
        }

        public override SecureString Password
        {
            get { return m_password.SecurePassword; }
            set { m_password.Password = value == null ? string.Empty : new NetworkCredential(string.Empty, value).Password; }
        }

        static TextBox Field(string property)
        {
            var field = new TextBox();
            field.SetBinding(TextBox.TextProperty, new Binding(property) { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            return field;
        }
    }
}
