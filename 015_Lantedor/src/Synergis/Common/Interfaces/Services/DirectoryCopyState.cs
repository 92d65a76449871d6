namespace Lantedor.Synergis.Common.Interfaces.Services
{
   /// <summary>
   /// Describes the state of a video directory copy.
   /// </summary>
   public enum DirectoryCopyState
   {
      /// <summary>
      /// The directory copy state is unknown.
      /// </summary>
      Undefined,
      /// <summary>
      /// The export is completed successfully.
      /// </summary>
      Successful,
      /// <summary>
      /// The export was canceled.
      /// </summary>
      Cancelled,
   }
}
