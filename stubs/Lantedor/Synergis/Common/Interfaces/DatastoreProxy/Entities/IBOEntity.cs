// Stand-in for the directory client's entity contract (the framework assembly is not here): an entity of the directory as
// the datastore proxy hands it out (see DatastoreProxy, which answers from the in-process directory).
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOEntity
    {
        Guid EntityGuid { get; }

        EntityType Type { get; }

        string Name { get; set; }

        string Description { get; set; }

        /// <summary>When the entity was created (its creationTime attribute).</summary>
        DateTime CreationTime { get; }

        int LogicalId { get; set; }

        bool IsRunning { get; }

        List<Guid> Partitions { get; }

        /// <summary>
        /// The type with its sub-type and custom type.
        /// </summary>
        EntityTypeData EntityTypeData { get; }

        byte SubType { get; }

        int? LogicalID { get; }

        bool Deleted { get; }

        bool Running { get; }

        RunningState RunningState { get; }

        bool Synchronised { get; }

        bool IsSynchronizing { get; }

        bool IsFederated { get; }

        bool Shared { get; }

        bool SharedOverride { get; }

        bool HiddenFromUI { get; }

        bool IsImportedFromExternalSystem { get; }

        bool SupportsMembership { get; }

        bool CanDiagnose { get; }

        Guid CustomIcon { get; }

        EntityOwners Owners { get; }

        List<Guid> Parents { get; }

        List<Guid> Children { get; }

        List<Guid> HierarchicalParents { get; }

        List<Guid> HierarchicalChildren { get; }

        Guid NetworkParent { get; }

        List<Guid> NetworkChildren { get; }

        /// <summary>
        /// Whether the logged on user has the access level on this entity.
        /// </summary>
        bool LoggedOnUserHasAccess(EntityAccessLevel accessLevel);

        bool SupportsMaintenanceMode { get; }

        /// <summary>
        /// True while the entity is in maintenance mode.
        /// </summary>
        bool IsInMaintenance { get; }

        /// <summary>
        /// The roles that supervise the entity and diagnose it.
        /// </summary>
        List<Guid> InformationProviders { get; }

        /// <summary>
        /// Why the entity was put in maintenance mode.
        /// </summary>
        string MaintenanceReason { get; }

        /// <summary>
        /// When the maintenance mode ends (UTC); null when it lasts until it is turned off.
        /// </summary>
        DateTime? MaintenanceEndTime { get; }

        /// <summary>
        /// Whether the logged on user may turn the entity's maintenance mode on or off.
        /// </summary>
        bool CanModifyMaintenanceState { get; }

        /// <summary>
        /// Puts the entity in maintenance mode until it is turned off.
        /// </summary>
        void EnableMaintenance(string reason);

        /// <summary>
        /// Puts the entity in maintenance mode until <paramref name="endTime"/> (UTC).
        /// </summary>
        void EnableMaintenance(DateTime endTime, string reason);

        void DisableMaintenance();

        /// <summary>
        /// True between BeginEdit and EndEdit, while changes to the entity are held back.
        /// </summary>
        bool IsBeingEdited { get; }

        bool BeginEdit();

        void EndEdit();

        bool AddChild(Guid child);

        bool RemoveChild(Guid child);

        /// <summary>Adds the entities above this one (and, when <paramref name="recursive"/>, theirs) to <paramref name="parents"/>; false when it has none.</summary>
        bool GetAllParents(ref System.Collections.Generic.List<Guid> parents, bool recursive);

        /// <summary>The directory the entity comes from (a federated entity's own directory).</summary>
        string OriginalDirectory { get; }

        /// <summary>The version of the system the entity comes from; null for an entity of this system.</summary>
        int? OriginalVersion { get; }

        bool IsReadOnly { get; }

        /// <summary>
        /// Overrides (or stops overriding) the shared mode the entity gets from its owner.
        /// </summary>
        void SetSharedOverrideMode(bool sharedOverride);

        /// <summary>
        /// Takes the entity's configuration from the system that hosts it (federation, active directory).
        /// </summary>
        void SynchronizeFromHost();

        /// <summary>
        /// Whether the logged-on user may delete the entity.
        /// </summary>
        bool IsDeletable { get; }

        /// <summary>
        /// A text naming the entity for the logs: its name, type and guid.
        /// </summary>
        string DebugDisplay { get; }

        /// <summary>
        /// The actions configured on the entity's events; false when it has none.
        /// </summary>
        bool GetEvent2Action(out System.Collections.ObjectModel.Collection<Lantedor.Sentinel.Common.Interfaces.IActionEventInfo> actions);
    }
}
