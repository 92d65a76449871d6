/*
 * Lets the user pick macro entities in an embedded entity browser and start them. The constructor
 * sets up the browser to list and select only macros. The StartMacros command is enabled only when
 * the workspace is connected and the user holds the execute privilege on every selected item.
 * Running the command starts each selected item that resolves to a macro, then closes the dialog.
 */
using CommandBinding = System.Windows.Input.CommandBinding;
using CanExecuteRoutedEventArgs = System.Windows.Input.CanExecuteRoutedEventArgs;
using ExecutedRoutedEventArgs = System.Windows.Input.ExecutedRoutedEventArgs;
using RoutedUICommand = System.Windows.Input.RoutedUICommand;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;
using System;
using System.Windows;
using BOMacro = Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOMacro;
using EntityType = Lantedor.Synergis.Common.Enumerations.EntityType;
using Lantedor.Synergis.Common.Enumerations;
using System.Collections.Generic;

namespace Lantedor.Platform.Windows.Controls.Macro
{
    /// <summary>
    /// Interaction logic for ExecuteMacroDlg.xaml
    /// </summary>
    public sealed partial class ExecuteMacroDlg : WorkspaceWindow
    {
        /// <summary>
        /// Gets or sets the definition of a started command
        /// </summary>
        public static RoutedUICommand StartMacros { get; private set; }

        static ExecuteMacroDlg()
        {
            // Created once in the static constructor, so every dialog instance shares the same
            // command object.
            StartMacros = new RoutedUICommand("Start macros", "StartMacros", typeof(ExecuteMacroDlg));
        }

        /// <summary>
        /// Creates a new instance of ExecuteMacrodlg
        /// </summary>
        public ExecuteMacroDlg(IWorkspace workspace)
        {
            InitializeComponent();
            // Runs before the browser setup below, which reads Workspace.
            Initialize(workspace);

            if (m_entityBrowser != null)
            {
                m_entityBrowser.DataContext = this;
                m_entityBrowser.Initialize(Workspace);
                m_entityBrowser.ViewType = typeof(EntityBrowserFlatView);
                // Clearing the type lists first replaces whatever the browser held before, so only
                // macros are listed and selectable. The macro type is added with an empty byte
                // array.
                m_entityBrowser.EntityTypes.Clear();
                m_entityBrowser.EntityTypes.Add(EntityType.Macro, Array.Empty<byte>());
                m_entityBrowser.SelectableEntityTypes.Clear();
                m_entityBrowser.SelectableEntityTypes.Add(EntityType.Macro);
                // Refreshes after the type filters are set, so the listing reflects the macro-only
                // view.
                m_entityBrowser.Refresh();
            }
        }

        /// <summary>
        /// Calls all dispose functions for all managed and unmanaged resources
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (m_entityBrowser != null)
            {
                m_entityBrowser.Dispose();
                // Nulling the field makes the command handlers and any repeated Dispose call skip
                // the browser.
                m_entityBrowser = null;
            }

            base.Dispose(disposing);
        }

        private void OnButtonStopClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OnStartMacrosCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // When there is no browser or the workspace is disconnected, the event stays unhandled
            // and CanExecute keeps its default of false.
            if (m_entityBrowser != null && Workspace != null && Workspace.IsConnected == true)
            {
                e.Handled = true;

                IList<Guid> selectedItems = m_entityBrowser.SelectedEntities;

                if (selectedItems != null && selectedItems.Count > 0)
                {
                    foreach (Guid item in selectedItems)
                    {
                        // One item without the privilege returns early and keeps the command
                        // disabled. For example, with three items selected and one lacking it,
                        // CanExecute stays false. An empty selection also leaves it false.
                        if (Workspace.Privileges.HasPrivilege(item, Privilege.ExecuteMacros) == false)
                        {
                            return;
                        }
                    }

                    e.CanExecute = true;
                }
            }
        }

        private void OnStartMacrosExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (m_entityBrowser != null && Workspace != null && Workspace.IsConnected == true)
            {
                IList<Guid> selectedItems = m_entityBrowser.SelectedEntities;

                if (selectedItems != null && selectedItems.Count > 0)
                {
                    foreach (Guid item in selectedItems)
                    {
                        // Guids that do not resolve to a macro are skipped.
                        BOMacro macro = Proxy.EntityManager.GetEntity<BOMacro>(item);

                        if (macro != null)
                        {
                            Workspace.Proxy.MacroManager.BeginExecuteMacro(macro.EntityGuid);
                            Close();
                        }
                    }
                }
            }
        }
    }
}
