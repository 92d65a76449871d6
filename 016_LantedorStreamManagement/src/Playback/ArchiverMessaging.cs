/*
 * Converts archiver requests and search results to and from a line-based text format. Each field
 * is written as "key: value " followed by CRLF, and the last field holds a serialized payload.
 * ArchiverRequestMessage.Serialize writes a request-type header, then appends the text from the
 * concrete message's InternalSerialize. Deserialize reads that header and passes the remaining
 * text to the matching InternalDeserialize. Each serializer and its parser must keep the same
 * field order: parsing reads fields one after another from a single StringReader and expects the
 * payload key at the start of whatever text remains. A Version is passed through to the payload
 * serializers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;
using Lantedor.StreamManagement.Playback.Data;
using Lantedor.VideoSurveillance.Common.Enumerations;

namespace Lantedor.StreamManagement.Playback
{
    /// <summary>
    /// Base for request messages; RequestType is fixed at construction and decides which parser
    /// handles the text after the header.
    /// </summary>
    public abstract class ArchiverRequestMessage
    {
        private const string RequestTypeKey = "ArchiverRequestType";
        
        public enum ArchiverRequestType { GetEncryption, ArchiverSearch }

        public ArchiverRequestType RequestType { get; private set; }

        protected ArchiverRequestMessage(ArchiverRequestType requestType)
        {
            RequestType = requestType;
        }

        /// <summary>
        /// Returns null when the header value does not parse as an ArchiverRequestType, or parses
        /// to a value with no case below. The parse ignores case, so "archiversearch" is accepted.
        /// </summary>
        public static ArchiverRequestMessage Deserialize(string message, Version clientVersion)
        {
            var reader = new StringReader(message);

            // Get the first enumerated value which should be the request type.
            if (Enum.TryParse(reader.GetStringValue(RequestTypeKey), true, out ArchiverRequestType reqType))
            {
                switch (reqType)
                {
                    case ArchiverRequestType.GetEncryption:
                        // The reader has already been advanced past the header, so only the body
                        // fields reach the concrete parser.
                        return GetFileHeaderMessage.InternalDeserialize(reader.ReadToEnd(), clientVersion);
                    case ArchiverRequestType.ArchiverSearch:
                        return ArchiverSearchMessage.InternalDeserialize(reader.ReadToEnd(), clientVersion);
                }
            }

            return null;
        }

        public static string Serialize(ArchiverRequestMessage requestMessage, Version version = null)
        {
            var sb = new StringBuilder();
            // Each line ends in a space before CRLF, so a value read back from one of these lines
            // can carry trailing whitespace.
            sb.AppendFormat("{0}: {1} \r\n", RequestTypeKey, requestMessage.RequestType);
            if (requestMessage is ArchiverSearchMessage)
            {
                return sb.Append(ArchiverSearchMessage.InternalSerialize((ArchiverSearchMessage)requestMessage, version)).ToString();
            }

            if (requestMessage is GetFileHeaderMessage)
            {
                return sb.Append(GetFileHeaderMessage.InternalSerialize((GetFileHeaderMessage)requestMessage, version)).ToString();
            }

            // Any subclass other than ArchiverSearchMessage and GetFileHeaderMessage has no body
            // writer and ends here.
            throw new Exception("This class does not provide a serializer");
        }
    }

    public class ArchiverSearchMessage : ArchiverRequestMessage
    {
        /// <summary>
        /// Result size used when none is given, either by the parameterless constructor or by the
        /// two-argument constructor.
        /// </summary>
        public const int DefaultResultSize = 10;

        public int Id { get; set; }

        public int ResultCount { get; set; }

        public QueryCriteria SearchCriteria { get; set; }

        public ArchiverSearchType Type { get; set; }
        
        //Message Keys
        private static class MessageKeys
        {
            public const string Criteria = "criteria";
            /// <summary>
            /// "criteria" has 8 characters, so this is 9 and covers the key plus the colon.
            /// </summary>
            public static readonly int CriteriaKeyLength = Criteria.Length + 1; // Length of key + ':'
            public const string Id = "id";
            public const string ResultSize = "result_size";
            public const string Type = "type";
        }

        /// <summary>
        /// Gives Id -1, a null SearchCriteria and a result size of 10. Type keeps its enum default
        /// until it is parsed or set.
        /// </summary>
        public ArchiverSearchMessage()
            : this(-1, null, DefaultResultSize)
        {
        }

        public ArchiverSearchMessage(int id, QueryCriteria searchCriteria, int resultSize)
            : base(ArchiverRequestMessage.ArchiverRequestType.ArchiverSearch)
        {
            Id = id;
            SearchCriteria = searchCriteria;
            ResultCount = resultSize;
        }

        public ArchiverSearchMessage(int id, QueryCriteria searchCriteria)
            : this(id, searchCriteria, DefaultResultSize)
        {
        }

        /// <summary>
        /// Reads id, type and result_size in the order InternalSerialize writes them. Everything
        /// left over must begin with the criteria key.
        /// </summary>
        internal static ArchiverSearchMessage InternalDeserialize(string message, Version version)
        {
            var searchMsg = new ArchiverSearchMessage();

            var reader = new StringReader(message);

            searchMsg.Id = reader.GetInt32Value(MessageKeys.Id);

            var typeValue = reader.GetStringValue(MessageKeys.Type);
            // Enum.Parse here is case-sensitive and throws on a name that ArchiverSearchType does
            // not define.
            searchMsg.Type = (ArchiverSearchType)Enum.Parse(typeof(ArchiverSearchType), typeValue);

            searchMsg.ResultCount = reader.GetInt32Value(MessageKeys.ResultSize);

            var sCriteria = reader.ReadToEnd();
            if (!sCriteria.StartsWith(MessageKeys.Criteria))
            {
                throw new Exception("Invalid string.");
            }

            // For remaining text "criteria: <xml> \r\n", Substring(9) leaves " <xml> \r\n", and
            // Trim reduces it to "<xml>".
            var queryCriteria = sCriteria.Substring(MessageKeys.CriteriaKeyLength).Trim();
            searchMsg.SearchCriteria = QueryCriteria.Deserialize(queryCriteria, version);

            return searchMsg;
        }

        internal static string InternalSerialize(ArchiverSearchMessage searchMessage, Version version)
        {
            var sb = new StringBuilder();
            sb.AppendFormat("{0}: {1} \r\n", MessageKeys.Id, searchMessage.Id);
            sb.AppendFormat("{0}: {1} \r\n", MessageKeys.Type, searchMessage.Type);
            sb.AppendFormat("{0}: {1} \r\n", MessageKeys.ResultSize, searchMessage.ResultCount);
            // SearchCriteria must be set before serializing, since ToXml is called on it directly.
            // The parameterless constructor leaves it null.
            sb.AppendFormat("{0}: {1} \r\n", MessageKeys.Criteria, searchMessage.SearchCriteria.ToXml(version));
            return sb.ToString();
        }

        public override string ToString()
        {
            // For example "Event (id=5)".
            return string.Format("{0} ({1}={2})", Type, MessageKeys.Id, Id);
        }
    }

    /// <summary>
    /// Encapsulate data for an extended GUID search criteria and results.
    /// </summary>
    /// <typeparam name="T">ArchiverPersistenceData derivate.</typeparam>
    [DataContract]
    public class ArchiverSearchResultMessage<T> where T : ArchiverPersistenceData
    {
        #region MessageKeys

        /// <summary>
        /// Field keys for the result text. Serialize writes them in the order id, type,
        /// result_count, total_count, completed, results, and Deserialize reads them back in that
        /// same order.
        /// </summary>
        private static class MessageKeys
        {
            public const string Id = "id";
            public const string Results = "results";
            public const string ResultCount = "result_count";
            public const string TotalCount = "total_count";
            public const string Completed = "completed";

            // Length of key + ':' delimitor
            public static readonly int ResultsKeyLength = Results.Length + 1;

            public const string Type = "type";
        }

        #endregion MessageKeys

        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public bool IsComplete { get; set; }

        /// <summary>
        /// The number of results in this paged result message.
        /// </summary>
        [DataMember]
        public int ResultCount { get; set; }

        [DataMember]
        public IList<T> Results { get; set; }

        /// <summary>
        /// The total number of results for that extended Guid.
        /// </summary>
        [DataMember]
        public int TotalCount { get; set; }

        /// <summary>
        /// Gets the data type resulted by the search message
        /// </summary>
        public ArchiverSearchType Type
        {
            // Derives the search type from the generic argument. Event, Sequence and Source map to
            // their own values; every other T reports VideoFile.
            get
            {
                var resultDataType = GetType().GetGenericArguments().First();

                if (resultDataType == typeof(Event))
                {
                    return ArchiverSearchType.Event;
                }

                if (resultDataType == typeof(Sequence))
                {
                    return ArchiverSearchType.Sequence;
                }

                if (resultDataType == typeof(Source))
                {
                    return ArchiverSearchType.Source;
                }

                return ArchiverSearchType.VideoFile;
            }
        }

        #region Parsers

        public static ArchiverSearchResultMessage<T> Deserialize(string message, Version version)
        {
            var resultMsg = new ArchiverSearchResultMessage<T>();

            // A null version falls back to SCVersionBeforeNStream before the results payload is
            // parsed. Serialize does not apply this fallback.
            if (version == null)
            {
                version = ArchiverPersistenceData.SCVersionBeforeNStream;
            }

            var reader = new StringReader(message);
            resultMsg.Id = reader.GetInt32Value(MessageKeys.Id);
            // The type line is read so the reader moves on, but its value is discarded; Type comes
            // from T instead.
            reader.GetStringValue(MessageKeys.Type);
            resultMsg.ResultCount = reader.GetInt32Value(MessageKeys.ResultCount);
            resultMsg.TotalCount = reader.GetInt32Value(MessageKeys.TotalCount);
            resultMsg.IsComplete = reader.GetBooleanValue(MessageKeys.Completed);

            var resultsText = reader.ReadToEnd();
            if (!resultsText.StartsWith(MessageKeys.Results))
            {
                throw new Exception("Invalid string.");
            }

            // "results" has 7 characters, so the key plus colon is 8. Trim then strips the space
            // after the colon and the trailing " \r\n".
            resultsText = resultsText.Substring(MessageKeys.ResultsKeyLength).Trim();
            resultMsg.Results = ArchiverPersistenceData<T>.Deserialize(resultsText, version);

            return resultMsg;
        }

        public static string Serialize(ArchiverSearchResultMessage<T> resultMessage, Version version)
        {
            var sb = new StringBuilder();
            sb.AppendFormat("{0}: {1} \r\n", MessageKeys.Id, resultMessage.Id);
            sb.AppendFormat("{0}: {1} \r\n", MessageKeys.Type, resultMessage.Type);
            sb.AppendFormat("{0}: {1} \r\n", MessageKeys.ResultCount, resultMessage.ResultCount);
            sb.AppendFormat("{0}: {1} \r\n", MessageKeys.TotalCount, resultMessage.TotalCount);
            sb.AppendFormat("{0}: {1} \r\n", MessageKeys.Completed, resultMessage.IsComplete);
            // Results is handed to the payload serializer as is; an empty or null list is not
            // checked here.
            var resultsText = ArchiverPersistenceData<T>.Serialize(resultMessage.Results, version);
            sb.AppendFormat("{0}: {1} \r\n", MessageKeys.Results, resultsText);
            return sb.ToString();
        }

        public override string ToString()
        {
            // For example "Sequence (id=3 completed)", or "Sequence (id=3)" while more pages are
            // pending.
            return string.Format("{0} ({1}={2}{3})", Type, MessageKeys.Id, Id, IsComplete ? " completed" : string.Empty);
        }

        #endregion Parsers
    }
}
