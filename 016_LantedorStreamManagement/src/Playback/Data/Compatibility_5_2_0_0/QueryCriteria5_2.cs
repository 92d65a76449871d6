/*
 * Base of the older criteria format and the converter between it and the current QueryCriteria
 * types. Deserialize picks an older class from the XML root name, reads the XML into it and calls
 * Upgrade. Serialize goes the other way: it calls Downgrade and then writes the older XML.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Lantedor.StreamManagement.Playback.Data.Compatibility_5_2_0_0
{
	/// <summary>
	/// Description of QueryCriteria.
	/// </summary>
	public abstract class QueryCriteria5_2
	{
        public bool DateTimeAscending { get; set; }
        public int MaximumResultsCount { get; set; }
        public Guid Source { get; set; }

        /// <summary>
        /// Collects XML elements that match no property, so unknown content is kept on the object
        /// instead of failing the read.
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] Compatibility { get; set; }

        #region Methods
		
        public static QueryCriteria Deserialize(string xml)
        {
            var xmlDoc = new XmlDocument();
            // With no resolver, external resources referenced by the document are not fetched
            // while loading.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(xml);
            
            if (xmlDoc.DocumentElement == null)
                throw new Exception("Invalid Xml string.");
            
            // The root element name alone chooses the class; for example, EventSearchCriteria is
            // read as EventSearchCriteria5_2.
            var xmlRoot = xmlDoc.DocumentElement.Name;
            Type type;
            switch (xmlRoot)
            {
	            case "SourceSearchCriteria":
	                type = typeof(SourceSearchCriteria5_2);
	                break;
	            case "EventSearchCriteria":
	                type = typeof(EventSearchCriteria5_2);
	                break;
	            case "SequenceSearchCriteria":
	                type = typeof(SequenceSearchCriteria5_2);
	                break;
	            default:
	                throw new NotSupportedException();
			}

            // The string is parsed a second time, now by XmlSerializer, from its UTF-8 bytes.
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
            {
                var serializer = new XmlSerializer(type);
                return ((QueryCriteria5_2)serializer.Deserialize(stream)).Upgrade();
            }
        }

        public static QueryCriteria5_2 Downgrade(QueryCriteria criteria)
        {
            // This is an exact type match, so a subclass of a supported criteria type is rejected
            // with NotSupportedException.
            if (criteria.GetType() == typeof(EventSearchCriteria))
            {
                return new EventSearchCriteria5_2(criteria as EventSearchCriteria);
            }
            else if (criteria.GetType() == typeof(SequenceSearchCriteria))
            {
                return new SequenceSearchCriteria5_2(criteria as SequenceSearchCriteria);
            }
            else if (criteria.GetType() == typeof(SourceSearchCriteria))
            {
                return new SourceSearchCriteria5_2(criteria as SourceSearchCriteria);
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        public static string Serialize(QueryCriteria criteria)
        {
            var downgradedCriteria = Downgrade(criteria);
            using (var stream = new MemoryStream())
            {
                var serializer = new XmlSerializer(downgradedCriteria.GetType());
                serializer.Serialize(stream, downgradedCriteria);
                // The bytes written by the serializer are decoded back to a string as UTF-8.
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public abstract QueryCriteria Upgrade();
	
		#endregion
	}
}
