using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance;

namespace Lantedor.StreamManagement
{
    // Helper class to check if the Agent Role and other roles should perform redirection.
    public class RoleAsRedirector
    {
        /// <summary>
        /// Archiver roles always redirect; federation roles redirect only when their role-specific
        /// XML turns video redirection mode on. Every other role type returns false.
        /// </summary>
        public static bool IsAgentServerActAsRedirector(IBORole boRole)
        {
            if (boRole.RoleType == RoleGuids.Archiver)
            {
                return true;
            }
            // The specific XML is deserialized on every call, so its cost is paid each time this
            // runs for a federation role.
            if (boRole.RoleType == RoleGuids.OmnicastFederation)
            {
                // Check federator specific data to see if redirector is used.
                return XmlOmnicast.Deserialize(boRole.SpecificXml).VideoRedirectionMode;
            }

            return false;
        }

        /// <summary>
        /// True when either the agent-level or the role-server-level check matches.
        /// </summary>
        public static bool IsRoleActAsRedirector(IBORole boRole)
        {
            return IsAgentServerActAsRedirector(boRole) || IsRoleServerActAsRedirector(boRole);
        }

        /// <summary>
        /// Only the auxiliary archiver role type counts here.
        /// </summary>
        public static bool IsRoleServerActAsRedirector(IBORole boRole)
        {
            return boRole.RoleType == RoleGuids.AuxiliaryArchiver;
        }
    }
}
