// Stand-in for the framework's configuration enumerations (the framework assembly is not here): how the client shows a new alarm.
namespace Lantedor.Synergis.Common.Config.Enumerations
{
    public enum AlarmDisplayMode
    {
        /// <summary>
        /// The alarm is shown at once (the maps center on it).
        /// </summary>
        Immediate
    }
}
