using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Workspace;

namespace Lantedor.Sentinel.Common.Interfaces.Video
{
   /// <summary>
   /// A workspace extension that shows details of one video content.
   /// </summary>
   public interface IVideoInfosCtl : IWorkspaceExtension
   {
      /// <summary>
      /// Get or sets the video content for this control.
      /// </summary>
      IVideoContent VideoContent { get; set; }
   }
}
