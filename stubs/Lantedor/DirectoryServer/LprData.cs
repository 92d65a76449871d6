// Stand-in for the LPR server (the directory server is not rebuilt here): the plate reads, hits and patroller log-ons
// of the in-process directory's data file, and the filters that the LPR report queries apply to them:
//   <lprRead id="guid" plate="ABC123" state="QC" timestamp="2026-01-05T10:00:00Z" imported="..." x="-73.56" y="45.50"
//            civicNumber="100" street="Main St" patroller="guid" unit="guid" user="guid" camera="guid" zone="guid" lot="guid"
//            permitCategory="guid" manual="false" edited="false" hit="false" protected="false" protectionExpiration="..."
//            inventoryIndex="1" timeSpanParked="600" processedFlag="0"><Metadata><MD name="Color">Red</MD></Metadata></lprRead>
//   <lprHit id="guid" type="Hotlist" rule="guid" timestamp="..." imported="..." read1="read id" read2="read id"
//           userAction="Enforced" rejectReason="..." protected="false" protectionExpiration="..." processedFlag="0"/>
//   <lprLogin patroller="guid" user="guid" date="..." login="..." logout="..."/>
// The optional child element of a read or hit is its attributes XML (its metadata). Times are UTC.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Lantedor.Platform.Interfaces.LicensePlateManagement;
using Lantedor.Sentinel.Common.DataSet;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.XmlBusinessObject;

namespace Lantedor.DirectoryServer
{
    public static class LprData
    {
        static readonly EntityType[] s_sourceTypes = { EntityType.Patroller, EntityType.LprUnit, EntityType.AutoVuPatroller, EntityType.LPRPatroller, EntityType.LPRUnit, EntityType.LPRVehicle };

        public static IEnumerable<XElement> Reads(InProcessDirectory directory)
        {
            return directory.Document.Root.Elements("lprRead");
        }

        public static IEnumerable<XElement> Hits(InProcessDirectory directory)
        {
            return directory.Document.Root.Elements("lprHit");
        }

        public static IEnumerable<XElement> Logins(InProcessDirectory directory)
        {
            return directory.Document.Root.Elements("lprLogin");
        }

        public static XElement FindRead(InProcessDirectory directory, Guid id)
        {
            return id == Guid.Empty ? null : Reads(directory).FirstOrDefault(r => GetGuid(r, "id") == id);
        }

        public static Guid GetGuid(XElement element, string attribute)
        {
            return element == null ? Guid.Empty : (Guid?)element.Attribute(attribute) ?? Guid.Empty;
        }

        public static DateTime GetTime(XElement element, string attribute)
        {
            string text = (string)element?.Attribute(attribute);
            return string.IsNullOrEmpty(text) ? DateTime.MinValue : DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }

        public static bool GetBool(XElement element, string attribute)
        {
            return (bool?)element?.Attribute(attribute) ?? false;
        }

        public static int GetInt(XElement element, string attribute)
        {
            return (int?)element?.Attribute(attribute) ?? 0;
        }

        public static double GetDouble(XElement element, string attribute)
        {
            return (double?)element?.Attribute(attribute) ?? 0;
        }

