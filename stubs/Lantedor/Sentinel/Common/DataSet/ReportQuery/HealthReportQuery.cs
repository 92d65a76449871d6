// Stand-in for the directory's health report query (the framework assembly is not here): the health events of
// entities, newest first. The in-process directory answers it from the health events of its data file:
//   <healthEvent entity="guid" type="EventTypeName or number" timestamp="2024-01-01T10:00:00Z"/>
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Lantedor.DirectoryServer;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Sentinel.Common.DataSet.ReportQuery
{
    public class HealthReportQuery : ReportQueryBase
    {
        private static readonly EntityType[] s_supportedTypes =
        {
            EntityType.Role, EntityType.Server, EntityType.Camera, EntityType.VideoUnit, EntityType.AccessControlUnit, EntityType.IntrusionUnit
        };

        public HealthReportQuery(bool useDeviceTimeZones)
        {
        }

        /// <summary>
        /// Whether entities of the type report health events.
        /// </summary>
        public static bool IsSupportedType(EntityType entityType)
        {
            return Array.IndexOf(s_supportedTypes, entityType) >= 0;
        }

        public override System.Data.DataSet Execute(InProcessDirectory directory)
        {
            var result = new ReportDataSet();
            var events = directory.Document.Root.Elements("healthEvent")
                .Select(e => new
                {
                    Entity = (Guid)e.Attribute("entity"),
                    Type = ParseEventType((string)e.Attribute("type")),
                    Timestamp = DateTime.Parse((string)e.Attribute("timestamp"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal)
                })
                .Where(e => QueryEntities.Count == 0 || QueryEntities.ContainsKey(e.Entity))
                .Where(e => TimeRange == null || IsInRange(TimeRange, e.Timestamp))
                .OrderByDescending(e => e.Timestamp)
                .Take(MaxResultsCount);
            foreach (var healthEvent in events)
            {
                result.SynergisEvents.AddSynergisEventsRow(healthEvent.Entity, healthEvent.Type, healthEvent.Timestamp);
            }
            return result;
        }

        private static int ParseEventType(string text)
        {
            int number;
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                return number;
            }
            return (int)(EventType)Enum.Parse(typeof(EventType), text, true);
        }
    }
}
