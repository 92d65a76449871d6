namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>
    /// The content of an alarm.
    /// </summary>
    public interface IAlarmContent : IEventContent
    {
    }
}
