using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls.UnitExtensions.Model;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Services;

namespace Lantedor.Platform.Windows.Controls.UnitExtensions
{
    /// <summary>
    /// Interaction logic for AddExtensionsDlg.xaml
    /// </summary>
    public partial class AddExtensionsDlg : WorkspaceWindow
    {

        #region Private variables

        //List of compatible unit extensions
        private readonly ObservableCollection<ExtensionItem> m_extensions = new ObservableCollection<ExtensionItem>();
        //Collection view to sort and filter the unit extensions
        private readonly ICollectionView m_extensionsView;
        //Selected extensions, this is the result
        public List<ExtensionItem> m_selectedExtensions = new List<ExtensionItem>();

        #endregion

        #region Properties for binding

        public ObservableCollection<ExtensionItem> Extensions { get { return m_extensions; } }

        public ICollectionView ExtensionsView { get { return m_extensionsView; } }

        public List<ExtensionItem> SelectedExtensions { get { return m_selectedExtensions; } }

        #endregion




        /// <summary>
        /// Constructor
        /// </summary>
        public AddExtensionsDlg()
        {
            m_extensionsView = CollectionViewSource.GetDefaultView(m_extensions);

            m_extensionsView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

            InitializeComponent();
        }

        /// <summary>
        /// Initializes this dialog
        /// </summary>
        /// <param name="workspace">The workspace</param>
        /// <param name="unitType">The unit type that the compatible extensions must be of</param>
        /// <param name="excludedExtensions">Extensions that are already added without a specific id</param>
        public void Initialize(IWorkspace workspace, UnitType unitType, List<Guid> excludedExtensions)
        {
            Initialize(workspace);
            IUnitExtensionService service = Workspace.Services.Get<IUnitExtensionService>();
            if (service == null) return;
            // Create a copy so that if the exclusion list is being changed during the execution of this loop, It won't cause an exception
            HashSet<Guid> exceptionList = new HashSet<Guid>();
            if (excludedExtensions != null)
            {
                exceptionList = new HashSet<Guid>(excludedExtensions);
            }
            foreach (var extension in service.Extensions)
            {
                if (extension.IsVisible && !exceptionList.Contains(extension.Id) && extension.Type == unitType && extension.Name != "Archiver")//Do not add an extension to archive videos
                {
                    ExtensionItem extensionItem = new ExtensionItem(extension);
                    if (m_extensions.Contains(extensionItem))
                        continue;

                    m_extensions.Add(extensionItem);
                }
            }
        }

        #region UI Events

        private void OnButtonCancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void OnButtonOkClick(object sender, RoutedEventArgs e)
        {
            SelectedExtensions.Clear();
            SelectedExtensions.AddRange(m_listExtensions.SelectedItems.Cast<ExtensionItem>());
            DialogResult = true;
            Close();
        }

        private void OnExtensionDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem item = sender as ListBoxItem;
            if (item == null)
                return;

            ExtensionItem extension = item.Content as ExtensionItem;
            if (extension == null)
                return;

            SelectedExtensions.Add(extension);
            e.Handled = true;
            DialogResult = true;
            Close();
        }

        private void OnExtensionsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OkButton.IsEnabled = m_listExtensions.SelectedItems.Count > 0;
        }
        #endregion

    }
}
