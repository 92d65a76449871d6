// Stand-in for the WPF toolkit's options dialog (not available here; WPF, which does not run under Mono): lists the
// options extensions of the workspace (those not excluded), one selected; Import reads an options file into all of
// them (every persistence) and tells the result (ImportingDone); Export writes them to a file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Windows.Data.Options;
using Lantedor.Workspace;
using Lantedor.Workspace.Options;

namespace Lantedor.Windows.Controls.Options
{
    public class OptionsDlg : CustomWindow.CustomWindow
    {
        static readonly Type[] s_persistences = { typeof(LocalPersistenceAttribute), typeof(MachinePersistenceAttribute), typeof(UserPersistenceAttribute) };

        readonly ListBox m_extensions = new ListBox();
        IWorkspace m_workspace;
        List<string> m_excludedSectionNames = new List<string>();

        public OptionsDlg()
        {
            Width = 640;
            Height = 480;
            var import = new Button { Content = "Import..." };
            import.Click += (sender, e) => ImportFromFile();
            var export = new Button { Content = "Export..." };
            export.Click += (sender, e) => ExportToFile();
            var close = new Button { Content = "Close" };
            close.Click += (sender, e) => Cancel();
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(import);
            buttons.Children.Add(export);
            buttons.Children.Add(close);
            var panel = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(buttons);
            panel.Children.Add(m_extensions);
            Content = panel;
        }

        public event EventHandler<ImportingDoneEventArgs> ImportingDone;

        public void Initialize(IWorkspace workspace, List<string> excludedSectionNames, string selectedExtensionName)
        {
            m_workspace = workspace;
            m_excludedSectionNames = excludedSectionNames ?? new List<string>();
            RefreshExtensions();
            SetCurrentExtension(selectedExtensionName);
        }

        /// <summary>
        /// Lists the extensions of the workspace again.
        /// </summary>
        public void RefreshExtensions()
        {
            object selected = m_extensions.SelectedItem;
            m_extensions.ItemsSource = Extensions().Select(extension => extension.Name).ToList();
            m_extensions.SelectedItem = selected;
        }

        public void SetCurrentExtension(string name)
        {
            m_extensions.SelectedItem = Extensions().Select(extension => extension.Name).FirstOrDefault(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Closes the dialog; the options are saved as they were changed.
        /// </summary>
        public void Cancel()
        {
            if (IsVisible)
            {
                Close();
            }
        }

        void ImportFromFile()
        {
            var dialog = new Microsoft.Win32.OpenFileDialog { Filter = "Options (*.xml)|*.xml" };
            if (dialog.ShowDialog(this) == true)
            {
                bool result = m_workspace.Options.Import(File.ReadAllText(dialog.FileName), s_persistences, Extensions().ToList(), out string log);
                ImportingDone?.Invoke(this, new ImportingDoneEventArgs(result, log));
            }
        }

        void ExportToFile()
        {
            var dialog = new Microsoft.Win32.SaveFileDialog { Filter = "Options (*.xml)|*.xml" };
            if (dialog.ShowDialog(this) == true)
            {
                File.WriteAllText(dialog.FileName, m_workspace.Options.Export(s_persistences, Extensions().ToList()));
            }
        }

        IEnumerable<IOptionsExtension> Extensions()
        {
            return m_workspace == null ? Enumerable.Empty<IOptionsExtension>() : m_workspace.Options.Where(extension => !m_excludedSectionNames.Contains(extension.Name));
        }
    }
}
