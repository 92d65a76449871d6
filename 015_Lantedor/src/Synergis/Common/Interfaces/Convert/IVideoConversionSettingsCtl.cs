using Lantedor.Epsilon.Common.Interfaces.Workspace;
using System;

namespace Lantedor.Synergis.Common.Interfaces.Convert
{
   /// <summary>
   /// API to access video export setting user interface.
   /// </summary>
   public interface IVideoConversionSettingsCtl
   {
      /// <summary>
      /// Gets the current video export settings.
      /// </summary>
      IVideoConversionOptions Settings { get; }

       /// <summary>
       /// Create the current video export settings.
       /// </summary>
      void Initialize(IWorkspace workspace);
      /// <summary>
      /// Save the current video export settings to the application preferences.
      /// </summary>
      void SaveSettings();
      /// <summary>
      /// Loads the saved export settings to the current video export settings.
      /// </summary>
      void LoadSettings();
   }
}
