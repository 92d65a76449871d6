/*
 * Shows a selectable list of entities in a modal popup and returns the Guids the user picked.
 * Initialize binds the list to an observable collection. SetEntities refills that collection with
 * one EntityItem per Guid, built from the workspace proxy. Cancel clears the selection before
 * closing, while save and double-click close with the selection intact, so GetSelectedEntities can
 * tell the two apart afterwards.
 */
using System.Collections.Generic;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls {
    using System.Windows;

    /// <summary>
    /// Popup listing entities for the user to select.
    /// </summary>
    public partial class EntityListPopup : ModalPopup {
        private readonly System.Collections.ObjectModel.ObservableCollection<EntityItem> m_entities = new System.Collections.ObjectModel.ObservableCollection<EntityItem>();

        public System.Windows.Controls.SelectionMode SelectionMode {
            get {
                return m_entityList.SelectionMode;
            }

            set {
                m_entityList.SelectionMode = value;
            }
        }

        public EntityListPopup() {
            InitializeComponent();
        }

        private void OnButtonCancelClick(object sender, System.Windows.RoutedEventArgs e) {
            // The empty selection left here is how callers detect a cancel.
            m_entityList.SelectedItems.Clear();
            this.Close();
        }

        private void OnButtonSaveClick(object sender, System.Windows.RoutedEventArgs e) {
            this.Close();
        }

        private void OnEntityListDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            this.Close();
        }

        public List<System.Guid> GetSelectedEntities() {
            List<System.Guid> entities = new List<System.Guid>();
            foreach (EntityItem entityItem in m_entityList.SelectedItems) {
                entities.Add(entityItem.Guid);
            }

            return entities;
        }

        public void SetEntities(System.Collections.Generic.IEnumerable<System.Guid> entities) {
            var workspaceSource = this.Workspace as IWorkspace;
            // Without an IWorkspace the method returns before clearing, so the entities already
            // shown stay listed.
            if (workspaceSource == null) {
                return;
            }

            m_entities.Clear();
            foreach (var guid in entities) {
                m_entities.Add(new EntityItem(workspaceSource.Proxy, guid));
            }
        }

        protected override void Initialize() {
            base.Initialize();
            m_entityList.Initialize(this.Workspace as IWorkspace);
            // Because the source is observable, later SetEntities calls update the list without
            // rebinding.
            m_entityList.ItemsSource = m_entities;
        }
    }
}
