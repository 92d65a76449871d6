using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Logique d'interaction pour EntityTabControl.xaml
    /// </summary>
    public partial class EntityTabControl : UserControl, IDisposable
    {
        #region "Fields"

        /// <summary>
        /// Used to Identify AddTabClicked event
        /// </summary>
        public event EventHandler<MouseButtonEventArgs> AddTabClicked;    
        /// <summary>
        /// Used to identify EntityAdded event
        /// </summary>
        public event EventHandler<EntityTabAddedEventArgs> EntityAdded; 
        /// <summary>
        /// Used to indentify EntityRemoved Event
        /// </summary>
        public event EventHandler<EntityTabRemovedEventArgs> EntityRemoved;
        /// <summary>
        /// Used to indentify the TabSelectonChanged Event
        /// </summary>
        public event EventHandler<TabSelectionChangedEventArgs> TabSelectionChanged; 
        /// <summary>
        /// List of entity items
        /// </summary>
        private readonly List<Guid> m_entities = new List<Guid>();
        /// <summary>
        /// Used to identify EntityType property
        /// </summary>
        public static readonly DependencyProperty EntityTypeProperty =
            DependencyProperty.Register("EntityType", typeof(EntityType), typeof(EntityTabControl),
                                        new PropertyMetadata(EntityType.Undefined));
        /// <summary>
        /// Used to identify IsAddSupported property
        /// </summary>
        public static readonly DependencyProperty IsAddSupportedProperty =
            DependencyProperty.Register("IsAddSupported", typeof(bool), typeof(EntityTabControl),
                                        new PropertyMetadata(true));
        /// <summary>
        /// Used to identify IsRemoveSupported property
        /// </summary>
        public static readonly DependencyProperty IsRemoveSupportedProperty =
            DependencyProperty.Register("IsRemoveSupported", typeof(bool), typeof(EntityTabControl),
                                        new PropertyMetadata(true));
        /// <summary>
        /// Used to identify MaximumCount property
        /// </summary>
        public static readonly DependencyProperty MaximumCountProperty =
            DependencyProperty.Register("MaximumCount", typeof(int), typeof(EntityTabControl),
                                        new PropertyMetadata(int.MaxValue));
        /// <summary>
        /// Used to identify MinimumCount property
        /// </summary>
        public static readonly DependencyProperty MinimumCountProperty =
            DependencyProperty.Register("MinimumCount", typeof(int), typeof(EntityTabControl),
                                        new PropertyMetadata(0));
        #endregion

        #region "Properties"

        /// <summary>
        /// Gets or sets the text which appears on the AddTabHeader
        /// </summary>
        public string AddTabHeaderText
        {
            get { return m_configurationTabControl.AddTabHeaderText; }
            set { m_configurationTabControl.AddTabHeaderText = value; }
        }

        /// <summary>
        /// Determines if items can be added to the tab control
        /// </summary>
        public bool CanAddItems
        {
            get { return m_configurationTabControl.CanAddItems; }
        }

        /// <summary>
        /// Gets the number of tabs in the tab control
        /// </summary>
        public int Count
        {
            get { return m_configurationTabControl.Count; }
        }

        /// <summary>
        /// List of entities
        /// </summary>
        public ReadOnlyCollection<Guid> Entities
        {
            get { return new ReadOnlyCollection<Guid>(m_entities); }
        }

        /// <summary>
        /// Gets the list of EntityTabItems in the EntityTabControl
        /// </summary>
        public IList<EntityTabItem> EntityItems
        {
            get
            {
                IList<EntityTabItem> entityItems = new List<EntityTabItem>();
                foreach (ConfigurationTabItem tabItem in m_configurationTabControl.Items)
                {
                    if (tabItem is EntityTabItem)
                        entityItems.Add(tabItem as EntityTabItem);
                }

                return entityItems;
            }
        }

        /// <summary>
        /// Gets or sets the EntityType.
        /// </summary>
        public EntityType EntityType
        {
            get { return (EntityType)GetValue(EntityTypeProperty); }
            set { SetValue(EntityTypeProperty, value); }
        }

        /// <summary>
        /// Determines if the Add button is shown
        /// </summary>
        public bool IsAddSupported
        {
            get { return (bool)GetValue(IsAddSupportedProperty); }
            set { SetValue(IsAddSupportedProperty, value); }
        }

        /// <summary>
        /// Determines if the Remove button is shown
        /// </summary>
        public bool IsRemoveSupported
        {
            get { return (bool)GetValue(IsRemoveSupportedProperty); }
            set { SetValue(IsRemoveSupportedProperty, value); }
        }

        /// <summary>
        /// Gets or sets the maximum number of items in the tab control
        /// </summary>
        public int MaximumCount
        {
            get { return (int)GetValue(MaximumCountProperty); }
            set { SetValue(MaximumCountProperty, value); }
        }

        /// <summary>
        /// Gets or sets the minimum number of items in the tab control
        /// </summary>
        public int MinimumCount
        {
            get { return (int)GetValue(MinimumCountProperty); }
            set { SetValue(MinimumCountProperty, value); }
        }

        /// <summary>
        /// Gets the guid of the selected entity
        /// </summary>
        public Guid SelectedEntity { get; private set; }

        /// <summary>
        /// Gets the selected tab in the tab control
        /// </summary>
        public ConfigurationTabItem SelectedItem
        {
            get { return m_configurationTabControl.SelectedItem; }
        }

        /// <summary>
        /// Gets or sets where the tab buttons are to be displayed
        /// </summary>
        public Dock TabsPosition
        {
            get { return m_configurationTabControl.TabsPosition; }
            set { m_configurationTabControl.TabsPosition = value; }
        }

        /// <summary>
        /// property to expose the workspace instance
        /// </summary>
        public IWorkspace Workspace { get; private set; }
        #endregion

        #region "Constructor"

        /// <summary>
        /// Default constructor.
        /// </summary>
        public EntityTabControl()
        {
            InitializeComponent();
        }
        #endregion

        #region "Event Handlers"

        /// <summary>
        /// Raises the EntityAdded event
        /// </summary>
        /// <param name="entityGuid">Entity guid</param>
        /// <param name="itemIndex">Entity index</param>
        private void OnEntityAdded(Guid entityGuid, int itemIndex)
        {
            if (EntityAdded != null)
                EntityAdded(this, new EntityTabAddedEventArgs(entityGuid, itemIndex));
        }

        /// <summary>
        /// Raises the EntityRemoved event
        /// </summary>
        /// <param name="entityGuid">Entity guid</param>
        /// <param name="itemIndex">Entity index</param>
        private void OnEntityRemoved(Guid entityGuid, int itemIndex)
        {
            if (EntityRemoved != null)
                EntityRemoved(this, new EntityTabRemovedEventArgs(entityGuid, itemIndex));
        }

        /// <summary>
        /// Raises the TabSelectionChanged event
        /// </summary>
        /// <param name="e">TabSelectionEventArgs</param>
        private void OnSelectionChanged(TabSelectionChangedEventArgs e)
        {
            if (TabSelectionChanged != null)
                TabSelectionChanged(this, e);
        }

        /// <summary>
        /// Called when AddTabClicked event is fired by TabControl
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">MouseButtonEventArgs</param>
        private void OnTabControlAddTabClicked(object sender, MouseButtonEventArgs e)
        {
            if (AddTabClicked != null)
                AddTabClicked(this, e);

            // If event is not handled, open entity browser
            if (!e.Handled)
            {
                AddItem();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Called when ItemAdded event is fired by TabControl
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">TabItemAddedEventArgs</param>
        private void OnTabControlItemAdded(object sender, TabItemAddedEventArgs e)
        {
            EntityTabItem tabItem = m_configurationTabControl.Items[e.ItemIndex] as EntityTabItem;
            if (tabItem != null && tabItem.EntityItem != null && !m_entities.Contains(tabItem.EntityItem.Guid))
            {
                m_entities.Add(tabItem.EntityItem.Guid);
                OnEntityAdded(tabItem.EntityItem.Guid, e.ItemIndex);
            }
        }

        /// <summary>
        /// Called when ItemRemoved event is fired by TabControl
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">TabItemRemovedEventArgs</param>
        private void OnTabControlItemRemoved(object sender, TabItemRemovedEventArgs e)
        {
            // Check the index of the removed tab matches a known entity
            if (e.ItemIndex > -1 && e.ItemIndex < m_entities.Count)
            {
                Guid guid = m_entities[e.ItemIndex];
                m_entities.Remove(guid);
                OnEntityRemoved(guid, e.ItemIndex);
            }
        }

        /// <summary>
        /// Called when SelectionChanged event is fired by TabControl
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">TabSelectionChangedEventArgs</param>
        private void OnTabControlSelectionChanged(object sender, TabSelectionChangedEventArgs e)
        {
            // Make sure the new tab is an EntityTabItem
            if (e.Item is EntityTabItem)
            {
                // Update SelectedEntity
                SelectedEntity = (e.Item as EntityTabItem).EntityItem.Guid;
                OnSelectionChanged(e);
            }
            else
                SelectedEntity = Guid.Empty;
        }
        #endregion

        #region "Methods"

        /// <summary>
        /// Adds a default entity to the ConfigurationTabControl.
        /// </summary>
        /// <param name="entityGuid"> Default entity Guid.</param>
        public void AddDefaultEntity(Guid entityGuid)
        {
            //Get the EntityItem and make sure it exists 
            EntityItem entityItem = new EntityItem(Workspace.Proxy, entityGuid);
            if (entityItem.Type != EntityType.Undefined)
            {
                //Add the new tab item
                EntityTabItem tabItem = new EntityTabItem(entityItem, true);
                m_configurationTabControl.AddDefaultItem(tabItem);
            }
        }

        /// <summary>
        /// Adds a list of new entities to the EntityTabControl.
        /// </summary>
        /// <param name="entityGuids">List of entity Guids.</param>
        public void AddEntity(IList<Guid> entityGuids)
        {
            try
            {
                m_configurationTabControl.IsInitializing = true;

                foreach (Guid guid in entityGuids)
                {
                    if (Entities.Contains(guid) == false)
                        AddEntity(guid);
                }
            }
            finally
            {
                m_configurationTabControl.IsInitializing = false;
            }
        }

        /// <summary>
        /// Adds a new entity in the EntityTabControl.
        /// </summary>
        /// <param name="entityGuid">Entity Guid.</param>
        public void AddEntity(Guid entityGuid)
        {
            //Get the EntityItem and make sure it exists 
            EntityItem entityItem = new EntityItem(Workspace.Proxy, entityGuid);
            if (entityItem.Type != EntityType.Undefined)
            {
                //Add the new tab item
                EntityTabItem tabItem = new EntityTabItem(entityItem);
                m_configurationTabControl.AddItem(tabItem);
            }
        }

        /// <summary>
        /// Clears all the tabs from the EntityTabControl.
        /// </summary>
        public void Clear()
        {
            SelectedEntity = Guid.Empty;
            m_configurationTabControl.Clear();
        }

        /// <summary>
        /// Gets a control defined in the the template for a given guid
        /// </summary>
        /// <param name="guid">guid of entity.</param>
        /// <returns>Entity attached to the given guid.</returns>
        public object GetEntityControl(Guid guid)
        {
            int index = m_entities.IndexOf(guid);
            if (index > -1 && index < m_configurationTabControl.Count)
                return m_configurationTabControl.GetItemControl(index);
            else
                return null;
        }

        public void Initialize(IWorkspace workspace, EntityType entityType)
        {
            this.Workspace = workspace;
            this.EntityType = entityType;
        }

        /// <summary>
        /// Removes a specific entity from the EntityTabControl.
        /// </summary>
        /// <param name="guid">The guid of the entity to be removed.</param>
        public void RemoveEntity(Guid guid)
        {
            int index = m_entities.IndexOf(guid);
            if (index > -1 && index < m_configurationTabControl.Count)
                m_configurationTabControl.RemoveItem(index);
        }

        /// <summary>
        /// Selects the entity tab
        /// </summary>
        /// <param name="guid"> entity guid</param>
        public void SelectEntity(Guid guid)
        {
            int index = m_entities.IndexOf(guid);
            if (index > -1 && index < m_configurationTabControl.Count)
                m_configurationTabControl.SelectItem(index);
        }

        /// <summary>
        /// Forces the selection of a tab item based on it's index.
        /// </summary>
        /// <param name="index">The index of the tab to be selected.</param>
        public void SelectItem(int index)
        {
            if (index > -1 && index < m_configurationTabControl.Count)
                m_configurationTabControl.SelectItem(index);
        }

        /// <summary>
        /// Updates the tab header of an item based on it's EntityGuid.
        /// </summary>
        /// <param name="guid">The guid that belongs to the tab item.</param>
        public void UpdateEntityItem(Guid guid)
        {
            //If item does not exist, do nothing
            if (!m_entities.Contains(guid)) return;

            //Get the corresponding tab item
            int index = m_entities.IndexOf(guid);
            if (index > -1 && index < m_configurationTabControl.Count)
            {
                ConfigurationTabItem item = m_configurationTabControl.Items[index];
                if (item is EntityTabItem && (item as EntityTabItem).IsAddTab == false)
                    (item as EntityTabItem).EntityItem.Update();
            }
        }

        public void Dispose()
        {
            if (m_configurationTabControl != null)
            {
                m_configurationTabControl.Dispose();
                m_configurationTabControl = null;
            }
        }

        private void AddItem()
        {
            using (EntityBrowserDlg entityBrowserDialog = new EntityBrowserDlg())
            {
                entityBrowserDialog.Initialize(Workspace);
                entityBrowserDialog.ActionText = TLanguage.GetString(TLanguage.Strings.Add);
                entityBrowserDialog.EntityTypes.Add(EntityType, new byte[0]);

                foreach (Guid guid in m_entities)
                    entityBrowserDialog.ExcludedEntities.Add(guid);

                bool? result = entityBrowserDialog.ShowDialog();
                if (result.HasValue && result.Value)
                {
                    foreach (Guid guid in entityBrowserDialog.SelectedEntities)
                        AddEntity(guid);

                    if (m_configurationTabControl.Count > 1)
                        m_configurationTabControl.SelectItem(m_configurationTabControl.Count - 1);
                }
            }
        }
        #endregion
    }
}
