// Stand-in for the WPF toolkit's authorization dialog (not available here; WPF, which does not run under Mono): asks a
// user who holds a privilege (a supervisor) for his name and password; the authorization is given when the directory
// accepts them and the user holds the privilege.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lantedor.DirectoryServer;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Windows.Controls
{
    public class AuthorizationDlg : CustomWindow.CustomWindow
    {
        readonly TextBox m_username = new TextBox();
        readonly PasswordBox m_password = new PasswordBox();
        IDatastoreProxy m_proxy;

        public AuthorizationDlg()
        {
            SizeToContent = SizeToContent.WidthAndHeight;
            var ok = new Button { Content = "OK", IsDefault = true };
            ok.Click += (sender, e) => DialogResult = true;
            var panel = new StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(new TextBlock { Text = "User name" });
            panel.Children.Add(m_username);
            panel.Children.Add(new TextBlock { Text = "Password" });
            panel.Children.Add(m_password);
            panel.Children.Add(ok);
            Content = panel;
        }

        public void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
            m_proxy = workspace.Proxy;
        }

        /// <summary>
        /// Asks for the authorization; true when the user given holds the privilege.
        /// </summary>
        public bool RequestAuthorization(Privilege privilege)
        {
            Title = privilege.ToPrettyString();
            return ShowDialog() == true && IsAuthorized(m_username.Text, m_password.Password, privilege);
        }

        bool IsAuthorized(string username, string password, Privilege privilege)
        {
            InProcessDirectory directory = InProcessDirectory.Default;
            if (!directory.IsValidLogon(username, password))
            {
                return false;
            }
            DirectoryEntity user = directory.OfType(EntityType.User.ToString()).FirstOrDefault(e => string.Equals(e.Name, username, StringComparison.OrdinalIgnoreCase));
            return user != null && m_proxy.SecurityManager.IsPrivilegeGranted(privilege.Id, user.Guid, Guid.Empty);
        }
    }
}
