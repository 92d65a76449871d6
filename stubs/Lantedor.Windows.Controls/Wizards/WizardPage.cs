// Stand-in for the WPF toolkit's Windows Forms wizard page (not available here): a wizard page drawn with Windows Forms.
using System;

namespace Lantedor.Windows.Controls.Wizards
{
    public class WizardPage : System.Windows.Forms.UserControl, IWizardPage
    {
        private IWizardStep m_step;

        public Guid Identifier { get; } = Guid.NewGuid();

        public virtual string StepTitle => Text;

        public virtual bool IsStateValid => true;

        public virtual bool CanGoBack => BackPage != null;

        public IWizardStep Step => m_step ?? (m_step = new WizardStep(this));

        public GetPageDelegate BackPage { get; set; }

        public GetPageDelegate NextPage { get; set; }

        public IWizardPage GetBackPage() => BackPage?.Invoke();

        public IWizardPage GetNextPage() => NextPage?.Invoke();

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
