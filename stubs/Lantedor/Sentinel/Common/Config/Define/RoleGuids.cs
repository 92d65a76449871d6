// Stand-in for the SDK's role type table (the framework assembly is not here): the guids that identify the types of
// roles. The directory data names a role's type by these guids (attribute roleType).
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Sentinel.Common.Config.Define
{
    public static class RoleGuids
    {
        public static readonly Guid SharingManager = new Guid("5b0c6a47-53d6-4e4e-9d9a-3c1f0d2a8e01");

        public static readonly Guid Archiver = new Guid("5b0c6a47-53d6-4e4e-9d9a-3c1f0d2a8e02");

        public static readonly Guid AuxiliaryArchiver = new Guid("5b0c6a47-53d6-4e4e-9d9a-3c1f0d2a8e03");

        public static readonly Guid OmnicastFederation = new Guid("5b0c6a47-53d6-4e4e-9d9a-3c1f0d2a8e04");

        public static readonly Guid AccessManager = new Guid("5b0c6a47-53d6-4e4e-9d9a-3c1f0d2a8e05");

        public static readonly Guid IntrusionDetecion = new Guid("5b0c6a47-53d6-4e4e-9d9a-3c1f0d2a8e16");

        public static readonly Guid LicensePlateManagement = new Guid("5b0c6a47-53d6-4e4e-9d9a-3c1f0d2a8e17");

        public static readonly Guid SecurityCenterFederation = new Guid("5b0c6a47-53d6-4e4e-9d9a-3c1f0d2a8e18");

        public static readonly Guid Plugin = new Guid("5b0c6a47-53d6-4e4e-9d9a-3c1f0d2a8e19");

        public static readonly Guid DirectoryFailover = new Guid("5b0c6a47-53d6-4e4e-9d9a-3c1f0d2a8e20");

        public static readonly Guid PrivacyProtector = new Guid("5b0c6a47-53d6-4e4e-9d9a-3c1f0d2a8e21");

        /// <summary>
        /// The external system type that a role of that type gives its entities (the byte sub-type of roles in queries).
        /// </summary>
        public static ExternalSystemType GetExternalSystemType(Guid roleType)
        {
            if (roleType == OmnicastFederation || roleType == SecurityCenterFederation)
            {
                return ExternalSystemType.Federation;
            }
            if (roleType == LicensePlateManagement)
            {
                return ExternalSystemType.LPR;
            }
            if (roleType == IntrusionDetecion)
            {
                return ExternalSystemType.AlarmSystem;
            }
            if (roleType == Plugin)
            {
                return ExternalSystemType.Other;
            }
            return ExternalSystemType.Lantedor;
        }

        /// <summary>
        /// The first type of role of the table whose roles give their entities the external system type.
        /// </summary>
        public static Guid GetRoleType(ExternalSystemType externalSystemType)
        {
            foreach (System.Reflection.FieldInfo field in typeof(RoleGuids).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
            {
                var roleType = (Guid)field.GetValue(null);
                if (GetExternalSystemType(roleType) == externalSystemType)
                {
                    return roleType;
                }
            }
            return Guid.Empty;
        }
    }
}
