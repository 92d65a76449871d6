// Stand-in for the directory server's client API (not available here): the alarms of the in-process directory; an alarm is active while its state is "Active".
using System;
using Lantedor.DirectoryServer;
using Lantedor.Sdk.Entities;

namespace Lantedor.Sdk
{
    public class AlarmManager
    {
        readonly Engine m_engine;

        internal AlarmManager(Engine engine)
        {
            m_engine = engine;
        }

        public bool IsActive(Guid alarm)
        {
            DirectoryEntity entity = m_engine.Directory.Find(alarm);
            return entity != null && entity.State == "Active";
        }

        /// <summary>
        /// Activates the alarm, naming the entity that triggered it, and raises EntityAlarmed on the alarm.
        /// </summary>
        public void TriggerAlarm(Alarm alarm, Guid source)
        {
            if (alarm == null)
            {
                throw new ArgumentNullException(nameof(alarm));
            }
            m_engine.Directory.Find(alarm.Guid).Element.SetAttributeValue("source", source);
            m_engine.Directory.SetState(alarm.Guid, "Active", EventType.EntityAlarmed.ToString());
        }
    }
}
