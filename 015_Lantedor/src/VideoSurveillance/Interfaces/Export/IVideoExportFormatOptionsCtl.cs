using System;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.Export;
using Lantedor.Workspace.Options;

namespace Lantedor.VideoSurveillance.Interfaces.Export
{
    /// <summary>
    /// Interface used to present options for each video export format.
    /// </summary>
    public interface IVideoExportFormatOptionsCtl
    {
        /// <summary>
        /// Gets the format options.
        /// </summary>
        IVideoExportFormatOptions FormatOptions { get; }
        
        /// <summary>
        /// Gets or sets the properties container.
        /// </summary>
        IDependencyPropertyContainer PropertiesContainer { get; set; }

        /// <summary>
        /// Gets a flag indicates if all the options are valid. 
        /// </summary>
        bool AreOptionsValid { get; }

        /// <summary>
        /// Occurs when the options have been modified.
        /// </summary>
        event EventHandler<ModifiedEventsArgs> Modified;

        /// <summary>
        /// Loads the user personal setting, used for preview just in the export session.
        /// </summary>
        void LoadUserSetting();

        /// <summary>
        /// Loads the user personal setting, given the given workspace. 
        /// </summary>
        /// <param name="workspace">Given workspace.</param>
        void LoadUserSetting(IWorkspace workspace);

        /// <summary>
        /// Saves to user personal setting.
        /// </summary>
        void SaveUserSetting();

        /// <summary>
        /// Saves to user personal setting, given the given workspace.
        /// </summary>
        /// <param name="workspace">Given workspace.</param>
        void SaveUserSetting(IWorkspace workspace);

        /// <summary>
        /// Determines whether all the settings are valid. 
        /// </summary>
        /// <returns>True if all the settings are valid, otherwise false.</returns>
        bool ValidateSettings();
    }
}
