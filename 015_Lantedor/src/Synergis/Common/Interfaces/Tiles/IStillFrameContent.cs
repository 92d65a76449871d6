using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
   /// <summary>
   /// Describe a still frame content.
   /// </summary>
   public interface IStillFrameContent:ITileContent, IEntityContent
   {
      #region Properties

      /// <summary>
      /// Alarm time
      /// </summary>
      DateTime AlarmTime { get; }

      /// <summary>
      /// Still frame name.
      /// </summary>
      String Name { get; }

      #region Original Information

      /// <summary>
      /// These two lists are read together. A duration is kept for each original time.
      /// </summary>
      List<DateTime> OriginalTimes { get; }
      List<Int32> Durations { get; }

      #endregion Original Information

      #region Current Information

      /// <summary>
      /// These three lists are read together: each image has a time and an index.
      /// </summary>
      List<System.Windows.Media.ImageSource> Images { get; }
      List<DateTime> ImageTimes { get; }
      List<Int32> ImageIndices { get; }

      #endregion Current Information

      #endregion Properties
   }
}
