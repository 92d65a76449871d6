/*
 * Shows only the warning and error entries of a diagnostic log. Assigning the Presenter dependency
 * property, in code or by binding, runs its change callback. That callback wraps the presenter's
 * Logs in a filtered ListCollectionView and publishes it through DiagnosticErrors for the XAML to
 * bind to; clearing the presenter clears the view. Link clicks are re-raised with this control as
 * sender.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables.Actions.Diagnostic;

namespace Lantedor.Platform.Windows.Controls.Diagnostics
{
    /// <summary>
    /// This user control displays warnings and errors of <see cref="EntityDiagnostic"/>
    /// </summary>
    public partial class EntityDiagnosticWarningItems
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EntityDiagnosticWarningItems"/> class.
        /// </summary>
        public EntityDiagnosticWarningItems()
        {
            InitializeComponent();
        }

        #region DiagnosticErrors

        /// <summary>
        /// list of diagnostic errors
        /// </summary>
        public ICollectionView DiagnosticErrors
        {
            get { return (ICollectionView)GetValue(DiagnosticErrorsProperty); }
            // The private setter means only a presenter change replaces the view.
            private set { SetValue(DiagnosticErrorsProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="DiagnosticErrors"/> dependency property
        /// </summary>
        public static readonly DependencyProperty DiagnosticErrorsProperty =
            DependencyProperty.Register("DiagnosticErrors", typeof(ICollectionView), typeof(EntityDiagnosticWarningItems));

        #endregion

        #region Presenter

        /// <summary>
        /// Gets or sets the presenter
        /// </summary>
        public EntityDiagnostic Presenter
        {
            get { return (EntityDiagnostic)GetValue(PresenterProperty); }
            set { SetValue(PresenterProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="Presenter"/> dependency property
        /// </summary>
        public static readonly DependencyProperty PresenterProperty =
            DependencyProperty.Register("Presenter", typeof(EntityDiagnostic), typeof(EntityDiagnosticWarningItems), new UIPropertyMetadata(null, OnPresenterPropertyChanged));

        /// <summary>
        /// Static callback required by the dependency property system; it forwards to the instance
        /// handler so each control rebuilds its own view.
        /// </summary>
        static void OnPresenterPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as EntityDiagnosticWarningItems;

            if (control != null)
            {
                control.OnPresenterPropertyChanged(e);
            }
        }

        #endregion

        #region EntityLinkButtonClicked
        /// <summary>
        /// Raises <see cref="EntityLinkButtonClicked"/>.
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">Provides data for the <see cref="EntityLinkButtonClicked"/> event</param>
        void OnEntityLinkButtonClicked(object sender, EventArgs<Guid> e)
        {
            // Re-raised with this control as sender; skipped when there are no subscribers.
            if (EntityLinkButtonClicked != null)
                EntityLinkButtonClicked(this, e);
        }

        /// <summary>
        /// Notify when link button is clicked in viewer
        /// </summary>
        public event EventHandler<EventArgs<Guid>> EntityLinkButtonClicked;

        #endregion

        #region PropertyChanged

        /// <summary>
        /// A new view is built on every presenter change, so the view never keeps filtering the
        /// previous presenter's logs. If Logs raises collection-change notifications, the view
        /// follows additions and removals and applies the filter to each one.
        /// </summary>
        void OnPresenterPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            //check if we still have a presenter
            if (Presenter != null)
            {
                //create a view list filtered on warnings and errors
                ListCollectionView filterView = new ListCollectionView(Presenter.Logs)
                {
                    Filter = ShowWarningsAndErrorsFilter
                };

                //set tree list
                DiagnosticErrors = filterView;
            }
            else
            {
                //unload diagnostic
                DiagnosticErrors = null;
            }
        }

        /// <summary>
        /// Keeps an entry only if it is a DiagnosticLogItem whose Result is Warning or Error; null
        /// and other types are dropped. For example, logs of Success, Warning and Error show two
        /// rows.
        /// </summary>
        bool ShowWarningsAndErrorsFilter(object obj)
        {
            var item = obj as DiagnosticLogItem;
            return ((item != null) && (item.Result == Result.Warning || item.Result == Result.Error));
        }
        #endregion
    }
}
