// Stand-in for the WPF toolkit (not available here): the navigation buttons of a wizard.
namespace Lantedor.Windows.Controls.Wizards
{
    public enum WizardNavigationAction
    {
        Back,
        Next,
        Finish,
        Cancel
    }
}
