using System;
using System.Windows;

using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Windows.Controls.Wizards;

namespace Lantedor.Platform.Windows.Controls.Wizards.Pages
{
    /// <summary>
    /// Interaction logic for AreaPage.xaml
    /// </summary>
    public partial class AreaPage : WizardPageBase
    {
        private readonly Privilege m_requiredPrivilege = Privilege.None;
        private readonly AddEntityWizardStateMachine m_trueWizardStateMachine;

        // ************************************************************************
        #region Public
        // ************************************************************************

        /// <summary>
        /// Creates an instance of the class AreaPage.
        /// </summary>
        /// <param name="wizardStateMachine"></param>
        /// <param name="requiredPrivilege"></param>
        /// <param name="backPage"></param>
        /// <param name="nextPage"></param>
        public AreaPage(WizardStateMachine wizardStateMachine, Privilege requiredPrivilege, GetPageDelegate backPage, GetPageDelegate nextPage)
            : base(wizardStateMachine, backPage, nextPage)
        {
            m_requiredPrivilege = requiredPrivilege;
            m_trueWizardStateMachine = (wizardStateMachine as AddEntityWizardStateMachine);

            InitializeComponent();
            InitializeAreaCombo();
        }

        /// <summary>
        /// The title of the wizard page.
        /// </summary>
        public override string StepTitle
        {
            get { return TLanguage.GetString(1971); }
        }

        /// <summary>
        /// Gets a boolean indicating if the page state is valid.
        /// </summary>
        public override bool IsStateValid
        {
            get { return (m_cbArea.SelectedEntity != Guid.Empty); }
        }

        /// <summary>
        /// Gets the selected area guid
        /// </summary>
        public Guid SelectedArea
        {
            get
            {
                return m_cbArea.SelectedEntity;
            }
        }
        #endregion

        // ************************************************************************
        #region Private
        // ************************************************************************

        /// <summary>
        /// Called when the selected area is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnAreaChanged(object sender, EventArgs e)
        {
            RaiseStateChanged();
        }

        /// <summary>
        /// Called before the page is shown
        /// </summary>
        public override void BeforeShowing()
        {
            StateMachine.WizardDialog.StepTitle = StepTitle;
            StateMachine.WizardDialog.StepSubtitle = "";

            if (m_trueWizardStateMachine.ParentPartition != Guid.Empty)
            {
                SelectArea(m_trueWizardStateMachine.ParentPartition);
            }
        }

        /// <summary>
        /// Initializes the area combo
        /// </summary>
        private void InitializeAreaCombo()
        {
            m_cbArea.Initialize(Workspace);

            m_cbArea.ViewType = typeof(EntityBrowserLogicalView);
            m_cbArea.SelectableEntityTypes.Clear();
            m_cbArea.SelectableEntityTypes.Add(EntityType.Partition);
            m_cbArea.SelectableEntityTypes.Add(EntityType.SystemConfiguration);

            m_cbArea.Refresh();

            if (m_cbArea.Provider is EntityBrowserLogicalView view)
            {
                view.ApplyPrivilegeOnSelectableItems(m_requiredPrivilege);
            }

            SelectArea(Guids.SystemConfiguration);
        }

        /// <summary>
        /// Selects the specified area
        /// </summary>
        /// <param name="area"></param>
        private void SelectArea(Guid area)
        {
            m_cbArea.SelectEntity(area);
        }

        #endregion
    }
}
