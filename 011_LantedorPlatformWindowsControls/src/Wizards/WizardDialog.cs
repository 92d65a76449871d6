/*
 * Wizard dialog bound to a workspace and its datastore proxy. Initialize stores both once, sets
 * the owner window from the active monitor when none is set, and subscribes to the proxy's
 * LoggedOff event, which closes the dialog unless AutoCloseOnLoggOff is overridden to false.
 * Navigation clicks are forwarded to the state machine; failures become message boxes and roll
 * back pending entity changes while the proxy is logged on. WizardPage contents are hosted in the
 * WinForms host, with BeforeShowing and AfterHiding around their display, and Dispose drops the
 * subscriptions.
 */
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls.Wizards.Pages;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.DSProxy;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Windows.Controls;
using Lantedor.Windows.Controls.Wizards;
using System;
using System.Windows.Forms;
using System.Windows.Interop;

namespace Lantedor.Platform.Windows.Controls.Wizards
{
	public class WizardDialog : Lantedor.Windows.Controls.Wizards.WizardDialog
	{
		private bool m_isDisposed;

		/// <summary>
		/// The base setter runs first. A WizardPage then gets BeforeShowing, fill docking, a dark
		/// grey background and focus on its first control before it becomes the hosted child; other
		/// pages go only through the base setter.
		/// </summary>
		public override Lantedor.Windows.Controls.Wizards.IWizardPage Contents
		{
			set
			{
				base.Contents = value;

				if (value is WizardPage thiz)
				{
					thiz.BeforeShowing();
					thiz.Dock = DockStyle.Fill;
					thiz.BackColor = System.Drawing.Color.FromArgb(255, 51, 51, 51);
					thiz.FocusFirstControl();

					base.WinFormsHostChild = thiz;
				}
			}
		}

		/// <summary>
		/// True once Initialize has stored either value, which makes later Initialize calls no-ops
		/// even with another workspace.
		/// </summary>
		public bool IsAlreadyInitialized
		{
			get
			{
				return Workspace != null || Proxy != null;
			}
		}

		public bool IsDisposed
		{
			get
			{
				return m_isDisposed;
			}
		}

		protected virtual bool AutoCloseOnLoggOff
		{
			get
			{
				return true;
			}
		}

		public IDatastoreProxy Proxy { get; private set; }

		/// <summary>
		/// The proxy whose LoggedOff event is currently handled, or null, so that a later
		/// subscription or Dispose can unhook exactly that proxy.
		/// </summary>
		protected IDatastoreProxy ConnectionHandler { get; private set; }

		/// <summary>
		/// Gets the workspace.
		/// </summary>
		public IWorkspace Workspace { get; private set; }

		public WizardDialog(IWizardStateMachine stateMachine) : base(stateMachine)
		{
			UseLayoutRounding = true;
		}

		/// <summary>
		/// Managed disposal drops the workspace and proxy hooks and references before the base
		/// dialog is disposed; IsDisposed turns true only on this path.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				UnsubscribeWorkspace();
				Workspace = null;

				UnsubscribeProxy();
				Proxy = null;

				UnsubscribeToDisconnected();

