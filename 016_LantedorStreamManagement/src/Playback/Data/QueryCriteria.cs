/*
 * Holds the settings shared by every archive search and converts them to and from XML according to
 * the client version. Deserialize and Serialize both pass a null or older client version to
 * Compatibility_5_2_0_0.QueryCriteria5_2. For newer clients, Deserialize picks the concrete
 * subclass from the root element name, and Serialize first removes origin types the client
 * predates. The constructors set the defaults that subclasses build on, and ToXml simply calls
 * Serialize on the instance.
 */
using Lantedor.VideoSurveillance.Common;
using Lantedor.VideoSurveillance.Common.Enumerations;
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Lantedor.StreamManagement.Playback.Data
{
    /// <summary>
    /// All the search criteria that are common for all kind of stream requests.
    /// </summary>
    public abstract class QueryCriteria
    {
        /// <summary>
        /// Gets or sets a value indicating whether to return results sorted in ascending datetime.
        /// </summary>
        /// <value>True if results must be sorted in ascending datetime.</value>
        public bool DateTimeAscending { get; set; }

        /// <summary>
        /// Gets or sets the maximum number of results to retrieve.
        /// </summary>
        /// <value>Maximum number of results required.</value>
        public int MaximumResultsCount { get; set; }

        /// <summary>
        /// Gets or sets the source collection that is to be searched in.
        /// </summary>
        /// <value>Instance id of the source collection.</value>
        public Guid SourceCollection { get; set; }

        /// <summary>
        /// Gets or sets the filter fields to search on.
        /// </summary>
        /// <value>Fields to search on, their values and comparison operators.</value>
        public StreamSourceFilter Filter { get; set; }

        /// <summary>
        /// Xml Compatibility.
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] Compatibility { get; set; }

        /// <summary>
        /// Initializes a new instance of the QueryCriteria class.
        /// </summary>
        /// <param name="sourceColl">The source collection.</param>
        /// <param name="filter">The filter.</param>
        protected QueryCriteria(Guid sourceColl, StreamSourceFilter filter = null)
        {
            SourceCollection = sourceColl;
            // A null filter is replaced by an empty one, so Serialize can reach Filter.OriginTypes
            // without a null check.
            Filter = filter ?? new StreamSourceFilter();
            // The result count starts at -1 rather than at a count, and ascending date order is
            // the default.
            MaximumResultsCount = -1;
            DateTimeAscending = true;
        }

        /// <summary>
        /// Initializes a new instance of the QueryCriteria class.
        /// </summary>
        /// <param name="copy">The copy.</param>
        protected QueryCriteria(QueryCriteria copy)
        {
            SourceCollection = copy.SourceCollection;
            // The copy gets its own StreamSourceFilter instance instead of sharing the reference,
            // and the Compatibility elements are not carried over.
            Filter = new StreamSourceFilter(copy.Filter);
            MaximumResultsCount = copy.MaximumResultsCount;
            DateTimeAscending = copy.DateTimeAscending;
        }

        /// <summary>
        /// Deserializes a query criteria instance from an Xml string.
        /// </summary>
        /// <param name="xml">The Xml string to deserialize from.</param>
        /// <param name="version">The client version.</param>
        /// <returns>Instance of a query criteria if succeeded, throws otherwise.</returns>
        public static QueryCriteria Deserialize(string xml, Version version)
        {
            // A null version counts as an old client, so the whole string goes to the legacy
            // reader.
            if (version == null || version < FeatureVersions.NStream)
            {
                return Compatibility_5_2_0_0.QueryCriteria5_2.Deserialize(xml);
            }
            XmlDocument doc = new XmlDocument();
            // Clearing the resolver stops the parser from fetching external DTDs or entities that
            // the incoming string refers to.
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            Type type;
            // LoadXml already throws on malformed text, so this check only covers a document that
            // has no root element.
            if (doc.DocumentElement == null) throw new Exception(@"Invalid Xml string.");
            // The root element name alone picks the type. For example, a root named
            // EventSearchCriteria2 yields an EventSearchCriteria, and any other name throws
            // NotSupportedException.
            switch (doc.DocumentElement.Name)
            {
                case @"SourceSearchCriteria2":
                    type = typeof(SourceSearchCriteria);
                    break;
                case @"EventSearchCriteria2":
                    type = typeof(EventSearchCriteria);
                    break;
                case @"SequenceSearchCriteria2":
                    type = typeof(SequenceSearchCriteria);
                    break;
                case @"VideoFileSearchCriteria2":
                    type = typeof(VideoFileSearchCriteria);
                    break;
                default: throw new NotSupportedException();
            }
            // The string is parsed a second time here, by XmlSerializer from its UTF-8 bytes,
            // because the first parse only served to read the root name.
            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
            {
                XmlSerializer serializer = new XmlSerializer(type);
                return (QueryCriteria)serializer.Deserialize(stream);
            }
        }

        /// <summary>
        /// Serializes a query criteria to its Xml representation.
        /// </summary>
        /// <param name="criteria">Criteria to serialize.</param>
        /// <param name="clientVersion">The client version.</param>
        /// <returns>Xml representation of criteria.</returns>
        public static string Serialize(QueryCriteria criteria, Version clientVersion)
        {
            // As in Deserialize, a null or older version gets the legacy format.
            if (clientVersion == null || clientVersion < FeatureVersions.NStream)
            {
                return Compatibility_5_2_0_0.QueryCriteria5_2.Serialize(criteria);
            }

            // These removals change the caller's own Filter.OriginTypes, so the criteria keep the
            // shorter list after the call. A version at or above NStream but below both thresholds
            // loses both UnitReplacement and ArchiveConsolidation.
            if (clientVersion < FeatureVersions.UnitReplacementOrigin)
                criteria.Filter.OriginTypes.Remove(OriginType.UnitReplacement);

            if (clientVersion < FeatureVersions.ArchiveConsolidation)
                criteria.Filter.OriginTypes.Remove(OriginType.ArchiveConsolidation);

            using (MemoryStream stream = new MemoryStream())
            {
                // The serializer is built for the runtime type, so the subclass properties are
                // written as well as the shared ones.
                XmlSerializer serializer = new XmlSerializer(criteria.GetType());
                serializer.Serialize(stream, criteria);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        /// <summary>
        /// Follows the same version rules as Serialize, including its removals from
        /// Filter.OriginTypes.
        /// </summary>
        public string ToXml(Version clientVersion)
        {
            return Serialize(this, clientVersion);
        }

    }
}
