/*
 * Confirmation page that shows a tree summarising what the wizard will create. The tree comes from
 * a caller-supplied delegate, often built with a CreationSummaryBuilder. On each BeforeShowing the
 * page sets its title and subtitle and rebuilds the tree, so the summary reflects whatever was
 * entered on earlier pages.
 */
using System.Windows;
using System.Windows.Controls;

using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Windows.Controls.Wizards;

namespace Lantedor.Platform.Windows.Controls.Wizards.Pages
{
    /// <summary>
    /// Interaction logic for CreationSummaryPage.xaml
    /// </summary>
    public partial class CreationSummaryPage : WizardPageBase
    {
        /// <summary>
        /// Must return a fully built item, typically CreationSummaryBuilder.Root after BuildRoot
        /// and BuildChildren.
        /// </summary>
        public delegate TreeViewItem BuildTreeViewDelegate();

        /// <summary>
        /// Invoked without a null check, so a null delegate makes showing the page throw.
        /// </summary>
        private BuildTreeViewDelegate m_buildTreeViewCreateDelegate;

        public CreationSummaryPage(WizardStateMachine wizardStateMachine, BuildTreeViewDelegate buildTreeViewDelegate, GetPageDelegate backPage, GetPageDelegate nextPage)
            : base(wizardStateMachine, backPage, nextPage)
        {
            m_buildTreeViewCreateDelegate = buildTreeViewDelegate;

            InitializeComponent();
        }

        public override string StepTitle
        {
            get { return TLanguage.GetString(517); }
        }

        public override void BeforeShowing()
        {
            StateMachine.WizardDialog.StepTitle = StepTitle;
            StateMachine.WizardDialog.StepSubtitle = TLanguage.GetString(516);
            BuildTreeView();
        }

        private void BuildTreeView()
        {
            // Cleared first so that going back and forth between pages leaves a single root item
            // rather than stacking copies.
            m_tree.Items.Clear();
            m_tree.Items.Add(m_buildTreeViewCreateDelegate.Invoke());
        }
    }
}
