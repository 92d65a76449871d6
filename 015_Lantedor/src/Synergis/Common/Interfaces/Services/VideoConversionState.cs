namespace Lantedor.Synergis.Common.Interfaces.Services
{
   /// <summary>
   /// Describes the state of a video Conversion.
   /// </summary>
   public enum VideoConversionState
   {
      /// <summary>
      /// The Conversion state is unknown.
      /// </summary>
      Undefined = 0,
      /// <summary>
      /// The Conversion is completed successfully.
      /// </summary>
      Successful = 1,
      /// <summary>
      /// The Conversion was canceled by an external call to the <see cref="IVideoExport.Cancel"/> method.
      /// </summary>
      Cancelled = 2,
      /// <summary>
      /// The Conversion is (partially/totally) terminated early because no video is available in the required time range.
      /// </summary>
      NoVideoAvailable = 3,
      /// <summary>
      /// The file to convert was not found.
      /// </summary>
      FileNotFound = 4,
      /// <summary>
      /// The file to convert is encrypted.
      /// </summary>
      EncryptedFile = 5,
      /// <summary>
      /// The codec of the file to convert is invalid.
      /// </summary>
      InvalidCodec = 6,
      /// <summary>
      /// Reserved value used to label generic errors.
      /// </summary>
      ErrorOccured = 8,
      /// <summary>
      /// The Conversion is partially completed. 
      /// </summary>
      PartiallySuccessful = 13,
      /// <summary>
      /// Conversion has started
      /// </summary>
      ConversionStarted = 20,
   }
}
