using System;

namespace Lantedor.VideoSurveillance.Interfaces.Ptz
{
   /// <summary>
   /// Event arguments for a specific PTZ command
   /// </summary>
   public class PtzSpecificCommandEventsArgs : EventArgs
   {
      #region Methods
      /// <summary>
      /// Constructor
      /// </summary>
      public PtzSpecificCommandEventsArgs() { }
      #endregion

      #region Properties

      /// <summary>
      /// Arg 1
      /// </summary>
      public int Arg1
      {
         // The two arguments are plain integers, and both default to 0. What each one means
         // depends on the PTZ command they travel with.
         get;
         set;
      }

      /// <summary>
      /// Arg 2
      /// </summary>
      public int Arg2
      {
         get;
         set;
      }
      #endregion

   }
}
