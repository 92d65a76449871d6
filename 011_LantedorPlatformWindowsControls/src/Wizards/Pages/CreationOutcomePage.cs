/*
 * Wizard page that runs the caller's creation delegate each time it is shown. It saves pending
 * entity changes to the data store or rolls them back, and lists every step's result. Success is
 * exposed through HasSucceeded and the read-only Outcomes list so the page style can bind to them.
 * It then publishes an AddEntityWizardStateMachineOutput on the state machine. The state machine
 * must be a WorkspaceDependantWizardStateMachine, because the Proxy's EntityManager is used for
 * saving and rolling back.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;

using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Windows.Controls.Wizards;

namespace Lantedor.Platform.Windows.Controls.Wizards.Pages
{
    /// <summary>
    /// Wizard page that runs the creation process and shows its outcome.
    /// </summary>
    public class CreationOutcomePage : WizardPageBase
    {
        /// <summary>
        /// Invoked with no null check in BeforeShowing, so a null delegate makes showing the page
        /// throw.
        /// </summary>
        private readonly PostCreateProcessDelegate m_oPostCreateDelegate = null;
        private readonly WorkspaceDependantWizardStateMachine m_wwsm;
        /// <summary>
        /// Backing list for Outcomes, refilled from scratch on every BeforeShowing so that showing
        /// the page again does not duplicate entries.
        /// </summary>
        private readonly ObservableCollection<AddEntityOutcome.AtomicOutcome> m_outcomes = new ObservableCollection<AddEntityOutcome.AtomicOutcome>();
        /// <summary>
        /// The outcome is passed by ref, so the delegate may fill the given instance or replace it.
        /// </summary>
        public delegate void PostCreateProcessDelegate(ref AddEntityOutcome oOutcome);

        /// <summary>
        /// Registered as a dependency property so bindings and style triggers update when
        /// BeforeShowing sets it.
        /// </summary>
        public static readonly DependencyProperty HasSucceededProperty =
            DependencyProperty.Register("HasSucceeded", typeof(bool), typeof(CreationOutcomePage));

        /// <summary>
        /// Makes the theme style keyed on this type the default, which applies unless the
        /// constructor finds the explicit page style.
        /// </summary>
        static CreationOutcomePage()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CreationOutcomePage), new FrameworkPropertyMetadata(typeof(CreationOutcomePage)));
        }

        // ************************************************************************
        #region Constructors
        // ************************************************************************

        /// <summary>
        /// Constructor for CreationOutcomePage
        /// </summary>
        /// <param name="wsm"></param>
        /// <param name="oDelegate">Function that encapsulates required process after clicking next</param>
        /// <param name="oBackPage"></param>
        /// <param name="oNextPage"></param>
        public CreationOutcomePage(WizardStateMachine wsm, PostCreateProcessDelegate oDelegate, GetPageDelegate oBackPage, GetPageDelegate oNextPage)
            : base(wsm, oBackPage, oNextPage)
        {
            Outcomes = new ReadOnlyObservableCollection<AddEntityOutcome.AtomicOutcome>(m_outcomes);

            // If the dictionary fails to load as a ResourceDictionary, the page keeps its default
            // style rather than failing.
            var rd = Application.LoadComponent(new Uri("/Lantedor.Platform.Windows.Controls;component/Wizards/Pages/CreationOutcomePage.style.xaml", UriKind.Relative)) as ResourceDictionary;
            if (rd != null)
            {
                Style = rd["CreationOutcomePageStyle"] as Style;
            }

            // Checked after the base constructor has run; any other state machine type is rejected
            // with ArgumentException.
            m_wwsm = StateMachine as WorkspaceDependantWizardStateMachine;
            if (m_wwsm == null)
            {
                throw new ArgumentException();
            }

            m_oPostCreateDelegate = oDelegate;
            StepTitle = TLanguage.GetString(515);
        }
        #endregion Constructors

        // ************************************************************************
        #region Public
        // ************************************************************************

        /// <summary>
        /// Gets/sets a boolean indicating if the creation has succeeded.
        /// </summary>
        public bool HasSucceeded
        {
            get { return (bool)GetValue(HasSucceededProperty); }
            set { SetValue(HasSucceededProperty, value); }
        }

        /// <summary>
        /// Gets the outcome of the creation pass.
        /// </summary>
        public AddEntityOutcome Outcome { get; private set; }

        /// <summary>
        /// Gets a list of created entities.
        /// </summary>
        public ReadOnlyObservableCollection<AddEntityOutcome.AtomicOutcome> Outcomes { get; }

        #endregion Public

        // ************************************************************************
        #region Overrides
        // ************************************************************************
        /// <summary>
        /// Runs the creation process
        /// </summary>
        public override void BeforeShowing()
        {
            StateMachine.WizardDialog.StepTitle = StepTitle;
            StateMachine.WizardDialog.StepSubtitle = string.Empty;

            AddEntityOutcome oOutcome = new AddEntityOutcome();
            // Cleared first so that if the delegate throws, no output from an earlier pass stays
            // on the state machine.
            StateMachine.Output = null;
            m_oPostCreateDelegate(ref oOutcome);

            // The data store is only updated when the delegate reported success and the
            // EntityManager actually holds changes; otherwise this step adds no entries.
            if (oOutcome.Succeeded && m_wwsm.Proxy.EntityManager.HasChanges)
            {
                if (m_wwsm.Proxy.EntityManager.UpdateDS(out var oResult))
                {
                    oOutcome.AtomicOutcomes.Add(new AddEntityOutcome.AtomicOutcome(true, 522));
                }
                else
                {
                    oOutcome.AtomicOutcomes.Add(new AddEntityOutcome.AtomicOutcome(false, 520));
                    // The result's own message is only added when its resource id differs from the
                    // 520 entry just added, which avoids listing the same message twice.
                    if (oResult != null && oResult.ResourceId != 520)
                    {
                        oOutcome.AtomicOutcomes.Add(new AddEntityOutcome.AtomicOutcome(false, oResult.GetResourceMessage()));
                    }
                }
            }

            // Succeeded is read again here, after the save attempt, so this block runs whenever
            // the outcome is not successful at this point.
            if (!oOutcome.Succeeded)
            {
                // Once CreatedEntities is cleared, the output set at the end of this method
                // carries no entities after a failure.
                oOutcome.CreatedEntities.Clear(); // We need to clear this because we want to make sure nothing can be outputted

                // Each branch records a result: 521 when Rollback returns true and 519 when it
                // returns false.
                if (m_wwsm.Proxy.EntityManager.Rollback())
                {
                    oOutcome.AtomicOutcomes.Add(new AddEntityOutcome.AtomicOutcome(false, 521));
                }
                else
                {
                    oOutcome.AtomicOutcomes.Add(new AddEntityOutcome.AtomicOutcome(false, 519));
                }
            }

            m_outcomes.Clear();
            foreach (AddEntityOutcome.AtomicOutcome outcome in oOutcome.AtomicOutcomes)
            {
                m_outcomes.Add(outcome);
            }

            // HasSucceeded and Outcome are only set after all entries are added, so bindings see
            // the full list along with the final status.
            HasSucceeded = oOutcome.Succeeded;
            Outcome = oOutcome;

            // After success, Back and Cancel are disabled and hidden, so the user cannot leave
            // through earlier pages once the changes are kept. After failure, both stay available.
            StateMachine.WizardDialog.IsBackEnabled = !HasSucceeded;
            StateMachine.WizardDialog.IsBackVisible = !HasSucceeded;

            StateMachine.WizardDialog.IsCancelEnabled = !HasSucceeded;
            StateMachine.WizardDialog.IsCancelVisible = !HasSucceeded;

            // The first argument is always true, even on failure, and CreatedEntities is empty in
            // that case. The last argument is true only when the wizard dialog is not being shown.
            StateMachine.Output = new AddEntityWizardStateMachineOutput(true, oOutcome.CreatedEntities, !StateMachine.ShowWizardDialog);
        }
        #endregion Overrides
    }
}
