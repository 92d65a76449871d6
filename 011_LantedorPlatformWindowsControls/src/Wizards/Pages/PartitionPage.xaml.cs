/*
 * Wizard page for choosing, or through the partition control creating, the partition that a new
 * entity will go into. The constructor sets up the control with the privilege needed to create the
 * given entity type. It also decides whether the system partition is shown. On each BeforeShowing,
 * it preselects a partition based on the state machine's ParentEntity and ParentPartition, and
 * falls back to the root partition when neither can be used. Callers read the result through
 * GetPartition and PartitionName.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Windows.Controls.Wizards;

namespace Lantedor.Platform.Windows.Controls.Wizards.Pages
{
    /// <summary>
    /// Interaction logic for PartitionPage.xaml
    /// </summary>
    public partial class PartitionPage : WizardPageBase
    {
        /// <summary>
        /// Must be assigned before InitializePartitionControl runs, because that method reads it to
        /// decide ShowSystemPartition.
        /// </summary>
        private readonly EntityType m_entityType;
        /// <summary>
        /// Filled by an "as" cast, so it is null for any other state machine type, and
        /// BeforeShowing would then throw when it reads ParentEntity.
        /// </summary>
        private readonly AddEntityWizardStateMachine m_trueWizardStateMachine;

        // ************************************************************************
        #region Public
        // ************************************************************************

        /// <summary>
        /// Creates an instance of the class PartitionPage.
        /// </summary>
        /// <param name="wizardStateMachine"></param>
        /// <param name="entityType"></param>
        /// <param name="backPage"></param>
        /// <param name="nextPage"></param>
        public PartitionPage(WizardStateMachine wizardStateMachine, EntityType entityType, GetPageDelegate backPage, GetPageDelegate nextPage)
            : base(wizardStateMachine, backPage ,nextPage)
        {
            m_entityType = entityType;
            m_trueWizardStateMachine = (wizardStateMachine as AddEntityWizardStateMachine);

            InitializeComponent();
            InitializePartitionControl(entityType);
        }

        /// <summary>
        /// The title of the wizard page.
        /// </summary>
        public override string StepTitle
        {
            get { return TLanguage.GetString(510); }
        }

        /// <summary>
        /// Gets a boolean indicating if the page state is valid.
        /// </summary>
        public override bool IsStateValid
        {
            // The page counts as valid when an existing partition is selected, or when the control
            // reports its own state as valid.
            get { return m_partitionControl.PartitionIsSelected || m_partitionControl.IsStateValid; }
        }

        //*************************************************************************
        /// <summary>
        /// Partition selected
        /// </summary>
        public string PartitionName
        {
            get { return m_partitionControl.PartitionName; }
        }

        /// <summary>
        /// Gets the new or selected partition.
        /// </summary>
        /// <param name="bCreated"></param>
        /// <returns></returns>
        public IBOPartition GetPartition(out bool bCreated)
        {
            // bCreated comes straight from the control and tells the caller whether the partition
            // returned was newly created rather than selected.
            var partition = m_partitionControl.GetPartition(out bCreated);
            
            return partition;
        }
        #endregion

        // ************************************************************************
        #region Private
        // ************************************************************************

        /// <summary>
        /// Called before the page is shown
        /// </summary>
        public override void BeforeShowing()
        {
            StateMachine.WizardDialog.StepTitle = StepTitle;
            StateMachine.WizardDialog.StepSubtitle = string.Empty;

            // Stays Guid.Empty when the state machine has no parent entity, which leads straight
            // to the root partition below.
            Guid parentOrArea = Guid.Empty;
            if (m_trueWizardStateMachine.ParentEntity != Guid.Empty)
            {
                // A parent that cannot be found gives null, and in that case the code falls back
                // to ParentPartition.
                var entity = m_trueWizardStateMachine.Proxy.EntityManager.GetEntity<IBOEntity>(m_trueWizardStateMachine.ParentEntity);
                bool isSecurityOrRole = (entity != null) && (entity.Type == EntityType.Area || entity.Type == EntityType.Partition);
                // Example: if ParentEntity is an Area, it is used as is; if it is a different
                // type, for instance a camera, ParentPartition is used instead, and that may
                // itself be Guid.Empty.
                parentOrArea = (isSecurityOrRole? m_trueWizardStateMachine.ParentEntity : m_trueWizardStateMachine.ParentPartition);
            }

            // The root partition is used when no candidate exists or when SetPartition rejects the
            // candidate by returning false.
            if (parentOrArea == Guid.Empty || !m_partitionControl.SetPartition(parentOrArea))
            {
                m_partitionControl.SetPartition(Guids.RootPartition);
            }
        }

        /// <summary>
        /// Initializes the partition control
        /// </summary>
        private void InitializePartitionControl(EntityType entityType)
        {
            Privilege privilege;
            // Looks up the privilege needed to create this entity type and passes it to the
            // control, which uses it when setting up its choices.
            Workspace.Privileges.GetAccessLevelOnEntityType(EntityAccessLevel.Create, entityType, out privilege);

            m_partitionControl.Initialize(Workspace, privilege, entityType);

            // True only when the page creates an Area; for every other type it is false.
            m_partitionControl.ShowSystemPartition = (m_entityType == EntityType.Area);
            // The system partition is always put in the excluded list, whichever entity type is
            // being created.
            m_partitionControl.ExcludedEntities = new List<Guid>() { Guids.SystemPartition };
        }


        /// <summary>
        /// Called when the selected partition is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnPartitionChanged(object sender, EventArgs e)
        {
            // Forwards selection changes through RaiseStateChanged so the wizard can check
            // IsStateValid again.
            RaiseStateChanged();
        }
        #endregion
    }
}
