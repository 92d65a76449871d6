/*
 * Outcome page that adds a list of follow-up actions that callers can fill in, and uses its own
 * style dictionary in place of the base page's. It keeps the base class's creation, saving and
 * rollback on BeforeShowing unchanged. It also reports that it can never go back.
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
    /// Creation outcome page that also offers follow-up actions.
    /// </summary>
    public class CreationOutcomePageWithActions : CreationOutcomePage
    {
        // ************************************************************************
        #region Constructors
        // ************************************************************************

        /// <summary>
        /// Constructor for CreationOutcomePageWithActions
        /// </summary>
        /// <param name="wsm"></param>
        /// <param name="oDelegate">Function that encapsulates required process after clicking next</param>
        /// <param name="oBackPage"></param>
        /// <param name="oNextPage"></param>
        public CreationOutcomePageWithActions(WizardStateMachine wsm, PostCreateProcessDelegate oDelegate, GetPageDelegate oBackPage, GetPageDelegate oNextPage)
            : base(wsm, oDelegate, oBackPage, oNextPage)
        {
            // Starts empty, since this class never adds actions itself. Callers fill the
            // collection, and because it is observable, bound views update as they do.
            Actions = new ObservableCollection<AddEntityNextAction>();

            // Runs after the base constructor has already applied its own style, so a successful
            // load here overrides it, and a failed load leaves the base style in place.
            var rd = Application.LoadComponent(new Uri("/Lantedor.Platform.Windows.Controls;component/Wizards/Pages/CreationOutcomePageWithActions.style.xaml", UriKind.Relative)) as ResourceDictionary;
            if (rd != null)
            {
                Style = rd["CreationOutcomePageStyleWithActions"] as Style;
            }
        }
        #endregion Constructors

        // ************************************************************************
        #region Public
        public ObservableCollection<AddEntityNextAction> Actions { get; private set; }
        /// <summary>
        /// Always false, whatever the outcome, whereas the base page only hides Back after a
        /// successful creation.
        /// </summary>
        public override bool CanGoBack { get { return false; } }

        #endregion Public
    }
}
