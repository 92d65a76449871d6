// Stand-in for the WPF toolkit (not available here): a page of a wizard.
using System;

namespace Lantedor.Windows.Controls.Wizards
{
    public interface IWizardPage
    {
        /// <summary>
        /// Identifies the page among the pages of its wizard.
        /// </summary>
        Guid Identifier { get; }

        string StepTitle { get; }

        /// <summary>
        /// Whether the page is filled well enough to go on.
        /// </summary>
        bool IsStateValid { get; }

        bool CanGoBack { get; }

        /// <summary>
        /// The step of the wizard's step tree that stands for the page.
        /// </summary>
        IWizardStep Step { get; }

        /// <summary>
        /// The page shown on Back, or null.
        /// </summary>
        IWizardPage GetBackPage();

        /// <summary>
        /// The page shown on Next, or null when the page is the last one.
        /// </summary>
        IWizardPage GetNextPage();

        void BeforeShowing();

        void AfterHiding();
    }
}
