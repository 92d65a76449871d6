// Stand-in for the framework's well-known entity ids (the framework assembly is not here).
using System;

namespace Lantedor.Synergis.Common
{
    public static class Guids
    {
        /// <summary>
        /// The system configuration entity.
        /// </summary>
        public static readonly Guid SystemConfiguration = new Guid("00000000-0000-0000-0000-00000000000a");

        /// <summary>
        /// The root partition, parent of the partitions.
        /// </summary>
        public static readonly Guid RootPartition = new Guid("00000000-0000-0000-0000-00000000000b");

        /// <summary>
        /// The partition of the system's own entities.
        /// </summary>
        public static readonly Guid SystemPartition = new Guid("00000000-0000-0000-0000-00000000000c");

        /// <summary>
        /// The group that holds every cardholder.
        /// </summary>
        public static readonly Guid AllCardholders = new Guid("00000000-0000-0000-0000-00000000000d");

        public static readonly Guid Administrator = new Guid("00000000-0000-0000-0000-000000000003");

        /// <summary>
        /// The default map of the system (the world map of the default map provider).
        /// </summary>
        public static readonly Guid DefaultMapId = new Guid("00000000-0000-0000-0000-000000000020");

        public static readonly Guid Administrators = new Guid("00000000-0000-0000-0000-000000000004");

        /// <summary>
        /// The application (the directory's own module) that supervises the modules and diagnoses them.
        /// </summary>
        public static readonly Guid RoleModuleApplication = new Guid("00000000-0000-0000-0000-000000000010");

        /// <summary>
        /// The partition that Security Center Compact restricts its users to.
        /// </summary>
        public static readonly Guid SCCompactRestrictedPartition = new Guid("00000000-0000-0000-0000-00000000000e");

        /// <summary>
        /// The built-in schedule that is always on.
        /// </summary>
        public static readonly Guid AlwaysSchedule = new Guid("00000000-0000-0000-0000-000000000007");

        /// <summary>
        /// Whether the guid is the one of a built-in entity of the system (see GuidExtensions). The parameter is
        /// passed "in" so that, where GuidExtensions is also in scope, the by-value GuidExtensions method is the
        /// better candidate for guid.IsDefaultSystemGuid() instead of an ambiguous one.
        /// </summary>
        public static bool IsDefaultSystemGuid(this in Guid guid)
        {
            return GuidExtensions.IsDefaultSystemGuid(guid);
        }

        /// <summary>
        /// The guids of the entities the system makes itself (IsDefaultSystemGuid), among those named here.
        /// </summary>
        public static System.Collections.Generic.IList<Guid> DefaultSystemGuids
        {
            get
            {
                var guids = new System.Collections.Generic.List<Guid>();
                foreach (System.Reflection.FieldInfo member in typeof(Guids).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
                {
                    if (member.FieldType == typeof(Guid) && GuidExtensions.IsDefaultSystemGuid((Guid)member.GetValue(null)) && !guids.Contains((Guid)member.GetValue(null)))
                    {
                        guids.Add((Guid)member.GetValue(null));
                    }
                }
                return guids;
            }
        }
    }
}
