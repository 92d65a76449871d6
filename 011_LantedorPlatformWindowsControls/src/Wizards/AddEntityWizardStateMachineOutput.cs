/*
 * Carries the result of an add-entity run back to the caller: the created entities as GUID and
 * type pairs, a jump-to-configuration flag and a rename-after-creation flag.
 * AddEntityWizardStateMachine.CreateEntity builds it from its outcome, and the derived properties
 * read the same list, so later changes to that list show up in them.
 */
using Lantedor.Synergis.Common.Enumerations;
using System;
using System.Collections.Generic;

namespace Lantedor.Platform.Windows.Controls.Wizards
{
    /// <summary>
    /// Output of the wizard when completed
    /// </summary>
    public class AddEntityWizardStateMachineOutput
    {
        #region Members

        /// <summary>
        /// Replaced by the constructor with the caller's list itself, not a copy.
        /// </summary>
        private List<EntityCreationInfo> m_oCreatedEntities = new List<EntityCreationInfo>();
        private bool m_fJumpToConfiguration;

        #endregion Members

        #region Getters\Setters

        public List<EntityCreationInfo> CreatedEntities
        {
            get { return m_oCreatedEntities; }
        }

        public List<Guid> CreatedEntityGuids
        {
            get
            {
                // A new list is built on each read, in the same order as CreatedEntities.
                var guids = new List<Guid>();
                foreach (var info in CreatedEntities)
                {
                    guids.Add(info.EntityGuid);
                }
                return guids;
            }
        }

        public EntityType CreatedEntityType
        {
            get
            {
                // Returns the type shared by all entries: an empty list gives None, any entry
                // differing from the first also gives None, and for example two entries of one
                // type give that type.
                if (m_oCreatedEntities.Count == 0)
                    return EntityType.None;

                EntityType createdEntityType = m_oCreatedEntities[0].EntityType;
                for (int i = 1; i < m_oCreatedEntities.Count; i++)
                {
                    if (m_oCreatedEntities[i].EntityType != createdEntityType)
                    {
                        createdEntityType = EntityType.None;
                        break;
                    }
                }

                return createdEntityType;
            }
        }

        public bool JumpToConfiguration
        {
            set { m_fJumpToConfiguration = value; }
            // Reads false whenever no entities were created, regardless of the stored flag.
            get { return m_fJumpToConfiguration && m_oCreatedEntities.Count > 0; }
        }

        /// <summary>
        /// Set only by the constructor; CreateEntity requests it only for successful runs without
        /// the dialog.
        /// </summary>
        public bool RenameEntityAfterCreation { get; private set; }

        #endregion Getters\Setters

        #region Constructors

        /// <summary>
        /// Constructor with summary info.
        /// </summary>
        /// <param name="fJump">jump to created config page.</param>
        /// <param name="oCreatedEntities">Created entity guids.</param>
        /// <param name="renameEntityAfterCreation">Optional rename the created entity after opening the entity.</param>
        public AddEntityWizardStateMachineOutput(bool fJump, List<EntityCreationInfo> oCreatedEntities, bool renameEntityAfterCreation)
        {
            m_fJumpToConfiguration = fJump;
            m_oCreatedEntities = oCreatedEntities;
            RenameEntityAfterCreation = renameEntityAfterCreation;
        }

        #endregion Constructors

        #region Other

        /// <summary>
        /// Holds information about a created entity.
        /// </summary>
        public struct EntityCreationInfo
        {
            #region Members

            private Guid m_guidEntity;
            private EntityType m_eEntityType;

            #endregion Members

            #region Getters\Setters

            public Guid EntityGuid
            {
                get { return m_guidEntity; }
            }

            public EntityType EntityType
            {
                get { return m_eEntityType; }
            }

            #endregion Getters\Setters

            #region Constructors

            // Constructor with the infos.
            public EntityCreationInfo(Guid guidEntity, EntityType eEntityType)
            {
                m_eEntityType = eEntityType;
                m_guidEntity = guidEntity;
            }

            #endregion Constructors
        };

        #endregion Other
    }
}
