using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Lets the user pick the partition that a new entity goes in, among the partitions where he holds the required
    /// privilege, or type the name of a new partition when creating one is allowed.
    /// </summary>
    public class PartitionSelectorControl : UserControl, IDisposable
    {
        private readonly ComboBox m_combo = new ComboBox { DisplayMemberPath = "Name", IsTextSearchEnabled = true };
        private IDatastoreProxy m_proxy;
        private Privilege m_requiredPrivilege;
        private bool m_isCreationAllowed;

        public PartitionSelectorControl()
        {
            ExcludedEntities = new List<Guid>();
            Content = m_combo;
            m_combo.SelectionChanged += OnComboChanged;
            m_combo.AddHandler(System.Windows.Controls.Primitives.TextBoxBase.TextChangedEvent, new TextChangedEventHandler(OnComboChanged));
        }

        /// <summary>
        /// Occurs when the selected or typed partition changes.
        /// </summary>
        public event EventHandler Modified;

        /// <summary>
        /// Gets or sets the partitions not offered.
        /// </summary>
        public List<Guid> ExcludedEntities { get; set; }

        /// <summary>
        /// Gets or sets whether the system partition is offered.
        /// </summary>
        public bool ShowSystemPartition { get; set; }

        /// <summary>
        /// Gets or sets whether the user may type the name of a new partition.
        /// </summary>
        public bool IsCreationAllowed
        {
            get { return m_isCreationAllowed; }
            set
            {
                m_isCreationAllowed = value;
                m_combo.IsEditable = value;
            }
        }

        /// <summary>
        /// Gets whether an existing partition is selected.
        /// </summary>
        public bool PartitionIsSelected
        {
            get { return SelectedPartition != null; }
        }

        /// <summary>
        /// Gets whether the control holds a partition to use: a selected one, or the name of a new one.
        /// </summary>
        public bool IsStateValid
        {
            get { return PartitionIsSelected || IsCreationAllowed && !string.IsNullOrWhiteSpace(m_combo.Text); }
        }

        /// <summary>
        /// Gets the name of the selected partition, or the name typed for a new one.
        /// </summary>
        public string PartitionName
        {
            get { return SelectedPartition != null ? SelectedPartition.Name : m_combo.Text; }
        }

        /// <summary>
        /// Gets whether there is more than one partition to choose from.
        /// </summary>
        public bool HasMultiplePartitions
        {
            get { return m_combo.Items.Count > 1; }
        }

        private IBOPartition SelectedPartition
        {
            get { return m_combo.SelectedItem as IBOPartition; }
        }

        /// <summary>
        /// Fills the control with the partitions where the logged on user has <paramref name="requiredPrivilege"/>.
        /// </summary>
        public void Initialize(IWorkspace workspace, Privilege requiredPrivilege, EntityType entityType)
        {
            m_proxy = workspace.Proxy;
            m_requiredPrivilege = requiredPrivilege;
            Refresh();
        }

        /// <summary>
        /// Selects a partition; false when it is not offered.
        /// </summary>
        public bool SetPartition(Guid partition)
        {
            Refresh();
            IBOPartition item = m_combo.Items.OfType<IBOPartition>().FirstOrDefault(p => p.EntityGuid == partition);
            if (item == null)
            {
                return false;
            }
            m_combo.SelectedItem = item;
            return true;
        }

        /// <summary>
        /// Returns the selected partition, or creates the partition whose name was typed; null when there is neither.
        /// </summary>
        public IBOPartition GetPartition(out bool created)
        {
            created = false;
            if (SelectedPartition != null || !IsStateValid || m_proxy == null)
            {
                return SelectedPartition;
            }

            var partition = m_proxy.EntityManager.CreateEntity<IBOPartition>(EntityType.Partition);
            if (partition != null)
            {
                partition.Name = m_combo.Text.Trim();
                created = true;
            }
            return partition;
        }

        public void Dispose()
        {
            m_combo.SelectionChanged -= OnComboChanged;
            m_combo.RemoveHandler(System.Windows.Controls.Primitives.TextBoxBase.TextChangedEvent, new TextChangedEventHandler(OnComboChanged));
            m_proxy = null;
        }

        private void Refresh()
        {
            if (m_proxy == null)
            {
                return;
            }

            Guid selected = SelectedPartition != null ? SelectedPartition.EntityGuid : Guid.Empty;
            m_combo.Items.Clear();
            foreach (Guid guid in m_proxy.EntityManager.GetEntityList(EntityType.Partition))
            {
                if (ExcludedEntities.Contains(guid) || (!ShowSystemPartition && guid == Guids.SystemPartition))
                {
                    continue;
                }

                var partition = m_proxy.EntityManager.GetEntity<IBOPartition>(guid);
                if (partition != null && (m_requiredPrivilege == Privilege.None || partition.LoggedOnUserHasPrivilege(m_requiredPrivilege)))
                {
                    m_combo.Items.Add(partition);
                    if (guid == selected)
                    {
                        m_combo.SelectedItem = partition;
                    }
                }
            }
        }

        private void OnComboChanged(object sender, EventArgs e)
        {
            Modified?.Invoke(this, EventArgs.Empty);
        }
    }
}
