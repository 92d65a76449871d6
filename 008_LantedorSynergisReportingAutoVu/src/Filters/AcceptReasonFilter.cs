using System.Collections.Generic;
using System.Windows.Controls;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.XmlBusinessObject;

namespace Lantedor.Synergis.Reporting.AutoVu.Filters
{
    /// <summary>
    /// Filters the hits on the reasons they were accepted for: the accept reasons of the LPR settings, as check boxes.
    /// </summary>
    public class AcceptReasonFilter : FilterBase
    {
        readonly StackPanel m_panel = new StackPanel();
        AcceptReasonCriteria m_criteria = new AcceptReasonCriteria();

        public AcceptReasonFilter()
        {
            Content = m_panel;
        }

        public override void Reset()
        {
            m_criteria = new AcceptReasonCriteria();
            BuildItems();
        }

        protected override void InitializeValue()
        {
            base.InitializeValue();
            m_criteria = Value as AcceptReasonCriteria ?? new AcceptReasonCriteria();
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
            IsStateValid = m_criteria.AcceptReasons.Count > 0;
        }

        protected override void UpdateSummary()
        {
            Summary = m_criteria.AcceptReasons.Count == 0 ? TLanguage.GetString(5712) : string.Join(", ", m_criteria.AcceptReasons);
        }

        void BuildItems()
        {
            m_panel.Children.Clear();
            SystemConfigurationXml settings = Proxy?.EntityManager.SystemConfiguration?.GetLicensePlateManagementSettings();
            foreach (AcceptReasonsGroupXml group in settings?.AcceptReasonsSettings?.AcceptReasonsGroups ?? new List<AcceptReasonsGroupXml>())
            {
                foreach (AcceptReasonXml reason in group.AcceptReasons)
                {
                    string value = reason.AttributeValue;
                    var box = new CheckBox { Content = reason.Label, IsChecked = m_criteria.AcceptReasons.Contains(value) };
                    box.Checked += (sender, e) => { if (!m_criteria.AcceptReasons.Contains(value)) m_criteria.AcceptReasons.Add(value); OnValueChanged(); };
                    box.Unchecked += (sender, e) => { m_criteria.AcceptReasons.Remove(value); OnValueChanged(); };
                    m_panel.Children.Add(box);
                }
            }
        }
    }
}
