using System;
using System.Linq;
using System.Windows.Controls;
using Lantedor.Platform.Interfaces.LicensePlateManagement;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Synergis.Reporting.AutoVu.Filters
{
    /// <summary>
    /// Picks the inventory of the report's parking facility to compare with, and the changes (added, removed, moved...) to
    /// show.
    /// </summary>
    public class InventoryComparisonFilter : FilterBase
    {
        readonly ComboBox m_inventories = new ComboBox { DisplayMemberPath = "Id" };
        readonly StackPanel m_actions = new StackPanel();
        InventoryComparisonCriteria m_criteria = new InventoryComparisonCriteria();

        public InventoryComparisonFilter()
        {
            var panel = new StackPanel();
            panel.Children.Add(m_inventories);
            panel.Children.Add(m_actions);
            Content = panel;
            m_inventories.SelectionChanged += (sender, e) =>
            {
                m_criteria.Inventory = (m_inventories.SelectedItem as IMlpiInventory)?.Id ?? -1;
                OnValueChanged();
            };
        }

        public override void Reset()
        {
            m_criteria = new InventoryComparisonCriteria();
            ShowCriteria();
        }

        protected override void InitializeValue()
        {
            base.InitializeValue();
            m_criteria = Value as InventoryComparisonCriteria ?? new InventoryComparisonCriteria();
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
            IsStateValid = m_criteria.Inventory >= 0 && m_criteria.Actions.Count > 0;
        }

        protected override void UpdateSummary()
        {
            Summary = m_criteria.Inventory < 0 ? TLanguage.GetString(5712) : "#" + m_criteria.Inventory + " (" + string.Join(", ", m_criteria.Actions) + ")";
        }

        void ShowCriteria()
        {
            Guid rule = (ReportFilter as InventoryReportFilter)?.Source?.MlpiRule ?? Guid.Empty;
            MlpiInventoryCollection inventories = Proxy?.EntityManager.GetEntity<IBOLprMlpiRule>(rule)?.Inventories;
            m_inventories.ItemsSource = inventories;
            m_inventories.SelectedItem = inventories?.FirstOrDefault(i => i.Id == m_criteria.Inventory);
            m_actions.Children.Clear();
            foreach (MlpiAction action in Enum.GetValues(typeof(MlpiAction)))
            {
                var box = new CheckBox { Content = action.ToString(), IsChecked = m_criteria.Actions.Contains(action) };
                box.Checked += (sender, e) => { m_criteria.Actions.Add(action); OnValueChanged(); };
                box.Unchecked += (sender, e) => { m_criteria.Actions.Remove(action); OnValueChanged(); };
                m_actions.Children.Add(box);
            }
        }
    }
}
