using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Logique d'interaction pour ScheduleTabControl.xaml
    /// </summary>
    public partial class ScheduleTabControl : UserControl, IDisposable
    {
        #region "Fields"
        /// <summary>
        /// Defines the AddTabClicked event.
        /// </summary>
        public event EventHandler<MouseButtonEventArgs> AddTabClicked;
        /// <summary>
        /// Defines the ScheduleAdded event
        /// </summary>
        public event EventHandler<EntityTabAddedEventArgs> ScheduleAdded;
        /// <summary>
        /// Defines the ScheduleRemoved event
        /// </summary>
        public event EventHandler<EntityTabRemovedEventArgs> ScheduleRemoved;
        /// <summary>
        /// Defines the TabSelectionChanged event
        /// </summary>
        public event EventHandler<TabSelectionChangedEventArgs> TabSelectionChanged;
        /// <summary>
        /// Property definition
        /// </summary>
        public static readonly DependencyProperty MaximumCountProperty =
            DependencyProperty.Register("MaximumCount", typeof(int), typeof(ScheduleTabControl),
                                        new PropertyMetadata(Int32.MaxValue));
        /// <summary>
        /// Property definition
        /// </summary>
        public static readonly DependencyProperty MinimumCountProperty =
            DependencyProperty.Register("MinimumCount", typeof(int), typeof(ScheduleTabControl),
                                        new PropertyMetadata(0));
        #endregion

        #region "Properties"
        /// <summary>
        /// Indicates whether new items can be added to the tab control
        /// </summary>
        public bool CanAddItems
        {
            get { return m_entityTabControl.CanAddItems; }
        }
        /// <summary>
        /// Gets the number of items in the tab control
        /// </summary>
        public int Count
        {
            get { return m_entityTabControl.Count; }
        }

        /// <summary>
        /// Gets or sets the maximum number of tabs in the tab control
        /// </summary>
        public int MaximumCount
        {
            get { return (int)GetValue(MaximumCountProperty); }
            set { SetValue(MaximumCountProperty, value); }
        }
        /// <summary>
        /// Gets or sets the minimum number of tabs in the tab control
        /// </summary>
        public int MinimumCount
        {
            get { return (int)GetValue(MinimumCountProperty); }
            set { SetValue(MinimumCountProperty, value); }
        }

        /// <summary>
        /// Gets the guid of the selected entity
        /// </summary>
        public Guid SelectedEntity
        {
            get { return m_entityTabControl.SelectedEntity; }
        }

        /// <summary>
        /// Gets the selected tab item
        /// </summary>
        public ConfigurationTabItem SelectedItem
        {
            get { return m_entityTabControl.SelectedItem; }
        }
        /// <summary>
        /// Gets/Sets the position of the tabs in the tab control
        /// </summary>
        public Dock TabsPosition
        {
            get { return m_entityTabControl.TabsPosition; }
            set { m_entityTabControl.TabsPosition = value; }
        }
        #endregion

        #region "Constructor"
        /// <summary>
        /// Default constructor.
        /// </summary>
        public ScheduleTabControl()
        {
            InitializeComponent();
        }
        #endregion

        #region "Event Handlers"
        /// <summary>
        /// Called when the AddTabClicked event is fired
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">MouseButtonEventArgs</param>
        private void OnEntityTabControlAddTabClicked(object sender, MouseButtonEventArgs e)
        {
            if (AddTabClicked != null)
                AddTabClicked(this, e);
        }

        /// <summary>
        /// Called when the EntityAdded event is fired
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">EntityTabAddedEventArgs</param>
        private void OnEntityTabControlEntityAdded(object sender, EntityTabAddedEventArgs e)
        {
            OnScheduleAdded(e);
        }

        /// <summary>
        /// Called when the entity tab control's EntityRemoved event is fired.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">EntityTabRemovedEventArgs</param>
        private void OnEntityTabControlEntityRemoved(object sender, EntityTabRemovedEventArgs e)
        {
            OnScheduleRemoved(e);
        }

        /// <summary>
        /// Called when the TabSelectionChanged event is fired
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">TabSelectionChangedEventArgs</param>
        private void OnEntityTabControlSelectionChanged(object sender, TabSelectionChangedEventArgs e)
        {
            OnSelectionChanged(e);
        }

        /// <summary>
        /// Raises the ScheduleAdded event
        /// </summary>
        /// <param name="e">EntityTabAddedEventArgs</param>
        private void OnScheduleAdded(EntityTabAddedEventArgs e)
        {
            if (ScheduleAdded != null)
                ScheduleAdded(this, e);
        }

        /// <summary>
        /// Raises the ScheduleRemoved event
        /// </summary>
        /// <param name="e">EntityTabRemovedEventArgs</param>
        private void OnScheduleRemoved(EntityTabRemovedEventArgs e)
        {
            if (ScheduleRemoved != null)
                ScheduleRemoved(this, e);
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
        #endregion

        #region "Methods"

        public void AddSchedule(Guid entityGuid)
        {
            if (entityGuid == Guids.AlwaysSchedule)
                m_entityTabControl.AddDefaultEntity(entityGuid);
            else
                m_entityTabControl.AddEntity(entityGuid);
        }

        /// <summary>
        /// Clears all the tabs from the tab control
        /// </summary>
        public void Clear()
        {
            m_entityTabControl.Clear();
        }

        public object GetEntityControl(Guid guid)
        {
            return m_entityTabControl.GetEntityControl(guid);
        }

        public void Initialize(IWorkspace workspace)
        {
            m_entityTabControl.Initialize(workspace, EntityType.Schedule);
        }

        /// <summary>
        /// Removes a schedule from the EntityTabControl
        /// </summary>
        /// <param name="guid">The guid of the schedule to be removed.</param>
        public void RemoveSchedule(Guid guid)
        {
            m_entityTabControl.RemoveEntity(guid);
        }

        /// <summary>
        /// Selects the entity tab
        /// </summary>
        /// <param name="guid">schedule's guid</param>
        public void SelectEntity(Guid guid)
        {
            m_entityTabControl.SelectEntity(guid);
        }

        /// <summary>
        /// Forces the selection of a tab item based on it's index
        /// </summary>
        /// <param name="index">The index of the tab to be selected</param>
        public void SelectItem(int index)
        {
            m_entityTabControl.SelectItem(index);
        }

        /// <summary>
        /// Updates the tab header of an item based on it's EntityGuid
        /// </summary>
        /// <param name="guid">The guid that belongs to the tab item</param>
        public void UpdateEntityItem(Guid guid)
        {
            m_entityTabControl.UpdateEntityItem(guid);
        }

        /// <summary>
        /// IDisposable implementation
        /// </summary>
        public void Dispose()
        {
            if (m_entityTabControl != null)
            {
                m_entityTabControl.Dispose();
                m_entityTabControl = null;
            }
        }
        #endregion
    }
}