				m_isDisposed = true;
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Show the exception.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected override void OnButtonClick(object sender, System.Windows.RoutedEventArgs e)
		{
			// The button's Tag carries its navigation action. Finish at the end, or Cancel after
			// the end was reached once, clears the page and sets a true result, yet the action
			// still goes to the state machine below.
			var navigation = (WizardNavigationAction)((System.Windows.Controls.Button)sender).Tag;

			if ((HasReachedEnd && navigation == WizardNavigationAction.Finish) ||
				(m_hasReachedEndAtLeastOnce && navigation == WizardNavigationAction.Cancel))
			{
				ClearCurrentPage();
				SetDialogResult(true);
			}

			try
			{
				m_wizardStateMachine.ActionPerformed(navigation, Guid.Empty, Guid.Empty);
			}
			catch (DirectoryProxyException oException)
			{
				// Proxy errors map to a localized title and icon. For InvalidUserName the
				// exception message is a format string filled with every invalid character
				// followed by a space, and unlisted error types show no title and no icon. The
				// rollback follows the message box.
				string strTitle;
				string strMessage = oException.Message;

				EmoMessageBoxImage image;

				switch (oException.Error.ErrorType)
				{
					case Lantedor.Synergis.Common.Enumerations.ErrorType.InvalidUserName:
						strTitle = TLanguage.GetString(4807);

						image = EmoMessageBoxImage.Stop;

						System.Text.StringBuilder invalidCharacters = new System.Text.StringBuilder();

						for (int i = 0; i < GlobalDefinitions.InvalidUserNameCharacters.Length; i++)
						{
							invalidCharacters.Append(GlobalDefinitions.InvalidUserNameCharacters[i]);
							invalidCharacters.Append(" ");
						}

						strMessage = string.Format(strMessage, invalidCharacters);
						break;

					case Lantedor.Synergis.Common.Enumerations.ErrorType.PartitionIntegrity:
						strTitle = TLanguage.GetString(1661);

						image = EmoMessageBoxImage.Stop;
						break;

					case Lantedor.Synergis.Common.Enumerations.ErrorType.SecurityChecks:
						image = EmoMessageBoxImage.Warning;
						strMessage = TLanguage.GetString(7323);
						strTitle = TLanguage.GetString(7323);
						break;

					case Lantedor.Synergis.Common.Enumerations.ErrorType.BusinessObjectVendor:
						image = EmoMessageBoxImage.Warning;
						strMessage = TLanguage.GetString(12755);
						strTitle = TLanguage.GetString(12754);
						break;

					case Lantedor.Synergis.Common.Enumerations.ErrorType.BusinessObjectUnknown:
						image = EmoMessageBoxImage.Warning;
						strMessage = TLanguage.GetString(12756);
						strTitle = TLanguage.GetString(12754);
						break;

					default:
						strTitle = string.Empty;

						image = EmoMessageBoxImage.None;
						break;
				}

				EmoMessageBox.Show(strTitle, strMessage, TLanguage.GetString(19), image, null);

				if (this.Proxy != null && this.Proxy.Login.IsLoggedOn)
				{
					this.Proxy.EntityManager.Rollback();
				}
			}
			catch (Exception exception)
			{
				// For any other exception the rollback happens before the message box is shown.
				if (this.Proxy != null && this.Proxy.Login.IsLoggedOn)
				{
					this.Proxy.EntityManager.Rollback();
				}

				EmoMessageBox.ShowException(exception);
			}
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
		}

		private void OnDisconnected(object sender, LoggedOffEventArgs e)
		{
			// In a modal loop, a true DialogResult is reset to false before closing; an
			// InvalidOperationException from that assignment is ignored so Close still runs.
			if (AutoCloseOnLoggOff)
			{
				if (ComponentDispatcher.IsThreadModal)
				{
					try
					{
						if (DialogResult == true)
						{
							DialogResult = false;
						}
					}
					catch (InvalidOperationException) { }
				}

				Close();
			}
		}

		public virtual void Initialize(IWorkspace workspace)
		{
			Guard.ArgumentNotNull(workspace, "workspace");

			// A second call returns before the owner is set or any subscription is added.
			if (IsAlreadyInitialized)
			{
				return;
			}

			Workspace = workspace;
			Proxy = workspace.Proxy;

			if (Owner == null)
			{
				Owner = ((Lantedor.Workspace.IWorkspace)Workspace).ActiveMonitor.Window;
			}

			SubscribeProxy();
			SubscribeWorkspace();
		}

		/// <summary>
		/// The hosted page is told it is hidden and then detached, so the next Contents value
		/// starts with an empty host.
		/// </summary>
		protected override void ClearCurrentPage()
		{
			base.ClearCurrentPage();

			if (base.WinFormsHostChild != null)
			{
				var iWizardPage = ((WizardPage)base.WinFormsHostChild) as IWizardPage;
				iWizardPage.AfterHiding();

				base.WinFormsHostChild = null;
			}
		}

		/// <summary>
		/// Listen on disconnection from a proxy
		/// </summary>
		protected virtual void SubscribeProxy()
		{
			SubscribeToDisconnected(Proxy);
		}

		/// <summary>
		/// Unhooks any previous proxy first, so at most one LoggedOff handler is active; a null
		/// argument leaves none.
		/// </summary>
		protected virtual void SubscribeToDisconnected(IDatastoreProxy connectionHandler)
		{
			if (ConnectionHandler != null)
			{
				UnsubscribeToDisconnected();
				ConnectionHandler = null;
			}

			ConnectionHandler = connectionHandler;

			if (ConnectionHandler != null)
			{
				ConnectionHandler.LoggedOff += OnDisconnected;
			}
		}

		/// <summary>
		/// Empty hook called at the end of Initialize; its partner UnsubscribeWorkspace is called
		/// in Dispose.
		/// </summary>
		protected virtual void SubscribeWorkspace()
		{

		}

		/// <summary>
		/// Stop listening on disconnection from a proxy
		/// </summary>
		protected virtual void UnsubscribeProxy()
		{
			UnsubscribeToDisconnected();
		}

		protected virtual void UnsubscribeToDisconnected()
		{
			if (ConnectionHandler != null)
			{
				ConnectionHandler.LoggedOff -= OnDisconnected;
				ConnectionHandler = null;
			}
		}

		protected virtual void UnsubscribeWorkspace()
		{

		}
	}
}