        /// <summary>
        /// The attributes XML (metadata) of a read or hit: its child element, or null.
        /// </summary>
        public static string GetAttributesXml(XElement element)
        {
            return element?.Elements().FirstOrDefault()?.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Sets a column of a row to an attribute's value, or leaves it null when the element has no such attribute.
        /// </summary>
        public static void Set(System.Data.DataRow row, System.Data.DataColumn column, XElement element, string attribute)
        {
            if (element?.Attribute(attribute) == null)
            {
                return;
            }
            Type type = column.DataType;
            if (type == typeof(Guid)) row[column] = GetGuid(element, attribute);
            else if (type == typeof(DateTime)) row[column] = GetTime(element, attribute);
            else if (type == typeof(bool)) row[column] = GetBool(element, attribute);
            else if (type == typeof(int)) row[column] = GetInt(element, attribute);
            else if (type == typeof(short)) row[column] = (short)GetInt(element, attribute);
            else if (type == typeof(double)) row[column] = GetDouble(element, attribute);
            else row[column] = (string)element.Attribute(attribute);
        }

        /// <summary>
        /// Whether a plate matches the plates of a query: equal (ignoring case), or containing one of them for a partial
        /// match; * stands for any characters and ? for one.
        /// </summary>
        public static bool MatchesPlate(ICollection<string> plates, bool partial, string plate)
        {
            if (plates == null || plates.Count == 0)
            {
                return true;
            }
            foreach (string pattern in plates.Where(p => !string.IsNullOrEmpty(p)))
            {
                string expression = Regex.Escape(pattern).Replace("\\*", ".*").Replace("\\?", ".");
                if (!partial)
                {
                    expression = "^" + expression + "$";
                }
                if (Regex.IsMatch(plate ?? string.Empty, expression, RegexOptions.IgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Whether a point (longitude, latitude) is inside one of the polygons (always, when there are none).
        /// </summary>
        public static bool IsInside(IEnumerable<IPolygon> polygons, double longitude, double latitude)
        {
            List<IPolygon> list = polygons?.ToList();
            if (list == null || list.Count == 0)
            {
                return true;
            }
            foreach (IPolygon polygon in list)
            {
                List<XmlCoordinate> points = polygon.ToList();
                bool inside = false;
                for (int i = 0, j = points.Count - 1; i < points.Count; j = i++)
                {
                    XmlCoordinate a = points[i], b = points[j];
                    if ((a.Latitude > latitude) != (b.Latitude > latitude)
                        && longitude < (b.Longitude - a.Longitude) * (latitude - a.Latitude) / (b.Latitude - a.Latitude) + a.Longitude)
                    {
                        inside = !inside;
                    }
                }
                if (inside)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Whether the metadata of a read or hit has each of the values: by field name (annotation fields) and by
        /// custom field id.
        /// </summary>
        public static bool MatchesMetadata(XElement element, IDictionary<string, string> byName, IDictionary<Guid, string> byCustomField)
        {
            List<XElement> values = element?.Elements().FirstOrDefault()?.Elements().ToList() ?? new List<XElement>();
            if (byName != null && byName.Any(f => !values.Any(v => string.Equals((string)v.Attribute("name") ?? (string)v.Attribute("Name"), f.Key, StringComparison.OrdinalIgnoreCase)
                && string.Equals(v.Value, f.Value, StringComparison.OrdinalIgnoreCase))))
            {
                return false;
            }
            return byCustomField == null || byCustomField.All(f => values.Any(v => (Guid?)v.Attribute("customFieldGuid") == f.Key
                && string.Equals(v.Value, f.Value, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// The entities a query is about, in three groups: the users (user groups give their members), the LPR units
        /// and patrollers (the entities that hold them give them), and the rest (rules, zones, hotlists...). The roles
        /// are left out. An empty group does not filter.
        /// </summary>
        public static EntityFilter GetEntityFilter(InProcessDirectory directory, ReportQueryBase query)
        {
            var filter = new EntityFilter();
            var pending = new Queue<Guid>(query.QueryEntities.Keys.Concat(query.ExpandedEntities));
            var seen = new HashSet<Guid>(query.ExcludedEntities);
            while (pending.Count > 0)
            {
                Guid id = pending.Dequeue();
                if (!seen.Add(id))
                {
                    continue;
                }
                DirectoryEntity entity = directory.Find(id);
                EntityType type = query.QueryEntities.TryGetValue(id, out ReportQueryBase.ReportQueryData data) ? data.EntityType
                    : entity != null ? DirectoryEntityTarget.ParseType(entity.Type) : EntityType.Unknown;
                if (type == EntityType.User || (type == EntityType.UserGroup && entity == null))
                {
                    filter.Users.Add(id);
                }
                else if (s_sourceTypes.Contains(type))
                {
                    filter.Sources.Add(id);
                }
                else if (type == EntityType.MlpiLotManager)
                {
                    continue;
                }
                else if (entity != null && entity.Members.Count > 0 && !query.QueryEntities.ContainsKey(id) || type == EntityType.UserGroup || type == EntityType.Area || type == EntityType.Partition)
                {
                    foreach (Guid member in entity?.Members ?? new List<Guid>())
                    {
                        pending.Enqueue(member);
                    }
                }
                else
                {
                    filter.Rules.Add(id);
                }
            }
            return filter;
        }

        public sealed class EntityFilter
        {
            public HashSet<Guid> Users { get; } = new HashSet<Guid>();

            public HashSet<Guid> Sources { get; } = new HashSet<Guid>();

            public HashSet<Guid> Rules { get; } = new HashSet<Guid>();

            public bool Matches(Guid user, Guid unit, Guid patroller, Guid rule)
            {
                return (Users.Count == 0 || Users.Contains(user))
                    && (Sources.Count == 0 || Sources.Contains(unit) || Sources.Contains(patroller))
                    && (Rules.Count == 0 || Rules.Contains(rule));
            }
        }
    }
}
