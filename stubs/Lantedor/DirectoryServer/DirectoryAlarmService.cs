// Stand-in for the client shell's alarm monitoring (the host program is not here; the directory server is not rebuilt):
// the workspace's alarm service over the in-process directory. An alarm entity whose state becomes "Active" (as the
// directory's alarm manager triggers it) is a new active alarm instance, named after the entity that triggered it (the
// alarm's "source" attribute); one that leaves that state takes its instances off the active list, acknowledged.
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Epsilon.Common.Interfaces.Alarms;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.DirectoryServer
{
    public sealed class DirectoryAlarmService : IAlarmService
    {
        const string AlarmType = "Alarm";
        const string ActiveState = "Active";

        readonly List<AlarmItem> m_activeAlarms = new List<AlarmItem>();
        int m_lastInstance;

        public DirectoryAlarmService(InProcessDirectory directory)
        {
            if (directory == null)
            {
                throw new ArgumentNullException(nameof(directory));
            }
            foreach (DirectoryEntity alarm in directory.OfType(AlarmType).Where(a => a.State == ActiveState))
            {
                m_activeAlarms.Add(CreateItem(alarm));
            }
            directory.EventRaised += OnDirectoryEventRaised;
        }

        public IList<AlarmItem> ActiveAlarms
        {
            get
            {
                lock (m_activeAlarms)
                {
                    return m_activeAlarms.ToList();
                }
            }
        }

        public event EventHandler<AlarmReceivedEventArgs> AlarmReceived;

        /// <summary>
        /// Nothing snoozes an alarm in the in-process directory: never raised.
        /// </summary>
        public event EventHandler<AlarmSnoozedEventArgs> AlarmSnoozed { add { } remove { } }

        public event EventHandler<AlarmStateChangedEventArgs> AlarmStateChanged;

        void OnDirectoryEventRaised(DirectoryEntity entity, string eventType)
        {
            if (!string.Equals(entity.Type, AlarmType, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            if (entity.State == ActiveState)
            {
                AlarmItem item;
                lock (m_activeAlarms)
                {
                    item = CreateItem(entity);
                    m_activeAlarms.Add(item);
                }
                AlarmReceived?.Invoke(this, new AlarmReceivedEventArgs(new List<AlarmItem> { item }));
                return;
            }
            List<AlarmItem> ended;
            lock (m_activeAlarms)
            {
                ended = m_activeAlarms.Where(a => a.UniqueId == entity.Guid).ToList();
                m_activeAlarms.RemoveAll(a => a.UniqueId == entity.Guid);
            }
            if (ended.Count > 0)
            {
                ended.ForEach(a => a.State = AlarmState.Acknowledged);
                AlarmStateChanged?.Invoke(this, new AlarmStateChangedEventArgs(ended));
            }
        }

        AlarmItem CreateItem(DirectoryEntity alarm)
        {
            Guid.TryParse(alarm["source"], out Guid source);
            DateTime now = DateTime.UtcNow;
            return new AlarmItem { Id = ++m_lastInstance, UniqueId = alarm.Guid, Source = source, State = AlarmState.Active, TriggerTime = now, EventTime = now };
        }
    }
}
