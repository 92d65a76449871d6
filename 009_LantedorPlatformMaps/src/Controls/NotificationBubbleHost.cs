/*
 * A bubble that shows a notification beside a view of the map host: the last event or alarm of the view's entity, the
 * name and state of an entity, or a content of the view's own (a panel, a name), which stays over the events.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Geometry;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Fields;

namespace Lantedor.Platform.Maps.Controls
{
    public class NotificationBubbleHost : BubbleHost
    {
        public NotificationBubbleHost(Canvas container)
            : base(container)
        {
        }

        /// <summary>
        /// True while the bubble shows a content of the view's own, which events do not replace.
        /// </summary>
        public bool IsTopMost { get; private set; }

        /// <summary>
        /// True while the bubble shows an alarm.
        /// </summary>
        public bool IsAlarm { get; private set; }

        /// <summary>
        /// Shows a content of the view's own, at a coordinate of its own when given.
        /// </summary>
        public void Attach(IMapObjectView view, MapHost host, FrameworkElement content, Coordinate? location)
        {
            IsTopMost = true;
            IsAlarm = false;
            if (location.HasValue)
            {
                Bubble.IsMoved = true;
                Bubble.MovedCoordinateLocation = location.Value;
            }
            Show(view, host, content);
        }

        /// <summary>
        /// Shows an event or an alarm; false when the fields are neither, and the caller shows them in a tile instead.
        /// </summary>
        public bool Attach(IMapObjectView view, FieldsCollection fields, MapHost host)
        {
            if (fields == null)
            {
                return false;
            }
            Guid alarm = fields.GetValueOrDefault<Guid>("AlarmGuid");
            string text;
            if (alarm != Guid.Empty)
            {
                text = EntityName(host, alarm) + " - " + fields.GetValueOrDefault<AlarmState>("AlarmState");
            }
            else if (fields.Contains("EventType"))
            {
                text = fields.GetValueOrDefault<EventType>("EventType") + " - " + EntityName(host, fields.GetValueOrDefault<Guid>("SourceEntityGuid"));
            }
            else
            {
                return false;
            }
            DateTime timestamp = fields.GetValueOrDefault<DateTime>("EventTimestamp");
            if (timestamp != default(DateTime))
            {
                text += Environment.NewLine + timestamp.ToLocalTime().ToString(CultureInfo.CurrentCulture);
            }
            IsTopMost = false;
            IsAlarm = alarm != Guid.Empty;
            Show(view, host, new TextBlock { Text = text, Margin = new Thickness(4) });
            return true;
        }

        /// <summary>
        /// Shows the name and state of an entity; false when the entity is unknown.
        /// </summary>
        public bool Attach(IMapObjectView view, Guid id, MapHost host)
        {
            IBOEntity entity = host.LayerSelection.Proxy?.EntityManager.GetEntity<IBOEntity>(id);
            if (entity == null)
            {
                return false;
            }
            IsTopMost = false;
            IsAlarm = false;
            Show(view, host, new TextBlock { Text = entity.Name + " - " + entity.RunningState, Margin = new Thickness(4) });
            return true;
        }

        public override void Detach()
        {
            IsTopMost = false;
            IsAlarm = false;
            base.Detach();
        }

        private static string EntityName(MapHost host, Guid id)
        {
            return host.LayerSelection.Proxy?.EntityManager.GetEntity<IBOEntity>(id)?.Name ?? string.Empty;
        }
    }
}
