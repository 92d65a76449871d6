using System;
using Lantedor.Epsilon.Common.Interfaces.Workspace;


namespace Lantedor.Synergis.Common.Interfaces.Export
{
   /// <summary>
   /// Provides a commin API to access video export format options.
   /// </summary>
   public interface IVideoExportFormatOptions
   {
      /// <summary>
      /// Gets the Type of the ExportPackage corresponding to these export options.
      /// </summary>
      Type VideoExportFormatType { get; }

   }
}
