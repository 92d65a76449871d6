using System;
using Lantedor.Platform.Interfaces.Video;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
   /// <summary>
   /// Describe a video content mapped to a video file.
   /// </summary>
   /// <seealso cref="IVideoContent" />
   /// <seealso cref="Lantedor.Synergis.Common.Interfaces.Tiles.IEntityContent" />
   public interface IVideoFileContent : IVideoContent
   {
      /// <summary>
      /// The video file associated to this entity content.
      /// </summary>
      IVideoFile VideoFile { get; }

      /// <summary>
      /// Gets the source GUID of this file. This is a property of the file.
      /// </summary>
      Guid Source { get; }


      /// <summary>
      /// Gets the collection GUID of this file. This is a property of the file.
      /// </summary>
      Guid Collection { get; }
   }
}
