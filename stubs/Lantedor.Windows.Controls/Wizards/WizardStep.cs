// Stand-in for the WPF toolkit (not available here): the step of a wizard page, titled after it.
namespace Lantedor.Windows.Controls.Wizards
{
    public class WizardStep : IWizardStep
    {
        public WizardStep(IWizardPage page)
        {
            Page = page;
        }

        public string Title => Page.StepTitle;

        public IWizardPage Page { get; }
    }
}
