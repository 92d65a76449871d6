using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Windows.Data.Application
{
    /// <summary>
    /// Attribute used for CommandManager to determine whether a command is supported on the current client profile.
    /// </summary>
    public class SupportedApplicationTypeAttribute : Attribute
    {
        #region Public properties

        /// <summary>
        /// Gets the application types.
        /// </summary>
        public IList<ApplicationType> ApplicationTypes { get; private set; }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="SupportedApplicationTypeAttribute"/> class.
        /// </summary>
        /// <param name="applicationTypes">The Application Types.</param>
        public SupportedApplicationTypeAttribute(params ApplicationType[] applicationTypes)
        {
            ApplicationTypes = applicationTypes;
        }
    }
}
