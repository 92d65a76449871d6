/*
 * Answers privilege questions about the logged-on user by delegating to a datastore proxy's
 * security manager. Two fixed tables map entity types to the privilege needed to create or view
 * them. Initialize must be called once with the proxy before most checks. The plain and per-entity
 * HasPrivilege overloads return false while no proxy is set, but the access-level, action-type,
 * partition and creation/visibility checks use the proxy directly. Privilege-typed overloads
 * forward to the Guid overloads through the privilege's Id.
 */
#region #usings

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Lantedor.Diagnostics.Logging;
using Lantedor.Epsilon.Common.Interfaces.Privileges;
using Lantedor.Platform.Security.Privileges;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Guid = System.Guid;

#endregion

namespace Lantedor.Platform.Workspace.Privileges
{
    /// <summary>
    /// Arguments related to a privilege change.
    /// </summary>
    public class PrivilegeChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the old value.
        /// </summary>
        public bool OldValue { get; private set; }

        /// <summary>
        /// Gets the new value.
        /// </summary>
        public bool NewValue { get; private set; }

        /// <summary>
        /// Gets the privilege that was changed.
        /// </summary>
        public Privilege Privilege { get; private set; }


        /// <summary>
        /// Internal, so only this assembly creates these arguments; it records the privilege with
        /// its values before and after the change.
        /// </summary>
        internal PrivilegeChangedEventArgs(Privilege privilege, bool oldValue, bool newValue)
        {
            Privilege = privilege;
            OldValue = oldValue;
            NewValue = newValue;
        }
    }

    /// <summary>
    /// Provides an interface to check user privileges.
    /// </summary>
    public class PrivilegesManager : DependencyObject, IPrivilegesManager, IDisposable
    {
        /// <summary>
        /// Maps an entity type to the privilege needed to create it. Several types share one
        /// privilege: the five watchlist types and LprRule all map to AddLprRules.
        /// </summary>
        private readonly Dictionary<EntityType, Privilege> m_entityCreationPrivilegeDictionary;
        /// <summary>
        /// Maps an entity type to the privilege needed to view it. It also covers types absent from
        /// the creation table, such as Camera, Patroller and Visitor.
        /// </summary>
        private readonly Dictionary<EntityType, Privilege> m_entityVisibilityPrivilegeDictionary;

        /// <summary>
        /// Gets a value indicating whether this <see cref="PrivilegesManager"/> is initialized.
        /// </summary>
        public bool IsInitialized { get; private set; }

        #region Properties

        /// <summary>
        /// Null while no proxy is set; otherwise the proxy's entity manager supplies the current
        /// user.
        /// </summary>
        private IBOUser CurrentUser
        {
            get { return Proxy == null ? null : Proxy.EntityManager.CurrentUser; }
        }

        /// <summary>
        /// Set only by Initialize and null until then; most checks below depend on it.
        /// </summary>
        private IDatastoreProxy Proxy { get; set; }

        private Dictionary<EntityType, Privilege> EntityCreationPrivilegeDictionary
        {
            get { return m_entityCreationPrivilegeDictionary; }
        }

        private Dictionary<EntityType, Privilege> EntityVisibilityPrivilegeDictionary
        {
            get { return m_entityVisibilityPrivilegeDictionary; }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="PrivilegesManager"/> class.
        /// </summary>
        public PrivilegesManager()
        {
            // Built once per instance and only read afterwards. A collection initializer throws
            // ArgumentException on a duplicate key, so each entity type appears at most once.
            m_entityCreationPrivilegeDictionary = new Dictionary<EntityType, Privilege>
                {
                    { EntityType.AccessControlUnit, Privilege.AddAccessControlUnits },
                    { EntityType.AccessRule, Privilege.AddAccessRules },
                    { EntityType.Alarm, Privilege.AddAlarms },
                    { EntityType.AnalogMonitor, Privilege.AddMonitorGroups },
                    { EntityType.Area, Privilege.AddAreas},
                    { EntityType.Asset, Privilege.AddAssets},
                    { EntityType.BadgeTemplate, Privilege.AddBadgeTemplates},
                    { EntityType.Cardholder, Privilege.AddCardholders},
                    { EntityType.CardholderGroup, Privilege.AddCardholderGroups},
                    { EntityType.CashRegister, Privilege.AddCashRegisters},
                    { EntityType.Credential, Privilege.AddCredentials},
                    { EntityType.Door, Privilege.AddDoors},
                    { EntityType.Elevator, Privilege.AddElevators},
                    { EntityType.IntrusionArea, Privilege.AddIntrusionDetectionAreas},
                    { EntityType.IntrusionUnit, Privilege.AddIntrusionDetectionUnits},
                    { EntityType.LicensePlateWatchlist, Privilege.AddLprRules},
                    { EntityType.LprBannedWatchlist, Privilege.AddLprRules},
                    { EntityType.LprImportedWatchlist, Privilege.AddLprRules},
                    { EntityType.LprIgnoredWatchlist, Privilege.AddLprRules},
                    { EntityType.LprPermittedWatchlist, Privilege.AddLprRules},
                    { EntityType.LprUnit, Privilege.AddLprUnits},
                    { EntityType.Macro, Privilege.ExecuteMacros},
                    { EntityType.Map, Privilege.AddTilePlugins},
                    { EntityType.OutputBehavior, Privilege.AddOutputBehaviors},
                    { EntityType.LprRule, Privilege.AddLprRules},
                    { EntityType.Schedule, Privilege.AddSchedules},
                    { EntityType.ScheduledTask, Privilege.AddScheduledTasks},
                    { EntityType.CameraSequence, Privilege.AddCameraSequences},
                    { EntityType.Task, Privilege.AddPublicTasks},
                    { EntityType.VideoUnit, Privilege.AddVideoUnits},
                    { EntityType.Zone, Privilege.AddZones}
                };

            // Built the same way as the creation table, and is likewise only read after
            // construction.
            m_entityVisibilityPrivilegeDictionary = new Dictionary<EntityType, Privilege>
                {
                    { EntityType.AccessControlUnit, Privilege.ViewAccessControlUnits },
                    { EntityType.AccessRule, Privilege.ViewAccessRules },
                    { EntityType.Alarm, Privilege.ViewAlarms },
                    { EntityType.AnalogMonitor, Privilege.ViewMonitorGroups },
                    { EntityType.Area, Privilege.ViewAreas},
                    { EntityType.Asset, Privilege.ViewAssets},
                    { EntityType.BadgeTemplate, Privilege.ViewBadgeTemplates},
                    { EntityType.Camera, Privilege.ViewCameras},
                    { EntityType.CameraTile, Privilege.ViewAnalogMonitors},
                    { EntityType.Cardholder, Privilege.ViewCardholders},
                    { EntityType.CardholderGroup, Privilege.ViewCardholderGroups},
                    { EntityType.CashRegister, Privilege.ViewCashRegisters},
                    { EntityType.Credential, Privilege.ViewCredentials},
                    { EntityType.Door, Privilege.ViewDoors},
                    { EntityType.Elevator, Privilege.ViewElevators},
                    { EntityType.IntrusionArea, Privilege.ViewIntrusionAreas},
                    { EntityType.IntrusionUnit, Privilege.ViewIntrusionUnits},
                    { EntityType.LicensePlateWatchlist, Privilege.ViewLprRules},
                    { EntityType.LprBannedWatchlist, Privilege.ViewLprRules},
                    { EntityType.LprIgnoredWatchlist, Privilege.ViewLprRules},
                    { EntityType.LprImportedWatchlist, Privilege.ViewLprRules},
                    { EntityType.LprPermittedWatchlist, Privilege.ViewLprRules},
                    { EntityType.LprUnit, Privilege.ViewLprUnits},
                    { EntityType.Macro, Privilege.ExecuteMacros},
                    { EntityType.Map, Privilege.ViewMaps},
                    { EntityType.OutputBehavior, Privilege.ViewOutputBehaviors},
                    { EntityType.Patroller, Privilege.ViewPatrollers},
                    { EntityType.LprRule, Privilege.ViewLprRules},
                    { EntityType.Schedule, Privilege.ViewSchedules},
                    { EntityType.ScheduledTask, Privilege.ViewScheduledTasks},
                    { EntityType.CameraSequence, Privilege.ViewCameraSequence},
                    { EntityType.Task, Privilege.ViewUserTasks},
                    { EntityType.VideoUnit, Privilege.ViewVideoUnits},
                    { EntityType.Visitor, Privilege.ViewVisitors},
                    { EntityType.Zone, Privilege.ViewZones}
                };
        }

        #region Public Methods and Operators

        /// <summary>
        /// Initializes the specified proxy.
        /// </summary>
        /// <param name="proxy">The proxy.</param>
        /// <exception cref="Exception">The privileges manager has already been initialized.</exception>
        public void Initialize(IDatastoreProxy proxy)
        {
            // A second call throws even when given the same proxy. The guard tests Proxy rather
            // than IsInitialized, so passing null leaves Proxy null, sets IsInitialized to true,
            // and still lets a later call through.
            if (Proxy != null)
            {
                throw new Exception("The privileges manager has already been initialized");
            }

            Proxy = proxy;

            // Set after the proxy is stored, so a true value means Initialize has run at least
            // once.
            IsInitialized = true;
        }


        /// <summary>
        /// Gets the minimum privilege required to reach the specified access level on the specified entity type.
        /// </summary>
        /// <param name="accessLevel">The access level.</param>
        /// <param name="entityType">Type of the entity.</param>
        /// <param name="requiredPrivilege">If the specified enum is leading to a granted privilege, it is returned here. Else, Guid.Empty.</param>
        /// <returns>A value indicating whether a privilege was found for the specified access level and entity type.</returns>
        public bool GetAccessLevelOnEntityType(EntityAccessLevel accessLevel, EntityType entityType, out Guid requiredPrivilege)
        {
            // Guid.Empty is assigned up front so the out value is defined when no attribute
            // matches.
            requiredPrivilege = Guid.Empty;

            // The first attribute whose AccessLevel equals the requested level wins; any later
            // matches are ignored.
            foreach (var attribute in entityType.GetFieldAttributes<EntityTypeAccessAttribute>())
            {
                // For example, asking for Add on a type whose attributes list ViewProperties and
                // Add returns the Add attribute's privilege and true.
                if (attribute.AccessLevel == accessLevel)
                {
                    requiredPrivilege = attribute.RequiredPrivilege;
                    return true;
                }
            }

            // Otherwise, fall back to the partition administrator privilege when the entity type allows it.
            foreach (var attribute in entityType.GetFieldAttributes<AccessReservedToAdminAttribute>())
            {
                // Reached only when no access-level attribute matched; the first attribute that
                // allows partition administrators supplies PartitionAdministrator.
                if (attribute.AccessAllowedToPartitionAdmin)
                {
                    requiredPrivilege = Privilege.PartitionAdministrator.Id;
                    return true;
                }
            }
            // Neither scan matched, so the caller gets false with requiredPrivilege still
            // Guid.Empty.
            return false;
        }

        /// <summary>
        /// Retrieves all secure partitions containing a specific privilege.
        /// </summary>
        /// <param name="privilege">The privilege.</param>
        /// <param name="partitions">The retrieved partitions.</param>
        /// <returns>
        /// <c>true</c> if the specified privilege has been found in at least one partition; otherwise, <c>false</c>.
        /// </returns>
        public bool GetPartitionsWithPrivilege(Guid privilege, out ICollection<Guid> partitions)
        {
            // Uses Proxy directly, so Initialize must have supplied a non-null proxy. The result
            // is true when the returned collection holds at least one partition.
            partitions = Proxy.SecurityManager.GetAllPartitions(privilege);
            return partitions.Count > 0;
        }

        /// <summary>
        /// Retrieves all secure partitions containing a specific privilege.
        /// </summary>
        /// <param name="privilege">The privilege.</param>
        /// <param name="partitions">The retrieved partitions.</param>
        /// <returns>
        /// <c>true</c> if the specified privilege has been found in at least one partition; otherwise, <c>false</c>.
        /// </returns>
        public bool GetPartitionsWithPrivilege(Privilege privilege, out ICollection<Guid> partitions)
        {
            // Forwards through the privilege's Id, so both overloads behave the same.
            return GetPartitionsWithPrivilege(privilege.Id, out partitions);
        }

        /// <summary>
        /// Gets a value indicating whether the logged on user has the specified privilege.
        /// </summary>
        /// <param name="privilege">The privilege.</param>
        /// <returns>
        /// A value indicating whether the logged on user has the specified privilege.
        /// </returns>
        public bool HasPrivilege(Guid privilege)
        {
            // Without a proxy or a logged-on session the answer is false and the security manager
            // is never queried.
            if (Proxy != null && Proxy.IsLoggedOn)
            {
                var privilegeInfo = Proxy.SecurityManager.GetPrivilegeInfo(privilege);

                // A privilege granted outright ends the check at once.
                if (privilegeInfo.IsGranted)
                {
                    return true;
                }

                // Only an undefined state gets a second chance; a privilege that is defined but
                // not granted falls through to false.
                if (privilegeInfo.IsUndefined)
                {
                    // The parsed definition table may be null, and in that case an undefined
                    // privilege stays denied.
                    if (PrivilegeParser.AllPrivilegeDefinitions != null)
                    {
                        if (PrivilegeParser.AllPrivilegeDefinitions.ContainsKey(privilege))
                        {
                            var def = PrivilegeParser.AllPrivilegeDefinitions[privilege];

                            // Only Action-type definitions fall back to the partition search. If
                            // the privilege is found in one partition the search returns true; if
                            // it is found in none, the result is false.
                            if (def.Type == PrivilegeType.Action)
                            {
                                ICollection<Guid> partitionsWithPrivilege;
                                return GetPartitionsWithPrivilege(privilege, out partitionsWithPrivilege);
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Gets a value indicating whether the logged on user has the specified privilege.
        /// </summary>
        /// <param name="privilege">The privilege.</param>
        /// <returns>
        /// A value indicating whether the logged on user has the specified privilege.
        /// </returns>
        public bool HasPrivilege(Privilege privilege)
        {
            // Forwards through the privilege's Id to the Guid overload.
            return HasPrivilege(privilege.Id);
        }

        /// <summary>
        /// Gets a value indicating if the currently logged on user has the specified privilege for the specified entity.
        /// </summary>
        /// <param name="entityGuid">The entity guid.</param>
        /// <param name="privilege">The privilege guid.</param>
        /// <returns>
        /// A value indicating whether the logged on user has the specified privilege for the specified entity.
        /// </returns>
        public bool HasPrivilege(Guid entityGuid, Guid privilege)
        {
            // With no proxy or no current user the answer is false rather than an exception.
            if (Proxy == null || CurrentUser == null)
                return false;

            // Asks the security manager about this privilege for the current user's entity guid
            // against the given entity.
            return Proxy.SecurityManager.IsPrivilegeGranted(privilege, CurrentUser.EntityGuid, entityGuid);
        }

        /// <summary>
        /// Gets a value indicating if the currently logged on user has the specified privilege for the specified entity.
        /// </summary>
        /// <param name="entityGuid">The entity guid.</param>
        /// <param name="privilege">The privilege.</param>
        /// <returns>
        /// A value indicating whether the logged on user has the specified privilege for the specified entity.
        /// </returns>
        public bool HasPrivilege(Guid entityGuid, Privilege privilege)
        {
            // Forwards through the privilege's Id to the per-entity Guid overload.
            return HasPrivilege(entityGuid, privilege.Id);
        }

        /// <summary>
        /// Gets a value indicating if the currently logged on user has the specified access level for the specified entity.
        /// </summary>
        /// <param name="entityGuid">The entity guid.</param>
        /// <param name="accessLevel">The access level.</param>
        /// <returns>
        /// A value indicating whether the logged on user has the specified access level for the specified entity.
        /// </returns>
        public bool HasPrivilege(Guid entityGuid, EntityAccessLevel accessLevel)
        {
            // Uses Proxy directly, unlike the checks above, so Initialize must have supplied a
            // non-null proxy before this is called.
            return Proxy.SecurityManager.AreAccessLevelsOnLoggedOnUserSufficient(accessLevel, entityGuid);
        }

        /// <summary>
        /// Gets a value indicating if the currently logged on user has the specified access level for the specified entity type.
        /// </summary>
        /// <param name="queryType">Type of the query.</param>
        /// <returns>
        /// A value indicating whether the logged on user has the specified access level for the specified entity type.
        /// </returns>
        public bool HasPrivilege(ReportQueryType queryType)
        {
            // Same precondition on Proxy; the security manager decides from the report query type
            // alone.
            return Proxy.SecurityManager.AreAccessLevelsOnLoggedOnUserSufficient(queryType);
        }

        /// <summary>
        /// Gets a value indicating if the currently logged on user has the specified action type privilege.
        /// </summary>
        /// <param name="actionType">The action type.</param>
        /// <returns>
        /// A value indicating whether the logged on user has the specified action type privilege.
        /// </returns>
        public bool HasPrivilege(ActionType actionType)
        {
            // Same precondition on Proxy; the check covers the action type in general, with no
            // entity involved.
            return Proxy.SecurityManager.AreAccessLevelsOnLoggedOnUserSufficient(actionType);
        }

        /// <summary>
        /// Gets a value indicating if the currently logged on user has the specified action type privilege for the specified entity.
        /// </summary>
        /// <param name="entityGuid">The entity guid.</param>
        /// <param name="actionType">The action type.</param>
        /// <returns>
        /// A value indicating whether the logged on user has the specified privilege for the specified entity.
        /// </returns>
        public bool HasPrivilege(Guid entityGuid, ActionType actionType)
        {
            // Same precondition on Proxy; the action type is checked against one specific entity.
            return Proxy.SecurityManager.AreAccessLevelsOnLoggedOnUserSufficient(entityGuid, actionType);
        }

        /// <summary>
        /// Gets a value indicating if the currently logged on user has all the specified privileges.
        /// </summary>
        /// <param name="privileges">The privileges.</param>
        /// <returns>
        /// A value indicating whether the logged on user has all the specified privileges.
        /// </returns>
        public bool HasPrivileges(params Privilege[] privileges)
        {
            // Each element goes through HasPrivilege(Privilege), and checking stops at the first
            // one missing. An empty array gives true, and a null array makes LINQ throw
            // ArgumentNullException.
            return (privileges.All(HasPrivilege));
        }

        /// <summary>
        /// Gets a value indicating if the currently logged on user has the permissions to create a specified entity.
        /// </summary>
        /// <param name="type">Type of the entity.</param>
        /// <returns>
        /// A value indicating whether the logged on user has the permissions to create an entity of the specified type.
        /// </returns>
        public bool IsEntityCreationEnabled(EntityType type)
        {
            // The server-side Add access test runs first; if it fails, neither the type list nor
            // the table is consulted.
            if (!Proxy.SecurityManager.HasAccess(EntityAccessLevel.Add, type))
            {
                return false;
            }

            // These types always report false here, even when access and any mapped privilege
            // would allow creation.
            switch (type)
            {
                case EntityType.None:
                case EntityType.Server:
                case EntityType.Camera:
                case EntityType.CashRegister:
                case EntityType.Task:
                    return false;
            }

            Privilege privilege;
            // A type with no table entry is allowed once access passes; a mapped type also needs
            // its privilege. Door requires AddDoors, while Patroller, which has no creation entry,
            // passes on the access test alone.
            return !EntityCreationPrivilegeDictionary.TryGetValue(type, out privilege) || HasPrivilege(privilege);
        }

        /// <summary>
        /// Gets a value indicating if the currently logged on user has the permissions to view a specified entity.
        /// </summary>
        /// <param name="type">Type of the entity.</param>
        /// <returns>
        /// A value indicating whether the logged on user has the permissions to view an entity of the specified type.
        /// </returns>
        public bool IsEntityVisibilityEnabled(EntityType type)
        {
            // The server-side ViewProperties access test is the first gate; if it fails, the table
            // is not consulted.
            if (!Proxy.SecurityManager.HasAccess(EntityAccessLevel.ViewProperties, type))
            {
                return false;
            }
            Privilege privilege;
            // Camera requires ViewCameras, while Server, which has no visibility entry, is decided
            // by the access test alone.
            return !EntityVisibilityPrivilegeDictionary.TryGetValue(type, out privilege) || HasPrivilege(privilege);
        }

        #endregion


        #region IDisposable Members

        public void Dispose()
        {
        }
        #endregion
    }
}
