// Stand-in for the SDK's task marking (the framework assembly is not here): in which applications a task type is offered
// and how.
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces.Tasks
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class TaskConfigurationAttribute : Attribute
    {
        /// <summary>
        /// A task offered in the monitoring and configuration clients.
        /// </summary>
        public TaskConfigurationAttribute()
            : this(new[] { ApplicationType.SecurityDesk, ApplicationType.Configuration })
        {
        }

        public TaskConfigurationAttribute(ApplicationType[] supportedApplications)
        {
            SupportedApplications = supportedApplications ?? new ApplicationType[0];
        }

        public IList<ApplicationType> SupportedApplications { get; }

        public bool IsVisible { get; set; } = true;

        public bool IsUnique { get; set; }

        public bool RequireProxy { get; set; } = true;

        public bool BackwardIncompatible { get; set; }
    }
}
