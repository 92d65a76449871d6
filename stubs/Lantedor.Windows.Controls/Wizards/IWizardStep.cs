// Stand-in for the WPF toolkit (not available here): a step of a wizard's step tree.
namespace Lantedor.Windows.Controls.Wizards
{
    public interface IWizardStep
    {
        string Title { get; }

        IWizardPage Page { get; }
    }
}
