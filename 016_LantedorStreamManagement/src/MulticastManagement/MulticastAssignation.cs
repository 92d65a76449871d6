using Lantedor.Net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace Lantedor.StreamManagement.MulticastManagement
{
    /// <summary>
    /// Multicast assignation to use when starting a new as
    /// </summary>
    public class MulticastAssignation
    {
        private const string AssignationElementName = "MulticastAssignation";
        private const string MulticastEndPointElementName = "MulticastEndPoint";
        private const string RootElementName = "MulticastAssignations";
        private const string SourceIdElementName = "SourceId";
        private const string StreamIdElementName = "StreamId";
        private const string MediatypeIdElementName = "MediaTypeId";

        /// <summary>
        /// Specified multicast endpoint
        /// </summary>
        public IPEndPoint MulticastEndPoint
        {
            get; set;
        }

        /// <summary>
        /// Source Id
        /// </summary>
        public Guid SourceId
        {
            get; set;
        }

        /// <summary>
        /// Stream Id
        /// </summary>
        public Guid StreamId
        {
            get; set;
        }

        /// <summary>
        /// Media Type (Audio/Video)
        /// </summary>
        public Guid MediaTypeId
        {
            get; set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MulticastAssignation"/> class.
        /// </summary>
        public MulticastAssignation()
            : this(Guid.Empty, Guid.Empty, Guid.Empty)
        {
        }

        /// <summary>
        /// Creates a multicastAssignation
        /// </summary>
        /// <param name="sourceId">Source Id.</param>
        /// <param name="streamId">Stream id.</param>
        /// <param name="mediaTypeId">Media type.</param>
        /// <param name="multicastEndPoint">The multicast end point.</param>
        public MulticastAssignation(Guid sourceId, Guid streamId, Guid mediaTypeId, IPEndPoint multicastEndPoint)
        {
            SourceId = sourceId;
            StreamId = streamId;
            MediaTypeId = mediaTypeId;
            MulticastEndPoint = multicastEndPoint;
        }

        /// <summary>
        /// Creates a multicastAssignation with endpoint address ANY
        /// </summary>
        /// <param name="sourceId">Source Id.</param>
        /// <param name="streamId">Stream id.</param>
        /// <param name="mediaTypeId">Media type.</param>
        public MulticastAssignation(Guid sourceId, Guid streamId, Guid mediaTypeId) : this(sourceId, streamId, mediaTypeId, new IPEndPoint(IPAddress.Any, 0))
        {
        }

        /// <summary>
        /// Builds a collection of multicast assignments from an XML document
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        /// <exception cref="System.FormatException">
        /// Multicast assignation does not contain an SourceId
        /// or
        /// Multicast assignation does not contain an StreamId
        /// or
        /// Multicast assignation does not contain an MediaTypeId
        /// or
        /// Multicast assignation does not contain an MulticastEndPoint
        /// </exception>
        public static IList<MulticastAssignation> FromXml(string xml)
        {
            var multicastAssignations = new List<MulticastAssignation>();

            if (string.IsNullOrEmpty(xml))
            {
                return multicastAssignations;
            }

            var multicastAssignationsRoots = from multicastAssignation in XDocument.Parse(xml).Descendants(AssignationElementName)
                select multicastAssignation;

            foreach (var multicastAssignationsRoot in multicastAssignationsRoots)
            {
                var sourceIdElement = multicastAssignationsRoot.Element(SourceIdElementName);
                if (sourceIdElement == null)
                {
                    throw new FormatException("Multicast assignation does not contain an " + SourceIdElementName);
                }

                var streamIdElement = multicastAssignationsRoot.Element(StreamIdElementName);
                if (streamIdElement == null)
                {
                    throw new FormatException("Multicast assignation does not contain an " + StreamIdElementName);
                }

                var mediatypeIdElement = multicastAssignationsRoot.Element(MediatypeIdElementName);
                if (mediatypeIdElement == null)
                {
                    throw new FormatException("Multicast assignation does not contain an " + MediatypeIdElementName);
                }

                var multicastEndPointElement = multicastAssignationsRoot.Element(MulticastEndPointElementName);
                if (multicastEndPointElement == null)
                {
                    throw new FormatException("Multicast assignation does not contain an " + MulticastEndPointElementName);
                }

                var multicastAssignation = new MulticastAssignation()
                {
                    SourceId = new Guid(sourceIdElement.Value),
                    StreamId = new Guid(streamIdElement.Value),
                    MediaTypeId = new Guid(mediatypeIdElement.Value),
                    MulticastEndPoint = IpEndPointHelpers.Parse(multicastEndPointElement.Value)
                };

                multicastAssignations.Add(multicastAssignation);
            }

            return multicastAssignations;
        }

        /// <summary>
        /// Converts a collection of MulticastAssignation to XML.
        /// </summary>
        /// <param name="multicastAssignations">The assignations.</param>
        public static string ToXml(IEnumerable<MulticastAssignation> multicastAssignations)
        {
            var rootAssignation = new XElement(RootElementName);

            foreach (var multicastAssignation in multicastAssignations)
            {
                rootAssignation.Add(new XElement(AssignationElementName,
                        new XElement(SourceIdElementName, multicastAssignation.SourceId),
                        new XElement(StreamIdElementName, multicastAssignation.StreamId),
                        new XElement(MediatypeIdElementName, multicastAssignation.MediaTypeId),
                        new XElement(MulticastEndPointElementName, multicastAssignation.MulticastEndPoint)
                    ));
            }

            var document = new XDocument(rootAssignation);
            return document.ToString();
        }

        /// <summary>
        /// Format the assignation as a readable string
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}/{1}/{2} ({3})", SourceId, StreamId, MediaTypeId, MulticastEndPoint);
        }
    }
}
