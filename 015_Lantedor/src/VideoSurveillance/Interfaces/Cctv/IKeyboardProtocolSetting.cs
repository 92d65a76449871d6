/*
 * Keyboard protocol settings that convert to and from a string form.
 */
namespace Lantedor.VideoSurveillance.Interfaces.Cctv
{
   public interface IKeyboardProtocolSetting
   {
      void Deserialize(string settings);
      string Serialize();
   }
}
