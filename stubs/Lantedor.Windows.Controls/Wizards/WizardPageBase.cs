// Stand-in for the WPF toolkit's wizard page (not available here): a WPF page of a wizard, with the delegates of the
// pages it leads to. The workspace of the page is the one of its state machine (its Workspace property).
using System;
using System.Reflection;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Windows.Controls.Wizards
{
    public class WizardPageBase : UserControl, IWizardPage, IDisposable
    {
        private readonly GetPageDelegate m_backPage;
        private readonly GetPageDelegate m_nextPage;
        private IWizardStep m_step;
        private string m_stepTitle;

        public WizardPageBase()
        {
        }

        public WizardPageBase(WizardStateMachine stateMachine, GetPageDelegate backPage, GetPageDelegate nextPage)
        {
            StateMachine = stateMachine;
            m_backPage = backPage;
            m_nextPage = nextPage;
        }

        public Guid Identifier { get; } = Guid.NewGuid();

        public WizardStateMachine StateMachine { get; }

        public virtual string StepTitle
        {
            get { return m_stepTitle; }
            set { m_stepTitle = value; }
        }

        public virtual bool IsStateValid => true;

        public virtual bool CanGoBack => m_backPage != null;

        public IWizardStep Step => m_step ?? (m_step = new WizardStep(this));

        /// <summary>
        /// Gets the workspace of the page's state machine.
        /// </summary>
        protected IWorkspace Workspace
        {
            get
            {
                PropertyInfo property = StateMachine?.GetType().GetProperty("Workspace", typeof(IWorkspace));
                return property?.GetValue(StateMachine) as IWorkspace;
            }
        }

        protected IDatastoreProxy Proxy => Workspace?.Proxy;

        public IWizardPage GetBackPage() => m_backPage?.Invoke();

        public IWizardPage GetNextPage() => m_nextPage?.Invoke();

        public virtual void BeforeShowing()
        {
        }

        public virtual void AfterHiding()
        {
        }

        /// <summary>
        /// Tells the state machine that the state of the page changed.
        /// </summary>
        protected void RaiseStateChanged()
        {
            StateMachine?.StateChanged(Identifier);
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
