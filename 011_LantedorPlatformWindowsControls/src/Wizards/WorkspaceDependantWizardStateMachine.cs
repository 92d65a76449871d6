/*
 * Wizard state machine tied to a workspace: the constructor requires a workspace with a proxy and
 * subscribes to the proxy's LoggedOff event. On log off it disposes itself and turns the dialog
 * into a final page where only Next is shown and enabled. Cancel rolls back pending entity changes
 * once BeforeCancel and the dialog close both succeed.
 */
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Windows.Controls.Wizards;
using System;

namespace Lantedor.Platform.Windows.Controls.Wizards
{
	public class WorkspaceDependantWizardStateMachine : WizardStateMachine
	{
		public IDatastoreProxy Proxy { get; private set; }

		/// <summary>
		/// Gets the workspace.
		/// </summary>
		public IWorkspace Workspace { get; private set; }

		public WorkspaceDependantWizardStateMachine(IWorkspace workspace)
		{
			if (workspace == null)
			{
				throw new ArgumentNullException();
			}

			Workspace = workspace;
			Proxy = workspace.Proxy;

			if (Proxy == null)
			{
				throw new ArgumentException();
			}

			Proxy.LoggedOff += OnProxyEventLogOff;
		}

		protected override void Dispose(bool fDisposing)
		{
			if (fDisposing)
			{
				if (Proxy != null)
				{
					Proxy.LoggedOff -= OnProxyEventLogOff;
				}
			}

			base.Dispose(fDisposing);
		}

		private void OnProxyEventLogOff(object sender, LoggedOffEventArgs e)
		{
			Action action = () =>
				{
					Dispose();

					if (WizardDialog != null)
					{
						WizardDialog.WizardSteps = null;
						WizardDialog.IsCancelVisible = false;
						WizardDialog.IsBackVisible = false;
						WizardDialog.IsNextVisible = true;
						WizardDialog.IsNextEnabled = true;
						WizardDialog.HasReachedEnd = true;
						WizardDialog.Contents = null;
						WizardDialog.StepTitle = TLanguage.GetString(503);
						WizardDialog.StepSubtitle = TLanguage.GetString(502);
						WizardDialog.AreStepsVisible = false;
					}
				};

			// BeginInvoke queues the disposal and dialog changes to run asynchronously on the
			// application's dispatcher thread.
			System.Windows.Application.Current.Dispatcher.BeginInvoke(action);
		}

		public override void ActionPerformed(WizardNavigationAction eAction, Guid guidWP, Guid guidFlyweight)
		{
			// If BeforeCancel or PerformClose returns false, Cancel falls through to
			// NavigationOpAllowed, which may change the action through its ref parameter.
			if (eAction == WizardNavigationAction.Cancel &&
				BeforeCancel() &&
				WizardDialog.PerformClose(true))
			{
				Proxy.EntityManager.Rollback();
			}
			else if (NavigationOpAllowed(ref eAction, guidWP, guidFlyweight))
			{
				DisplayPage(eAction, guidWP, guidFlyweight);
			}
		}
	}
}
