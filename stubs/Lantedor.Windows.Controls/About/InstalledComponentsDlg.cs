// Stand-in for the WPF toolkit's About dialogs (not available here): lists what is installed of the product, from its
// application data (title, version, edition, updates) and the assemblies that the program loaded.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Windows.Data.Application;

namespace Lantedor.Windows.Controls.About
{
    public class InstalledComponentsDlg : CustomWindow.CustomWindow
    {
        private readonly ListBox m_components = new ListBox { MinWidth = 400, MinHeight = 250 };
        private ApplicationData m_data;

        public InstalledComponentsDlg()
        {
            Content = m_components;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
        }

        /// <summary>
        /// Gets or sets the application data whose components are listed.
        /// </summary>
        public ApplicationData Data
        {
            get { return m_data; }
            set
            {
                m_data = value;
                m_components.Items.Clear();
                if (value == null)
                {
                    return;
                }
                Title = value.Title;
                m_components.Items.Add(string.Format("{0} {1} {2}", value.ShortTitle, value.VersionString, value.Edition).Trim());
                foreach (ProductUpdate update in value.Updates)
                {
                    m_components.Items.Add(string.Format("{0} ({1:d})", update.Name, update.InstallDate));
                }
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName()).OrderBy(a => a.Name))
                {
                    m_components.Items.Add(string.Format("{0} {1}", assembly.Name, assembly.Version));
                }
            }
        }
    }
}
