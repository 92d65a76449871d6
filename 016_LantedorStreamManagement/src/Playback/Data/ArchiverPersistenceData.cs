/*
 * Turns lists of archiver records (sequences, events, video files, sources) into XML text and
 * back, with one XmlSerializer per record type built once in the static constructor. Deserialize
 * and Serialize both take a version: below 5.3, events use a legacy Event5_2 layout. For that
 * layout, element tags are renamed, the legacy serializer is used and records are converted
 * between Event and Event5_2. Deserialize also lets old sequences repair themselves after loading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;

namespace Lantedor.StreamManagement.Playback.Data
{
    /// <summary>
    /// Holds the identity fields shared by every persisted record and the version thresholds that
    /// the generic serializer compares against.
    /// </summary>
    [DataContract]
    public abstract class ArchiverPersistenceData
    {
        /// <summary>
        /// XmlIgnore keeps this value out of the XML written and read for this member, so it is not
        /// restored from the XML text.
        /// </summary>
        [XmlIgnore]
        public Guid ArchiverGuid { get; set; }

        /// <summary>
        /// Gets or sets the database id.
        /// </summary>
        /// <value>The database id.</value>
        [DataMember]
        public int DatabaseId { get; set; }

        /// <summary>
        /// Gets or sets the source guid.
        /// </summary>
        /// <value>The source guid.</value>
        [DataMember]
        public Guid SourceGuid { get; set; }

        protected ArchiverPersistenceData() { }

        /// <summary>
        /// Versions below 5.3 take the legacy event path; for example 5.2 compares lower, while 5.3
        /// and above do not.
        /// </summary>
        internal static readonly Version VersionEventSerializationChanged = new Version(5, 3);
        internal static readonly Version SCVersionBeforeNStream = new Version(5, 2);
    }

    /// <summary>
    /// The XmlInclude attributes let the serializer recognise these derived record types when it
    /// meets them in the XML.
    /// </summary>
    [XmlInclude(typeof(Data.Sequence))]
    [XmlInclude(typeof(Data.Event))]
    [XmlInclude(typeof(Data.Compatibility_5_2_0_0.Event5_2))]
    [XmlInclude(typeof(Data.VideoFile))]
    [XmlInclude(typeof(Data.Source))]
    public abstract class ArchiverPersistenceData<T> : ArchiverPersistenceData where T : ArchiverPersistenceData
    {
        /// <summary>
        /// Built once for each closed type T; its root and type names come from GetXmlArrayName
        /// instead of the default List name.
        /// </summary>
        private static readonly XmlSerializer m_serializer;
        /// <summary>
        /// Only assigned when T is Event, so it stays null for every other record type.
        /// </summary>
        private static readonly XmlSerializer m_serializerEvent5_2;

        static ArchiverPersistenceData()
        {
            #region Initialize m_serializer

            var type = typeof(List<T>);
            var listName = GetXmlArrayName();
            var xmlAttributeOverrides = new XmlAttributeOverrides();
            // Overriding both XmlRoot and XmlType on List<T> sets the array element name, for
            // example "ArrayOfSequence".
            xmlAttributeOverrides.Add(type, new XmlAttributes()
            {
                XmlRoot = new XmlRootAttribute(listName),
                XmlType = new XmlTypeAttribute(listName)
            });
            // NOTICE: This code might seems suspicious, but its working.
            // After modifing this, please test that the playback is still
            // working when applied on columns that are null.
            m_serializer = new XmlSerializer(type, xmlAttributeOverrides);

            #endregion Initialize m_serializer

            // Legacy events are stored under the root "ArrayOfEvent", while current events use
            // "ArrayOfEvent2".
            if (typeof(T) == typeof(Data.Event))
            {
                type = typeof(List<Data.Compatibility_5_2_0_0.Event5_2>);
                listName = "ArrayOfEvent";
                xmlAttributeOverrides = new XmlAttributeOverrides();
                xmlAttributeOverrides.Add(type, new XmlAttributes()
                {
                    XmlRoot = new XmlRootAttribute(listName),
                    XmlType = new XmlTypeAttribute(listName)
                });
                m_serializerEvent5_2 = new XmlSerializer(type, xmlAttributeOverrides);
            }
        }

        /// <summary>
        /// Chooses a serializer from T and the version, parses the UTF-8 bytes of the XML, then
        /// upgrades legacy records before returning them as List&lt;T&gt;.
        /// </summary>
        public static List<T> Deserialize(string xml, Version version)
        {
            Type storageType;
            string xmlArrayName = GetXmlArrayName();
            var serializer = m_serializer;

            // Throws NotSupportedException for any array name not listed here; storageType only
            // decides which post-processing step runs below.
            switch (xmlArrayName)
            {
                case "ArrayOfSource":
                    storageType = typeof(List<Source>);
                    break;

                case "ArrayOfEvent":
                case "ArrayOfEvent2":
                    if (version < VersionEventSerializationChanged && typeof(T) == typeof(Event))
                    {
                        storageType = typeof(List<Data.Compatibility_5_2_0_0.Event5_2>);
                        serializer = m_serializerEvent5_2;
                        // Legacy XML names its items "Event", so they are renamed to "Event5_2" to
                        // match what m_serializerEvent5_2 expects.
                        xml = xml.Replace("<Event>", "<Event5_2>");
                        xml = xml.Replace("</Event>", "</Event5_2>");
                    }
                    else
                    {
                        storageType = typeof(List<Event>);
                    }
                    break;

                case "ArrayOfSequence":
                    storageType = typeof(List<Sequence>);
                    break;

                case "ArrayOfVideoFile":
                    storageType = typeof(List<VideoFile>);
                    break;

                default:
                    throw new NotSupportedException("Type " + xmlArrayName + " is not supported.");
            }

            using (var memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
            {
                var result = (System.Collections.IEnumerable)serializer.Deserialize(memoryStream);

                // Only data older than 5.3 needs a repair or conversion; newer data is returned as
                // parsed.
                if (version < VersionEventSerializationChanged)
                {
                    if (storageType == typeof(List<Sequence>))
                    {
                        foreach (Sequence seq in result.OfType<Sequence>())
                        {
                            seq.RepairOnPostDeserialize();
                        }
                    }
                    else if (storageType == typeof(List<Data.Compatibility_5_2_0_0.Event5_2>))
                    {
                        // Each legacy record becomes a new Event, with ArchiverGuid, SourceGuid
                        // and DatabaseId copied from it.
                        result = result.OfType<Data.Compatibility_5_2_0_0.Event5_2>().Select(x => new Event(x.Type, x.Timestamp, x.Value, x.Note, x.XmlData)
                        {
                            ArchiverGuid = x.ArchiverGuid,
                            SourceGuid = x.SourceGuid,
                            DatabaseId = x.DatabaseId
                        }).ToList();
                    }
                }

                // Casting through object lets the converted List<Event> pass as List<T>, which is
                // valid here because T is Event on this path.
                return (List<T>)(object)result;
            }
        }

        /// <summary>
        /// Called only for sequences loaded from versions below 5.3; the default does nothing.
        /// </summary>
        protected virtual void RepairOnPostDeserialize() { }

        /// <summary>
        /// Writes the list as UTF-8 XML text and throws if version is null.
        /// </summary>
        public static string Serialize(IEnumerable<T> resultList, Version version)
        {
            Guard.ArgumentNotNull(version, "version");

            System.Collections.IEnumerable convertedResult = resultList.ToList();
            var xmlSerializer = m_serializer;
            if (version < VersionEventSerializationChanged && typeof(T) == typeof(Event))
            {
                // Events whose TypeInt is not in Event5_2.SupportedEventTypes are left out, and
                // the rest are converted to the legacy layout.
                convertedResult = ((IEnumerable<Event>)(object)resultList).Where(e => Data.Compatibility_5_2_0_0.Event5_2.SupportedEventTypes.Contains(e.TypeInt)).Select(x => new Data.Compatibility_5_2_0_0.Event5_2(x.Timestamp, x.Type, x.Value, x.Note, x.XmlData, x.ArchiverGuid, x.SourceGuid, x.DatabaseId)).ToList();
                xmlSerializer = m_serializerEvent5_2;
            }

            string result;
            using (var memoryStream = new MemoryStream())
            {
                xmlSerializer.Serialize(memoryStream, convertedResult);
                result = Encoding.UTF8.GetString(memoryStream.ToArray());
                // Undoes the tag rename done by Deserialize, so legacy readers see "Event"
                // elements again.
                if (xmlSerializer == m_serializerEvent5_2)
                {
                    result = result.Replace("<Event5_2>", "<Event>");
                    result = result.Replace("</Event5_2>", "</Event>");
                }
            }
            return result;
        }

        /// <summary>
        /// Maps T to its XML array name and throws InvalidOperationException for any other type,
        /// which also fails the static constructor.
        /// </summary>
        private static string GetXmlArrayName()
        {
            var type = typeof(T);
            if (type == typeof(Event))
                return "ArrayOfEvent2";
            if (type == typeof(Sequence))
                return "ArrayOfSequence";
            if (type == typeof(VideoFile))
                return "ArrayOfVideoFile";
            if (type == typeof(Source))
                return "ArrayOfSource";
            if (type == typeof(Data.Compatibility_5_2_0_0.Event5_2))
                return "ArrayOfEvent";
            throw new InvalidOperationException("Unable to serialize the following ArchiverPersistenceData: " + type.FullName);
        }
    }
}
