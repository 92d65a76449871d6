// Stand-in for the WPF toolkit (not available here): returns the page that a wizard page leads to.
namespace Lantedor.Windows.Controls.Wizards
{
    public delegate IWizardPage GetPageDelegate();
}
