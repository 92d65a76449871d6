/*
 * Lists the locations of the MLPI rule chosen by the report's inventory source as check boxes, and
 * keeps the checked ones in a criteria object. InitializeValue loads Value into that object and
 * rebuilds the boxes; RefreshValue writes it back. Each box adds or removes its location and
 * raises a value change; the state is valid only with a location checked.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Lantedor.Platform.Interfaces.LicensePlateManagement;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Synergis.Reporting.AutoVu.Filters
{
    /// <summary>
    /// Picks the locations (lots) of the report's parking facility whose reads are shown.
    /// </summary>
    public class InventoryLocationFilter : FilterBase
    {
        readonly StackPanel m_panel = new StackPanel();
        InventoryLocationCriteria m_criteria = new InventoryLocationCriteria();

        public InventoryLocationFilter()
        {
            Content = m_panel;
        }

        public override void Reset()
        {
            // Clears the checked locations; the boxes are rebuilt from the current rule.
            m_criteria = new InventoryLocationCriteria();
            ShowCriteria();
        }

        protected override void InitializeValue()
        {
            base.InitializeValue();
            // A null Value, or one of another type, starts an empty criteria.
            m_criteria = Value as InventoryLocationCriteria ?? new InventoryLocationCriteria();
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
            IsStateValid = m_criteria.Locations.Count > 0;
        }

        protected override void UpdateSummary()
        {
            // With no location checked, text 5712; else text 1811 formatted with the count, e.g.
            // 3.
            Summary = m_criteria.Locations.Count == 0 ? TLanguage.GetString(5712) : string.Format(TLanguage.GetString(1811), m_criteria.Locations.Count);
        }

        void ShowCriteria()
        {
            m_panel.Children.Clear();
            // With no source, rule or proxy, no box is shown.
            Guid rule = (ReportFilter as InventoryReportFilter)?.Source?.MlpiRule ?? Guid.Empty;
            foreach (MlpiLocation location in Proxy?.EntityManager.GetEntity<IBOLprMlpiRule>(rule)?.Locations ?? new MlpiLocationCollection())
            {
                Guid id = location.Id;
                // IsChecked is set before the handlers are attached, so building the boxes raises
                // no change.
                var box = new CheckBox { Content = location.GetName(), IsChecked = m_criteria.Locations.Contains(id) };
                box.Checked += (sender, e) => { m_criteria.Locations.Add(id); OnValueChanged(); };
                box.Unchecked += (sender, e) => { m_criteria.Locations.Remove(id); OnValueChanged(); };
                m_panel.Children.Add(box);
            }
        }
    }
}
