// Stand-in for the SDK's task contract (the framework assembly is not here): the description of a task type and of what
// it needs (applications, privileges, features).
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces.Tasks
{
    public interface ITaskDescriptor : ITaskDescriptorBase
    {
        Enum IconId { get; }

        bool IsRemotable { get; }

        bool IsUnique { get; }

        bool RequireProxy { get; }

        IList<ApplicationType> SupportedApplications { get; }

        IList<PrivilegeSecurityAttribute> SecurityAttributes { get; }

        IList<FeatureAvailabilityAttribute> FeatureAttributes { get; }

        TechnologyType Technology { get; }

        Lantedor.Synergis.Common.Interfaces.Pages.ConfigurationPageAttribute ConfigurationPageAttribute { get; }

        IList<string> SupportedEntityNames { get; }

        IList<string> SupportedRoleNames { get; }

        /// <summary>
        /// The path of categories the task is listed under on the home page.
        /// </summary>
        string Hierarchy { get; }
    }
}
