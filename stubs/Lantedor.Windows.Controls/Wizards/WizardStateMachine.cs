// Stand-in for the WPF toolkit's wizard engine (not available here): walks the pages of a wizard, from the first page
// that the concrete wizard gives (StartPage), Back and Next along the pages' delegates, and finishes on the last page.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Lantedor.Windows.Controls.Wizards
{
    public class WizardStateMachine : IWizardStateMachine, IDisposable
    {
        public WizardDialog WizardDialog { get; set; }

        public object Output { get; set; }

        /// <summary>
        /// The state that the caller handed to the wizard.
        /// </summary>
        public object InputState { get; set; }

        /// <summary>
        /// Whether the wizard shows its dialog; when it does not, Finish creates at once.
        /// </summary>
        public bool ShowWizardDialog { get; set; } = true;

        public IWizardPage CurrentPage { get; private set; }

        /// <summary>
        /// Gets or sets the delegate that gives the first page of the wizard.
        /// </summary>
        protected GetPageDelegate StartPage { get; set; }

        public virtual void Start()
        {
            PopulateStepTree();
            Show(StartPage == null ? null : StartPage());
        }

        /// <summary>
        /// Fills the dialog's step tree with the steps of the pages, from the first one along their Next pages.
        /// </summary>
        public virtual void PopulateStepTree()
        {
            if (WizardDialog == null)
            {
                return;
            }
            var steps = new Collection<IWizardStep>();
            var seen = new HashSet<IWizardPage>();
            for (IWizardPage page = StartPage == null ? null : StartPage(); page != null && seen.Add(page); page = page.GetNextPage())
            {
                steps.Add(page.Step);
            }
            WizardDialog.WizardSteps = steps;
        }

        public virtual void ActionPerformed(WizardNavigationAction action, Guid pageIdentifier, Guid flyweight)
        {
            if (action == WizardNavigationAction.Cancel)
            {
                if (BeforeCancel() && WizardDialog != null)
                {
                    WizardDialog.PerformClose(false);
                }
            }
            else if (NavigationOpAllowed(ref action, pageIdentifier, flyweight))
            {
                DisplayPage(action, pageIdentifier, flyweight);
            }
        }

        /// <summary>
        /// Called before the wizard is cancelled; false keeps it open.
        /// </summary>
        public virtual bool BeforeCancel()
        {
            return true;
        }

        /// <summary>
        /// Whether the current page lets the action happen; Next on the last page becomes Finish.
        /// </summary>
        public bool NavigationOpAllowed(ref WizardNavigationAction action, Guid pageIdentifier, Guid flyweight)
        {
            if (CurrentPage == null)
            {
                return action == WizardNavigationAction.Finish;
            }
            switch (action)
            {
                case WizardNavigationAction.Back:
                    return CurrentPage.CanGoBack && CurrentPage.GetBackPage() != null;
                case WizardNavigationAction.Next:
                    if (!CurrentPage.IsStateValid)
                    {
                        return false;
                    }
                    if (CurrentPage.GetNextPage() == null)
                    {
                        action = WizardNavigationAction.Finish;
                    }
                    return true;
                case WizardNavigationAction.Finish:
                    return CurrentPage.IsStateValid;
                default:
                    return true;
            }
        }

        public void DisplayPage(WizardNavigationAction action, Guid pageIdentifier, Guid flyweight)
        {
            switch (action)
            {
                case WizardNavigationAction.Back:
                    Show(CurrentPage.GetBackPage());
                    break;
                case WizardNavigationAction.Next:
                    Show(CurrentPage.GetNextPage());
                    break;
                case WizardNavigationAction.Finish:
                    if ((ShowWizardDialog || CreateEntity()) && WizardDialog != null)
                    {
                        WizardDialog.PerformClose(true);
                    }
                    break;
            }
        }

        /// <summary>
        /// Creates what the wizard creates, when it runs without its dialog; a wizard with nothing to create is done.
        /// </summary>
        public virtual bool CreateEntity()
        {
            return true;
        }

        /// <summary>
        /// Tells that the state of a page changed, so that the dialog's buttons follow it.
        /// </summary>
        public void StateChanged(Guid pageIdentifier)
        {
            if (CurrentPage != null && CurrentPage.Identifier == pageIdentifier && WizardDialog != null)
            {
                WizardDialog.UpdateNavigation(CurrentPage);
            }
        }

        private void Show(IWizardPage page)
        {
            if (page == null)
            {
                return;
            }
            CurrentPage?.AfterHiding();
            CurrentPage = page;
            if (WizardDialog != null)
            {
                WizardDialog.Contents = page;
                WizardDialog.UpdateNavigation(page);
            }
            else
            {
                page.BeforeShowing();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
