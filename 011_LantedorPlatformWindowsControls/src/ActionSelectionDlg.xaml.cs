/*
 * A dialog for choosing and configuring an action through the hosted m_actionSelectionCtl, with an
 * optional description. One of the Initialize overloads must be called before use, because it sets
 * up the control and looks up the server information service. Each ActionModified event from the
 * control copies the chosen action into Action, fills in a default description unless the user has
 * typed one, and sets IsActionValid. For the notify-personnel, send-email and export-report types,
 * it also asks the server whether SMTP is configured, which drives
 * DisplayEmailNotConfiguredMessage. OK closes the dialog with DialogResult true.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Navigation.Actions;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Actions;
using Lantedor.Synergis.Common.Interfaces.Services ;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.Synergis.Windows;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Interaction logic for ActionSelectionDlg.xaml
    /// </summary>
    public partial class ActionSelectionDlg : WorkspaceWindow
    {
        /// <summary>
        /// Any change to Description recomputes IsActionValid through OnDescriptionChanged.
        /// </summary>
        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register(nameof(Description),
            typeof(string), typeof(ActionSelectionDlg), new PropertyMetadata(null, OnPropertyDescriptionChanged));

        public static readonly DependencyProperty DisplayEmailNotConfiguredMessageProperty = DependencyProperty.Register(nameof(DisplayEmailNotConfiguredMessage),
            typeof(bool), typeof(ActionSelectionDlg), new PropertyMetadata(false));

        public static readonly DependencyProperty IsActionValidProperty = DependencyProperty.Register(nameof(IsActionValid),
            typeof(bool), typeof(ActionSelectionDlg), new PropertyMetadata(false));

        public static readonly DependencyProperty SupportsDescriptionProperty =
            DependencyProperty.Register(nameof(SupportsDescription), typeof(bool), typeof(ActionSelectionDlg), new PropertyMetadata(false));

        /// <summary>
        /// Once true, ActionModified stops replacing a non-blank description.
        /// </summary>
        private bool m_descriptionChangedByUser = false;
        /// <summary>
        /// Stays null when there is no main server, and then the SMTP check is skipped.
        /// </summary>
        IServerInformationService m_serverInformationService = null;

        public ActionSelectionDlg()
        {
            InitializeComponent();
        }

        public RoutableAction Action { get; private set; }

        public string Description
        {
            get { return (string)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }
        public bool DisplayEmailNotConfiguredMessage
        {
            get { return (bool)GetValue(DisplayEmailNotConfiguredMessageProperty); }
            set { SetValue(DisplayEmailNotConfiguredMessageProperty, value); }
        }

        public bool IsActionValid
        {
            get { return (bool)GetValue(IsActionValidProperty); }
            set { SetValue(IsActionValidProperty, value); }
        }

        public bool SupportsDescription
        {
            get => (bool)GetValue(SupportsDescriptionProperty);
            set => SetValue(SupportsDescriptionProperty, value);
        }

        protected override void Dispose(bool disposing)
        {
            // Only the hosted selection control is disposed here, and only when disposing is true.
            if (disposing && m_actionSelectionCtl != null)
            {
                m_actionSelectionCtl.Dispose();
            }
        }

        private static void OnPropertyDescriptionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ActionSelectionDlg actionselectionDlg)
            {
                actionselectionDlg.OnDescriptionChanged();
            }
        }

        private async void OnActionSelectionCtlActionModified(object sender, EventArgs e)
        {
            // The default description is used only if the text is blank or not user-edited, and
            // the action type differs from the stored Action. For example, typed text survives a
            // type change, but cleared text is refilled and the flag reset.
            if (string.IsNullOrWhiteSpace(Description) || !m_descriptionChangedByUser)
            {
                // Action is null on initial load
                if (Action == null || Action.ActionType != m_actionSelectionCtl.ActionType)
                {
                    Description = TLanguage.GetString(m_actionSelectionCtl.Action.ActionName);
                    m_descriptionChangedByUser = false;
                }
            }

            // Action is updated after the type comparison above, so that comparison sees the
            // previous type.
            Action = m_actionSelectionCtl.Action;

            IsActionValid = m_actionSelectionCtl.IsActionConfigCtlStateValid;

            if ((m_actionSelectionCtl.ActionType == ActionType.NotifyPersonnel || m_actionSelectionCtl.ActionType == SendEmail.StaticActionType || m_actionSelectionCtl.ActionType == ExportReport.StaticActionType) && m_serverInformationService != null)
            {
                bool notConfigured;
                try
                {
                    // ConfigureAwait(false) means the code after this await may run off the UI
                    // thread. For that reason, the dependency property is set through
                    // Dispatcher.SafeInvoke.
                    notConfigured = !await m_serverInformationService.IsSmtpServerConfigured().ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    // A failed query counts as configured, so the warning is hidden.
                    notConfigured = false;
                    ex.ToString();
                }
                Dispatcher.SafeInvoke(
                    () =>
                    {
                        DisplayEmailNotConfiguredMessage = notConfigured;
                    });
            }
            else
            {
                // All other action types, or a missing service, hide the warning.
                Dispatcher.SafeInvoke(() =>
                {
                    DisplayEmailNotConfiguredMessage = false;
                });
            }
        }

        private void OnButtonOkClicked(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void OnDescriptionChanged()
        {
            // A valid action needs both a non-empty description and a valid configuration control
            // state.
            IsActionValid = !string.IsNullOrEmpty(Description) && m_actionSelectionCtl.IsActionConfigCtlStateValid;
        }

        private void DescriptionChangedByUser(object sender, KeyEventArgs e)
        {
            // Any key event routed here marks the description as user-edited.
            m_descriptionChangedByUser = true;
        }

        public void Initialize(IWorkspace workspace, ActionUsage actionUsage, bool supportsDescription)
        {
            Initialize(workspace);
            // The base workspace initialization comes before the control is initialized.
            m_actionSelectionCtl.Initialize(workspace, actionUsage, supportsDescription);
            SupportsDescription = supportsDescription;
            // The null-conditional yields null when MainServer is null.
            m_serverInformationService = Proxy.EntityManager.MainServer?.GetServerInformationService();
        }

        public void Initialize(IWorkspace workspace, ActionUsage actionUsage, RoutableAction action, string description)
        {
            // The control is initialized with description support. Action is assigned before
            // UpdateAction, so if the control raises ActionModified, the types match and the
            // default description is not applied.
            Initialize(workspace, actionUsage, true);
            Action = action;
            m_actionSelectionCtl.UpdateAction(action);
            SupportsDescription = true;
            // The description is set last, so the caller's text replaces any default.
            Description = description;
        }
        public void Initialize(IWorkspace workspace, ActionUsage actionUsage, RoutableAction action)
        {
            Initialize(workspace, actionUsage, true);
            Action = action;
            m_actionSelectionCtl.UpdateAction(action);
            // The control still gets true, while the dialog itself reports no description support.
            SupportsDescription = false;
        }
    }
}
