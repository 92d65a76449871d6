/*
 * Shows the diagnostic of one entity held by an EntityDiagnostic presenter. The user can rerun the
 * diagnostic, inspect one log entry or save the log to a text file. The constructor stores the
 * presenter, builds the XAML and starts a diagnostic right away. The Refresh command, which has
 * the F5 gesture and is bound in the XAML, starts another run, but only while the control is
 * loaded and the presenter reports no run in progress. Per-row detail buttons read their log item
 * from their DataContext, and the save button writes through the presenter after a file dialog.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Lantedor.Concurrency;
using Lantedor.Platform.Common.Core;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables.Actions.Diagnostic;
using Lantedor.Windows.Controls;
using Microsoft.Win32;

namespace Lantedor.Platform.Windows.Controls.Diagnostics
{
    /// <summary>
    /// This user control displays entity diagnostic
    /// </summary>
    public partial class EntityDiagnosticCtl
    {
        #region Constructors

        public EntityDiagnosticCtl(EntityDiagnostic presenter)
        {
            // Set before InitializeComponent so Presenter is already non-null when the XAML is
            // built and its command bindings, whose handlers read Presenter, are attached.
            Presenter = presenter;

            InitializeComponent();

            // Follows the flow direction of the current UI culture, so right-to-left languages get
            // a mirrored layout.
            this.FlowDirection = TLanguage.CultureFlowDirection;

            //refresh the diagnostic
            Callflow.BeginExecute(Presenter.RequestDiagnostic(), null);
        }

        #endregion

        #region Presenter

        /// <summary>
        /// Gets the presenter
        /// </summary>
        public EntityDiagnostic Presenter { get; private set; }

        #endregion

        #region EntityLinkButtonClicked
        /// <summary>
        /// Raises <see cref="EntityLinkButtonClicked"/>.
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">Provides data for the <see cref="EntityLinkButtonClicked"/> event</param>
        void OnEntityLinkButtonClicked(object sender, EventArgs<Guid> e)
        {
            // Re-raised with this control as sender and the same Guid payload; the null check
            // skips raising when no one is subscribed.
            if (EntityLinkButtonClicked != null)
                EntityLinkButtonClicked(this, e);
        }

        /// <summary>
        /// Notify when link button is clicked in viewer
        /// </summary>
        public event EventHandler<EventArgs<Guid>> EntityLinkButtonClicked;

        #endregion

        #region Events handlers

        #region Button
        /// <summary>
        /// Occurs when button clicked
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">The event data.</param>
        private void OnButtonDetails(object sender, RoutedEventArgs e)
        {
            // The details button sits in a log row, so its DataContext is that row's
            // DiagnosticLogItem; any other sender or context makes the click do nothing.
            Button button = (sender as Button);

            if (button == null)
                return;

            DiagnosticLogItem log = (button.DataContext as DiagnosticLogItem);

            if (log == null)
                return;

            // Severity picks only the message box title and icon, while the body is always
            // log.Details. Error and Warning have their own branches; Success and any other result
            // fall to the default branch with a Details title and an information icon.
            switch (log.Result)
            {
                case Result.Error:
                    EmoMessageBox.Show(TLanguage.GetString(1307 /* Error #1307*/),
                        log.Details,
                        TLanguage.GetString(19 /* OK */ ),
                        EmoMessageBoxImage.Error);
                    break;
                case Result.Warning:
                    EmoMessageBox.Show(TLanguage.GetString(3405 /* Warning #3405*/),
                        log.Details,
                        TLanguage.GetString(19 /* OK */ ),
                        EmoMessageBoxImage.Warning);
                    break;
                default:
                    EmoMessageBox.Show(TLanguage.GetString(1095 /* Details */ ),
                    log.Details,
                    TLanguage.GetString(19 /* OK */ ),
                    EmoMessageBoxImage.Information);
                    break;
            }
        }

        /// <summary>
        /// Occurs when button save clicked
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">The event data.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void OnButtonSaveClick(object sender, RoutedEventArgs e)
        {
            // The click does nothing when the presenter has no entity, since the suggested file
            // name is built from Entity.Name.
            if (Presenter.Entity != null)
            {
                try
                {
                    // For an entity named Door 1, the suggested name is Door 1, a space, the
                    // localized word for diagnostic, then .txt.
                    SaveFileDialog saveFileDlg = new SaveFileDialog
                    {
                        FileName = string.Format("{0} {1}.txt", Presenter.Entity.Name, TLanguage.GetString(3882 /* Diagnostic */)),
                        DefaultExt = "*.txt",
                        Filter = TLanguage.GetString(6637 /* Text file (*.txt)|*.txt */)
                    };

                    // ShowDialog returns a nullable bool: cancelling gives false and
                    // GetValueOrDefault turns null into false, so only true leads to a save.
                    if (saveFileDlg.ShowDialog().GetValueOrDefault())
                    {
                        Presenter.SaveLogs(saveFileDlg.FileName);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from building the dialog, showing it or SaveLogs is shown to
                    // the user instead of escaping the click handler.
                    EmoMessageBox.ShowException(ex);
                }
            }
        }
        #endregion

        #region Command

        /// <summary>
        /// <see cref="CanExecuteRoutedEventHandler"/>
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">The event data.</param>
        private void OnCommandRefreshCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            //can execute if not refreshing diagnostic
            if (IsLoaded == true)
                e.CanExecute = !Presenter.IsRunningDiagnostic;

            // When the control is not yet loaded, CanExecute keeps its default of false, so F5 and
            // bound buttons stay disabled; marking the event handled stops the query from routing
            // further.
            e.Handled = true;
        }

        /// <summary>
        /// <see cref="ExecutedRoutedEventHandler"/>
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">The event data.</param>
        private void OnCommandRefreshExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            //refreh the diagnostic
            Callflow.BeginExecute(Presenter.RequestDiagnostic(), null);

            // Marked handled so the Executed event does not route on to outer bindings of the same
            // command.
            e.Handled = true;
        }

        /// <summary>
        /// Command
        /// </summary>
        public static RoutedCommand Refresh = new RoutedCommand("Refresh", typeof (EntityDiagnosticDlg),new InputGestureCollection(new List<KeyGesture>() { new KeyGesture(Key.F5)}));
        
        #endregion

        #endregion
    }
}
