// Stand-in for the framework's GlobalDefinitions (Lantedor.Sentinel.Common.Config.Define, not here): the rules the
// directory applies to names. It lives in the controls' root namespace because a second stand-in of that name
// (Lantedor.VideoSurveillance.Common) would make the framework namespace ambiguous for files importing both.
namespace Lantedor.Platform.Windows.Controls
{
    public static class GlobalDefinitions
    {
        /// <summary>
        /// The characters a user name may not hold.
        /// </summary>
        public static readonly char[] InvalidUserNameCharacters = { '\\', '/', ':', '*', '?', '"', '<', '>', '|', '@', ';', ',' };
    }
}
