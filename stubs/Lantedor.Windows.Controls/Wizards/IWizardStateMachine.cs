// Stand-in for the WPF toolkit (not available here): the steps of a wizard.
using System;

namespace Lantedor.Windows.Controls.Wizards
{
    public interface IWizardStateMachine
    {
        WizardDialog WizardDialog { get; set; }

        /// <summary>
        /// The result of the wizard once it ran to its end.
        /// </summary>
        object Output { get; }

        /// <summary>
        /// Shows the first page of the wizard.
        /// </summary>
        void Start();

        void ActionPerformed(WizardNavigationAction action, Guid pageIdentifier, Guid flyweight);
    }
}
