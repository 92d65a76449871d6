/*
 * Shows the reject reasons that the LPR settings give for the hit kinds chosen through
 * SetParameters, either as check boxes or as a single-choice combo box. The picked reasons are
 * kept in one GenericListFilterCriteria<string>, which the control events change in place and
 * RefreshValue hands out as Value. Reset and InitializeValue replace that criteria and rebuild the
 * controls from the current settings. The state is valid only once at least one reason is picked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.XmlBusinessObject;
using LpmHitType = Lantedor.LicensePlateManagement.Contracts.Enumerations.HitType;

namespace Lantedor.Synergis.Reporting.AutoVu.Filters
{
    /// <summary>
    /// Filters the hits on the reasons they were rejected for: the reject reasons of the LPR settings for the kinds of hit
    /// asked (parameters), shown as check boxes or as a list to pick one from.
    /// </summary>
    public class RejectReasonFilter : FilterBase
    {
        /// <summary>
        /// Chooses between several picks (check boxes) and a single pick (combo box).
        /// </summary>
        public enum FilterDisplay
        {
            CheckBoxes,
            ComboBox
        }

        /// <summary>
        /// Flags, so the hit kinds combine; for example, HotlistHit | PermitHit is 5 and selects
        /// the hotlist and permit reasons.
        /// </summary>
        [Flags]
        public enum RejectLists
        {
            None = 0,
            HotlistHit = 1,
            OvertimeHit = 2,
            PermitHit = 4
        }

        readonly StackPanel m_panel = new StackPanel();
        FilterDisplay m_display = FilterDisplay.CheckBoxes;
        /// <summary>
        /// By default the filter uses check boxes and offers the reasons of all three hit kinds.
        /// </summary>
        RejectLists m_lists = RejectLists.HotlistHit | RejectLists.OvertimeHit | RejectLists.PermitHit;
        GenericListFilterCriteria<string> m_criteria = new GenericListFilterCriteria<string>();

        public RejectReasonFilter()
        {
            Content = m_panel;
        }

        public override void SetParameters(params object[] objParams)
        {
            // A null array counts as no parameters, other parameter types are ignored, and a later
            // parameter of the same type overrides an earlier one. The controls show the new
            // choices only at the next Reset or InitializeValue.
            foreach (object parameter in objParams ?? new object[0])
            {
                if (parameter is FilterDisplay display)
                {
                    m_display = display;
                }
                else if (parameter is RejectLists lists)
                {
                    m_lists = lists;
                }
            }
        }

        public override void Reset()
        {
            m_criteria = new GenericListFilterCriteria<string>();
            BuildItems();
        }

        protected override void InitializeValue()
        {
            base.InitializeValue();
            // A null Value, or one of another type, starts an empty list, which leaves the state
            // invalid.
            m_criteria = Value as GenericListFilterCriteria<string> ?? new GenericListFilterCriteria<string>();
            BuildItems();
            ValidateState();
        }

        protected override void RefreshValue()
        {
            base.RefreshValue();
            Value = m_criteria;
        }

        protected override void ValidateState()
        {
            IsStateValid = m_criteria.Value.Count > 0;
        }

        protected override void UpdateSummary()
        {
            // With nothing picked, the summary is a localized resource text; otherwise it is the
            // comma-joined reasons.
            Summary = m_criteria.Value.Count == 0 ? TLanguage.GetString(5712) : string.Join(", ", m_criteria.Value);
        }

        /// <summary>
        /// The reject reasons of the LPR settings for the kinds of hit of the filter.
        /// </summary>
        IList<string> GetReasons()
        {
            // Turns each set flag into its hit type; for example, flags 3 give Hotlist and
            // Overtime.
            var types = new List<LpmHitType>();
            if ((m_lists & RejectLists.HotlistHit) != 0) types.Add(LpmHitType.Hotlist);
            if ((m_lists & RejectLists.OvertimeHit) != 0) types.Add(LpmHitType.Overtime);
            if ((m_lists & RejectLists.PermitHit) != 0) types.Add(LpmHitType.Permit);
            SystemConfigurationXml settings = Proxy?.EntityManager.SystemConfiguration?.GetLicensePlateManagementSettings();
            // A missing proxy, configuration or settings gives no reasons, and a reason configured
            // for several hit kinds is listed once.
            return (settings?.RejectReasons ?? new List<RejectReasonXml>()).Where(r => types.Contains(r.HitType)).Select(r => r.Reason).Distinct().ToList();
        }

        void BuildItems()
        {
            // Clearing the panel drops the old controls together with their handlers.
            m_panel.Children.Clear();
            IList<string> reasons = GetReasons();
            if (m_display == FilterDisplay.ComboBox)
            {
                // Shows the first stored reason as selected; if it is not among the current
                // reasons, nothing is selected.
                var list = new ComboBox { ItemsSource = reasons, SelectedItem = m_criteria.Value.FirstOrDefault() };
                list.SelectionChanged += (sender, e) =>
                {
                    // Empties the criteria before adding, so it holds at most the one reason
                    // picked; clearing the selection leaves it empty.
                    m_criteria.Value.Clear();
                    if (list.SelectedItem is string reason)
                    {
                        m_criteria.AddItem(reason);
                    }
                    OnValueChanged();
                };
                m_panel.Children.Add(list);
                return;
            }
            foreach (string reason in reasons)
            {
                // IsChecked is set before the handlers are attached, so restoring a saved pick
                // does not add it to the criteria a second time.
                var box = new CheckBox { Content = reason, IsChecked = m_criteria.Value.Contains(reason) };
                box.Checked += (sender, e) => { m_criteria.AddItem(reason); OnValueChanged(); };
                box.Unchecked += (sender, e) => { m_criteria.RemoveItem(reason); OnValueChanged(); };
                m_panel.Children.Add(box);
            }
        }
    }
}
