/*
 * Drives entity creation for an add-entity wizard. Derived classes override
 * CreateEntity(AddEntityOutcome) to build the entity and can call PostCreation, which names it,
 * applies custom field values, attaches it to partitions and a hierarchical parent, and records an
 * AtomicOutcome. The public CreateEntity then commits pending EntityManager changes when every
 * outcome succeeded, or rolls them back otherwise, and publishes an
 * AddEntityWizardStateMachineOutput. DesiredPartitions, ParentEntity and ParentPartition are
 * shared state read by partition assignment and parenting, so UpdateDesiredPartitions and the
 * parent setters should run before creation. The summary helpers build styled TreeViewItem rows
 * for the wizard's summary.
 */
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Common.Core.CustomFields;
using Lantedor.Platform.Windows.Controls.TypedFields.TypedFieldItems;
using Lantedor.Platform.Windows.Controls.Wizards.Pages;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.EntityRelations;
using Lantedor.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.Wizards
{
    /// <summary>
    /// Entity creation state machine
    /// </summary>
    public abstract class AddEntityWizardStateMachine : WorkspaceDependantWizardStateMachine
    {
        #region Members

        /// <summary>
        /// Computed once in the constructor from the custom field definitions related to
        /// EntityTypeToCreate; derived classes can overwrite it through the protected
        /// HasCustomFields setter.
        /// </summary>
        private bool m_bHasCustomFields;
        //A custom page implementation is needed for entity creation.
        protected BasicInfoPage m_wpBasicInfoPage;
        /// <summary>
        /// Page whose values PostCustomFieldCreation copies onto the new entity; when it is null,
        /// PopulateStepTree leaves the steps alone and no custom values are applied.
        /// </summary>
        protected CustomFieldPage m_wpCustomFields;

        #endregion Members

        #region Getters\Setters

        /// <summary>
        /// Partitions the new entity should join, read by CanAddToPartition, GetDesiredPartitions,
        /// AssignToPartition and PostCreation; UpdateDesiredPartitions fills it from the browser
        /// selection, and GetDesiredPartitions expects it to be set.
        /// </summary>
        public List<System.Guid> DesiredPartitions
        {
            get;
            set;
        }

        /// <summary>
        /// Parent entity under which the created entity is added.
        /// </summary>
        public System.Guid ParentEntity
        {
            // Empty means no parent was chosen; PostCreation then substitutes the system
            // configuration entity for hierarchical types, and in the no-dialog path overwrites it
            // with ParentPartition.
            get;
            set;
        }

        /// <summary>
        /// Partition used as parent when the parent entity cannot be used.
        /// </summary>
        public System.Guid ParentPartition
        {
            // Also copied into ParentEntity by PostCreation when the wizard dialog is not shown.
            get;
            set;
        }

        /// <summary>
        /// Returns whether IME is enabled for the type of entity to create.
        /// </summary>
        public bool EnableIME
        {
            // Only the Pov3 type disables input method editing; every other type enables it.
            get { return EntityTypeToCreate != EntityType.Pov3; }
        }

        /// <summary>
        /// Returns the type of entity that can be created by the state machine.
        /// </summary>
        public EntityType EntityTypeToCreate { get; }

        /// <summary>
        /// Indicates whether or not the entity we are creating has custom fields.
        /// </summary>
        public bool HasCustomFields
        {
            get { return m_bHasCustomFields; }
            protected set { m_bHasCustomFields = value; }
        }

        /// <summary>
        /// Indicates whether or not the user can create an entity in any of the desired partitions.
        /// </summary>
        public virtual bool CanAddToPartition
        {
            get
            {
                // Without a workspace, proxy or partition list the answer is false rather than an
                // exception.
                if (Workspace != null && Proxy != null && DesiredPartitions != null)
                {
                    // The privilege needed to add this entity type, checked against each desired
                    // partition.
                    var requiredPrivilege = EntityTypeUtilities.GetRequiredPrivilege(EntityTypeToCreate, EntityAccessLevel.Add);

                    foreach (var desiredPartition in DesiredPartitions)
                    {
                        // Partitions the proxy cannot resolve are skipped; the first resolvable
                        // partition where the logged-on user holds the privilege returns true at
                        // once.
                        IBOPartition partition = Proxy.EntityManager.GetEntity<IBOPartition>(desiredPartition);

                        if (partition != null && partition.LoggedOnUserHasPrivilege(requiredPrivilege))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        #endregion Getters\Setters

        #region Constructors

        /// <summary>
        /// EntityTypeToCreate is set before GetHasCustomFields runs, since that lookup is keyed by
        /// the type; reordering these lines would query custom fields for the default type.
        /// </summary>
        protected AddEntityWizardStateMachine(IWorkspace workspace, EntityType entityTypeToCreate, object inputState)
            : base(workspace)
        {
            this.EntityTypeToCreate = entityTypeToCreate;            
            this.InputState = inputState;
            m_bHasCustomFields = GetHasCustomFields();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Create the entity and setup the output.
        /// </summary>
        public override bool CreateEntity()
        {
            // A fresh outcome per call; the derived CreateEntity(outcome) fills its atomic
            // outcomes and created entities.
            AddEntityOutcome outcome = new AddEntityOutcome();
            // Cleared first so the output of an earlier run does not remain if creation throws.
            this.Output = null;

            CreateEntity(outcome);
            // Succeeded turns false as soon as any atomic outcome has an Error result; warnings
            // still count as success.
            bool result = outcome.Succeeded;

            //Commit data in database, but check if there are some changes to commit first.
            if (result && Proxy.EntityManager.HasChanges)
            {
                // Partition assignment runs again just before commit; AssignToPartition returns
                // true immediately when the entity already has a partition, for example after
                // PostCreation assigned it.
                if (AssignToPartition(outcome))
                {
                    SystemError error;
                    // UpdateDS writes all pending EntityManager changes; its return value replaces
                    // result, and a non-null error is also shown to the user.
                    result = Proxy.EntityManager.UpdateDS(out error);

                    if (error != null)
                    {
                        EmoMessageBox.Show(
                            TLanguage.GetString(1307),
                            TLanguage.GetString(error.ResourceId),
                            TLanguage.GetString(19),
                            EmoMessageBoxImage.Error);
                    }
                }
                else
                {
                    // Failing to assign a partition blocks the commit, and the rollback below
                    // discards the pending entity.
                    result = false;
                }
            }

            // Rollback changes
            if (result == false)
            {
                // Rollback runs for any failure, whether from creation, partition assignment or
                // the commit, so a half-built entity does not stay pending in the EntityManager.
                Proxy.EntityManager.Rollback();
            }

            // Store the result in the output.
            Output = new AddEntityWizardStateMachineOutput(result, outcome.CreatedEntities, result && !ShowWizardDialog);

            // result was also given to the output as its jump flag, and rename-after-creation was
            // requested only for a successful run without the dialog, where PostCreation assigned
            // a generated default name.
            return result;
        }

        /// <summary>
        /// Create the entity and store additional result in the AddEntityOutcome object.
        /// </summary>
        public virtual void CreateEntity(AddEntityOutcome outcome)
        {
            //Do nothing.
        }

        /// <summary>
        /// Return all desired partitions from the DesiredPartitions GUIDs
        /// </summary>
        public List<IBOPartition> GetDesiredPartitions()
        {
            // Each GUID is resolved through the entity manager and unresolvable ones are dropped,
            // so the result can be shorter than DesiredPartitions or empty.
            List<IBOPartition> partitions = new List<IBOPartition>();

            foreach (System.Guid guidPart in DesiredPartitions)
            {
                IBOPartition partition = Proxy.EntityManager.GetEntity<IBOPartition>(guidPart);
                if (partition != null)
                {
                    partitions.Add(partition);
                }
            }

            return partitions;
        }

        /// <summary>
        /// After the base builds the steps, the custom field step is dropped when its page reports
        /// no custom fields.
        /// </summary>
        public override void PopulateStepTree()
        {
            base.PopulateStepTree();

            //Do not add custom field page if there is no custom fields.
            if (m_wpCustomFields != null
                && m_wpCustomFields.HasCustomFields == false
                && WizardDialog.WizardSteps.Contains(m_wpCustomFields.Step))
            {
                // The steps are copied and filtered, and a new collection is assigned to
                // WizardSteps instead of removing the step in place.
                var steps = new List<Lantedor.Windows.Controls.Wizards.IWizardStep>(WizardDialog.WizardSteps);
                steps.Remove(m_wpCustomFields.Step);

                WizardDialog.WizardSteps = new System.Collections.ObjectModel.Collection<Lantedor.Windows.Controls.Wizards.IWizardStep>(steps);
            }
        }

        /// <summary>
        /// Update the desired partitions from a parent item.
        /// Preferably call this right before showing the wizard.
        /// </summary>
        public void UpdateDesiredPartitions(BrowserItem parentItem)
        {
            var newParents = new List<System.Guid>();
            if (parentItem != null)
            {
                // Choosing the system configuration node maps to the root partition.
                if (parentItem.Entity.EntityGuid == Synergis.Common.Guids.SystemConfiguration)
                {
                    newParents.Add(Synergis.Common.Guids.RootPartition);
                }
                else if (parentItem.SpecificPartition != System.Guid.Empty)
                {
                    // An explicit partition on the browser item takes precedence over the entity's
                    // own partitions.
                    newParents.Add(parentItem.SpecificPartition);
                }
                else if (parentItem.Entity.Type == EntityType.Unit)
                {
                    // For a Unit, the browser item's own GUID is used as the desired partition.
                    newParents.Add(parentItem.Guid);
                }
                else
                {
                    // Otherwise the new entity targets every partition of the selected entity.
                    newParents.AddRange(parentItem.Entity.Partitions);
                }
            }

            // The system partition is removed from the targets; List.Remove drops only its first
            // occurrence.
            if (newParents.Contains(Synergis.Common.Guids.SystemPartition))
            {
                newParents.Remove(Synergis.Common.Guids.SystemPartition);
            }

            // Falls back to the root partition; for example a null parentItem, or a parent whose
            // only partition was the system partition, ends up as a single-item list holding
            // RootPartition.
            if (newParents.Count == 0)
            {
                newParents.Add(Synergis.Common.Guids.RootPartition);
            }

            DesiredPartitions = newParents;

            // If the desired parent is not available, we try to find an available item for which we are permitted to create an entity.
            if (!Synergis.Windows.Data.FeatureManager.FeatureAvailabilityManager.Instance.IsAvailable(new string[] { "9260e773-4d06-4778-99e6-a638b2e4e6e1" }) && this.CanAddToPartition == false)
            {
                // When a feature identified by a fixed GUID is unavailable and the user cannot add
                // to any desired partition, the targets are replaced by a partition the user's
                // privileges allow.
                Guid masterPartition;
                // masterPartition receives the partition reported for the Add access level on this
                // entity type, and the partitions carrying that privilege are then looked up from
                // it.
                this.Workspace.Privileges.GetAccessLevelOnEntityType(EntityAccessLevel.Add, EntityTypeToCreate, out masterPartition);

                ICollection<Guid> partitions;
                this.Workspace.Privileges.GetPartitionsWithPrivilege(masterPartition, out partitions);

                if (partitions.Count > 0)
                {
                    // Only the first permitted partition is used; if none are returned, the
                    // desired partitions stay as computed above.
                    DesiredPartitions = partitions.First().ObjectToList();
                }
            }
        }

        /// <summary>
        /// Assign entity to desired partitions
        /// </summary>
        protected virtual bool AssignToPartition(AddEntityOutcome outcome)
        {
            // Stays false if no desired partition resolves, which leads to an error box below.
            bool assigned = false;

            //Only support 1 new entity at once for assigning to partition.
            IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(outcome.CreatedEntities[0].EntityGuid);
            // Only the first entry of CreatedEntities is assigned, so callers must have added at
            // least one; an entity the manager cannot resolve returns false without a message.
            if (entity != null)
            {
                // Already assigned to a partition (NVR server for ex.)
                if (entity.Partitions.Count > 0)
                    return true;

                String failedPartitionName = String.Empty;

                if (DesiredPartitions != null)
                {
                    // The entity is added to each resolvable partition in order; the first refusal
                    // stops the loop and records that partition's name, while earlier additions
                    // stay pending until commit or rollback.
                    foreach (System.Guid guidPart in DesiredPartitions)
                    {
                        IBOPartition partition = Proxy.EntityManager.GetEntity<IBOPartition>(guidPart);
                        if (partition != null)
                        {
                            assigned = partition.AddChild(entity.EntityGuid);
                            if (!assigned)
                            {
                                failedPartitionName = partition.Name;
                                break;
                            }
                        }
                    }
                }

                if (assigned == false)
                {
                    // With no partitions to try a generic error is shown; otherwise the failed
                    // partition's name is the message body.
                    if (DesiredPartitions == null || DesiredPartitions.Count == 0)
                    {
                        EmoMessageBox.Show(TLanguage.GetString(5935),
                                                               TLanguage.GetString(100),
                                                               TLanguage.GetString(25),
                                                               EmoMessageBoxImage.Error);
                    }
                    else
                    {
                        EmoMessageBox.Show(TLanguage.GetString(4210),
                                                               failedPartitionName,
                                                               TLanguage.GetString(25),
                                                               EmoMessageBoxImage.Error);
                    }
                }
            }

            return assigned;
        }

        #region Summary Tools

        /// <summary>
        /// Creates a styled tree row and attaches it under parent when one is given; the style
        /// resource must exist, since FindResource throws otherwise.
        /// </summary>
        protected System.Windows.Controls.TreeViewItem CreateSummaryItem(TreeViewItem parent, string text)
        {
            System.Windows.Controls.TreeViewItem item = new TreeViewItem();

            item.Style = (Style)System.Windows.Application.Current.FindResource("PianoGlassTreeViewItem");
            item.Header = text;

            //Some summaries do not have a parent (ie. CustomFieldsSummary)
            if (parent != null)
            {
                parent.Items.Add(item);
            }
            return item;
        }

        protected System.Windows.Controls.TreeViewItem CreateSummaryItem(TreeViewItem parent, string text, string value)
        {
            // Renders the row as "text: value".
            return CreateSummaryItem(parent, string.Format("{0}: {1}", text, value));
        }

        protected virtual string GetDefaultCreationEntityName(IBOEntity entity)
        {
            // Formats a localized template with the lowercased localized name of the entity's
            // type.
            return String.Format(TLanguage.GetString(8793), TLanguage.GetString(GlobalTypes.GetEntityDefinition(entity.Type).NameResourceID).ToLower());
        }

        #endregion Summary Tools

        /// <summary>
        /// Finalizes one created entity: an empty errorMessage means the derived creation
        /// succeeded, and the atomic outcome added at the end carries either a success message
        /// built from the type name or the error prefixed by a localized label.
        /// </summary>
        protected void PostCreation(ref AddEntityOutcome oOutcome, IBOEntity entity, string errorMessage)
        {
            bool assignSucceed = false;
            bool bCreationSucceed = string.IsNullOrEmpty(errorMessage);

            string message = string.IsNullOrEmpty(errorMessage) ?
                $"{TLanguage.GetString(518)} - {TLanguage.GetString(GlobalTypes.GetEntityDefinition(EntityTypeToCreate).NameResourceID)}" : 
                errorMessage;

            if (entity != null)
            {
                // Recorded as created right away; the list is cleared at the end if a later step
                // marks the creation failed.
                oOutcome.CreatedEntities.Add(new AddEntityWizardStateMachineOutput.EntityCreationInfo(entity.EntityGuid, entity.Type));

                // With the dialog, name, description and custom values come from the wizard pages,
                // and partition assignment is delegated to the basic info page.
                if (ShowWizardDialog)
                {
                    entity.Name = m_wpBasicInfoPage.EntityName;
                    entity.Description = m_wpBasicInfoPage.EntityDescription;

                    PostCustomFieldCreation(entity, m_wpCustomFields);

                    if (!m_wpBasicInfoPage.AddToPartition(oOutcome, entity, out assignSucceed))
                    {
                        // The failure message differs when the only target was the root partition.
                        if (DesiredPartitions.Count == 1 && DesiredPartitions[0] == Synergis.Common.Guids.RootPartition)
                        {
                            message = TLanguage.GetString(4228);
                        }
                        else
                        {
                            message = TLanguage.GetString(808);
                        }

                        bCreationSucceed = false;
                    }
                }
                else
                {
                    // Without the dialog, the parent partition becomes the parent entity and the
                    // entity gets a generated default name.
                    ParentEntity = ParentPartition;
                    entity.Name = GetDefaultCreationEntityName(entity);
                }

                if (ParentEntity == System.Guid.Empty && GlobalTypes.HierarchichalEntityTypes.Contains(entity.Type))
                {
                    // We use the System Configuration entity as the new hierarchichal entity parent (such as Map) if
                    // the user does not elect a specific parent in the Browser, however the partition privileges
                    // should still belong to the root partition (Unless explicitly changed by the user in the wizard).
                    ParentEntity = Synergis.Common.Guids.SystemConfiguration;
                }
                bool bIsHierarchichalCreationType = GlobalTypes.HierarchichalEntityTypes.Contains(EntityTypeToCreate);
                // Parenting runs when a parent is known and either the basic info page did not
                // assign partitions or the created type is hierarchical; in the no-dialog path
                // assignSucceed stays false, so any non-empty parent qualifies.
                if (ParentEntity != System.Guid.Empty && (!assignSucceed || bIsHierarchichalCreationType))
                {
                    IBOEntity parentEntity = Proxy.EntityManager.GetEntity<IBOEntity>(ParentEntity);
                    if (parentEntity != null)
                    {
                        // Units are not partition-assigned here; for other parents
                        // AssignToPartition runs, and its result does not affect bCreationSucceed.
                        if (parentEntity.Type != EntityType.Unit)
                        {
                            //Assign the new entity to the desired partitions.
                            AssignToPartition(oOutcome);
                        }

                        EntityRelation relation = EntityRelation.GetManager(parentEntity.Type, Workspace);

                        // When the parent type has no relation manager, ParentPartition is tried
                        // as the parent instead.
                        if (relation == null)
                        {
                            //Try to add the new entity below the parent partition instead.
                            parentEntity = Proxy.EntityManager.GetEntity<IBOEntity>(ParentPartition);
                            if (parentEntity != null)
                            {
                                relation = EntityRelation.GetManager(parentEntity.Type, Workspace);
                            }
                        }
                        // The child is attached only if the relation supports adding this entity
                        // and lists its type.
                        if (relation != null && relation.SupportsAdd(parentEntity, entity) && relation.SupportedTypes.Contains(entity.Type))
                        {
                            // First remove the relations to other parents if any
                            foreach (var parentGuid in entity.HierarchicalParents)
                            {
                                // Every other hierarchical parent whose relation supports removal
                                // loses the entity first, except a Door whose current owner is a
                                // Unit while the new parent is also a Unit.
                                if (ParentEntity != parentGuid)
                                {
                                    // We must not remove the unit from a site that it belongs to.
                                    IBOEntity ownerEntity = Proxy.EntityManager.GetEntity<IBOEntity>(parentGuid);
                                    if (ownerEntity != null && !(ownerEntity.Type == EntityType.Unit && parentEntity.Type == EntityType.Unit && entity.Type == EntityType.Door))
                                    {
                                        var ownerRelation = EntityRelation.GetManager(ownerEntity.Type, Workspace);
                                        if (ownerRelation != null && ownerRelation.SupportsRemove(ownerEntity, entity))
                                        {
                                            ownerRelation.RemoveChild(ownerEntity, entity);
                                        }
                                    }
                                }
                            }

                            relation.AddChild(parentEntity, entity);
                        }
                    }
                }

            }
            else
            {
                bCreationSucceed = false;
                // Without an entity, creation fails with a fixed code string as the message.
                message = "0x00101";
            }

            if (!bCreationSucceed)
            {
                // Failure clears every created entity recorded in this outcome, including ones
                // added by earlier calls on the same outcome.
                oOutcome.CreatedEntities.Clear();
            }

            oOutcome.AtomicOutcomes.Add(new AddEntityOutcome.AtomicOutcome(bCreationSucceed, bCreationSucceed ? 
                message : $"{TLanguage.GetString(222)}: {message}"));
        }

        /// <summary>
        /// Copies each custom field page value onto the entity, refreshing cached data first for
        /// fields that cache it; the entity must implement ICustomFieldEntity, or the casts throw.
        /// </summary>
        protected void PostCustomFieldCreation(IBOEntity entity, CustomFieldPage customFieldPage)
        {
            if (entity != null && customFieldPage != null)
            {
                foreach (TypedFieldItemValueBase typedItem in customFieldPage.CustomFields)
                {
                    //If the CustomField handles cached data, update that cached data
                    ICustomFieldCachedData customFieldCachedData = typedItem as ICustomFieldCachedData;
                    if (customFieldCachedData != null)
                    {
                        customFieldCachedData.UpdateExtraData((ICustomFieldEntity)entity);
                    }

                    Lantedor.Sentinel.Common.XmlBusinessObjects.CustomField.XmlCustomField.ColumnKeyPair pair = typedItem.ToColumnKeyPair();

                    CustomFieldHelper.SetCustomFieldValue(pair.CustomFieldGuid, pair.CustomFieldType, (ICustomFieldEntity)entity, pair.Value);
                }
            }
        }

        protected void PreCustomFieldCreation(TreeViewItem root, CustomFieldPage customFieldPage)
        {
            // Adds a summary branch listing only custom fields that have a value, expanded so they
            // are visible.
            if (root != null && customFieldPage != null && customFieldPage.HasCustomFields && customFieldPage.HasCustomFields)
            {
                System.Windows.Controls.TreeViewItem item = CreateSummaryItem(root, TLanguage.GetString(1823));

                foreach (TypedFieldItemValueBase typedItem in customFieldPage.CustomFields)
                {
                    if (typedItem.Value != null)
                    {
                        CreateSummaryItem(
                            item,
                            typedItem.Name,
                            typedItem.ValueAsText
                        );
                    }
                }
                item.IsExpanded = true;
            }
        }

        /// <summary>
        /// True only when the related custom field list is non-null and non-empty; it runs from the
        /// constructor, so Proxy must already be usable there.
        /// </summary>
        private bool GetHasCustomFields()
        {
            var customFields = CustomFieldHelper.GetRelatedCustomFields(Proxy,
                                                                        EntityTypeToCreate);

            // Without any error, GetRelatedCustomField should never
            // return a null result. However, we check for null just
            // in case.
            return customFields != null && customFields.Count > 0;
        }

        #endregion Methods
    }
}
