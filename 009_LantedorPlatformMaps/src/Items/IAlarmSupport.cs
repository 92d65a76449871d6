/*
 * A map item that shows the state of an alarm: the state the alarm monitoring gives it, and how to
 * clear the alarm it shows.
 */
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Maps.Items
{
    public interface IAlarmSupport
    {
        AlarmState AlarmState { get; set; }

        void DeactivateAlarm();
    }
}
