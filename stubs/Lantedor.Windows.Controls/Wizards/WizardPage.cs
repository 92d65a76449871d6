// Stand-in for the WPF toolkit's Windows Forms wizard page (not available here): a wizard page drawn with Windows Forms;
// the wizards here make none, and it leads to no other page.
using System;

namespace Lantedor.Windows.Controls.Wizards
{
    public class WizardPage : System.Windows.Forms.UserControl, IWizardPage
    {
        private IWizardStep m_step;

        public Guid Identifier { get; } = Guid.NewGuid();

        public virtual string StepTitle => Text;

        public virtual bool IsStateValid => true;

        public virtual bool CanGoBack => false;

        public IWizardStep Step => m_step ?? (m_step = new WizardStep(this));

        public IWizardPage GetBackPage() => null;

        public IWizardPage GetNextPage() => null;

        public virtual void BeforeShowing()
        {
        }

        public virtual void AfterHiding()
        {
        }

        /// <summary>
        /// Gives the focus to the first control of the page that takes it.
        /// </summary>
        public void FocusFirstControl()
        {
            SelectNextControl(null, true, true, true, true);
        }
    }
}
