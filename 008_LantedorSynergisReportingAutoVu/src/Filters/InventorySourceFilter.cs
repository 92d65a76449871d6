/*
 * Lets the user pick a parking facility (MLPI rule), which of its reads to show, and, for the
 * Specific source, one of its inventories. Each combo box writes its pick straight into one
 * InventorySourceCriteria object, and RefreshValue hands that object out as Value. Reset and
 * InitializeValue replace the object, and ShowCriteria pushes its rule and source back into the
 * combo boxes. The state is valid only once a rule is chosen and, for the Specific source, an
 * inventory with a non-negative id.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using Lantedor.Platform.Interfaces.LicensePlateManagement;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Synergis.Reporting.AutoVu.Filters
{
    /// <summary>
    /// Picks the parking facility (MLPI rule) of an inventory report and which of its reads to show: its latest inventory,
    /// one of its inventories, or its reads of no inventory.
    /// </summary>
    public class InventorySourceFilter : FilterBase
    {
        /// <summary>
        /// Lists the MLPI rule entities, shown by their Name; its selection sets both the
        /// criteria's rule and the inventory list.
        /// </summary>
        readonly ComboBox m_rules = new ComboBox { DisplayMemberPath = "Name" };
        readonly ComboBox m_sourceTypes = new ComboBox { ItemsSource = Enum.GetValues(typeof(InventorySourceType)) };
        /// <summary>
        /// Holds the inventories of the selected rule, shown by Id.
        /// </summary>
        readonly ComboBox m_inventories = new ComboBox { DisplayMemberPath = "Id" };
        /// <summary>
        /// The handlers change this object in place, so until Reset or InitializeValue swaps it, it
        /// is the same object that RefreshValue assigns to Value.
        /// </summary>
        InventorySourceCriteria m_criteria = new InventorySourceCriteria();

        public InventorySourceFilter()
        {
            var panel = new StackPanel();
            panel.Children.Add(m_rules);
            panel.Children.Add(m_sourceTypes);
            panel.Children.Add(m_inventories);
            Content = panel;
            m_rules.SelectionChanged += (sender, e) =>
            {
                // When no rule is selected, or the item is not an IBOEntity, the rule becomes
                // Guid.Empty, which ValidateState rejects.
                m_criteria.MlpiRule = (m_rules.SelectedItem as IBOEntity)?.EntityGuid ?? Guid.Empty;
                // Changing the rule replaces the inventory list with that rule's inventories, or
                // with null when the item is not an IBOLprMlpiRule.
                m_inventories.ItemsSource = (m_rules.SelectedItem as IBOLprMlpiRule)?.Inventories;
                OnValueChanged();
            };
            m_sourceTypes.SelectionChanged += (sender, e) =>
            {
                m_criteria.SourceType = (InventorySourceType)m_sourceTypes.SelectedItem;
                // Only the Specific source lets the user pick an inventory; for the other sources
                // the stored Inventory is kept but ValidateState ignores it.
                m_inventories.IsEnabled = m_criteria.SourceType == InventorySourceType.Specific;
                OnValueChanged();
            };
            m_inventories.SelectionChanged += (sender, e) =>
            {
                // A cleared selection stores -1, which makes the state invalid for the Specific
                // source until an inventory is picked.
                m_criteria.Inventory = (m_inventories.SelectedItem as IMlpiInventory)?.Id ?? -1;
                OnValueChanged();
            };
        }

        public override void Reset()
        {
            m_criteria = new InventorySourceCriteria();
            ShowCriteria();
        }

        protected override void InitializeValue()
        {
            base.InitializeValue();
            // A null Value, or one of another type, gives default criteria: no rule, the first
            // source (Latest) and inventory -1.
            m_criteria = Value as InventorySourceCriteria ?? new InventorySourceCriteria();
            ShowCriteria();
            ValidateState();
        }

        protected override void RefreshValue()
        {
            base.RefreshValue();
            Value = m_criteria;
        }

        protected override void ValidateState()
        {
            // For example, a rule with Specific and Inventory 3 is valid, a rule with Specific and
            // -1 is invalid, and a rule with Latest and -1 is valid.
            IsStateValid = m_criteria.MlpiRule != Guid.Empty && (m_criteria.SourceType != InventorySourceType.Specific || m_criteria.Inventory >= 0);
        }

        protected override void UpdateSummary()
        {
            // Takes the first value of the summary that GetSummary builds from the rule's name and
            // the source, such as the rule name followed by " #3".
            Summary = m_criteria.GetSummary(Proxy).Values.FirstOrDefault();
        }

        void ShowCriteria()
        {
            // Fetches every MLPI rule again on each call and drops the ids whose entity cannot be
            // fetched; without a Proxy the list is null.
            m_rules.ItemsSource = Proxy?.EntityManager.GetEntityList(EntityType.LprMlpiRule).Select(id => Proxy.EntityManager.GetEntity<IBOLprMlpiRule>(id)).Where(rule => rule != null).ToList();
            // Selecting the rule whose guid matches may raise the selection handler, which writes
            // the rule back and reloads the inventory list; when none matches, nothing is
            // selected.
            m_rules.SelectedItem = (m_rules.ItemsSource as System.Collections.Generic.List<IBOLprMlpiRule>)?.FirstOrDefault(rule => rule.EntityGuid == m_criteria.MlpiRule);
            m_sourceTypes.SelectedItem = m_criteria.SourceType;
        }
    }
}
