/*
 * Holds one camera pan/tilt/zoom reading, with its coordinate type, user and application GUIDs, an
 * optional normalized-position string and an encoder id, and round-trips it through a single XML
 * element. Serialize writes every value as an attribute, and ToByteArray encodes that text as
 * UTF-16. The byte-array TryParse decodes with the same encoding and hands the text to the string
 * TryParse. That method checks each attribute in turn and returns false with a null result on the
 * first bad one; only the encoder id falls back to a default. Equals and GetHashCode use the same
 * set of fields, which leaves out UserAppGuid.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Linq;

namespace Lantedor.StreamManagement
{
    /// <summary>
    /// The <see cref="PtzCoordinates"/> class encapsulates a PTZ status of a PTZ camera.
    /// </summary>
    [DataContract]
    public class PtzCoordinates
    {
        #region Fields

        public const int InterleavedId = 1;
        private const string PanAttribute = "Pan";
        private const string PositionElement = "PtzCoordinates";
        private const string PositionTypeAttribute = "CoordinatesType";
        private const string EncoderIdAttribute = "EncoderId";
        private const string TiltAttribute = "Tilt";
        private const string UserGuidAttribute = "UserGuid";
        private const string UserAppGuidAttribute = "UserAppGuid";
        private const string ZoomAttribute = "Zoom";
        private const string XmlNormalizedPositionAttribute = "XmlNormalizedPosition";
        /// <summary>
        /// Cached so the parser can check names with Enum.IsDefined without calling typeof each
        /// time.
        /// </summary>
        private static readonly Type s_ptzPositionType = typeof(PtzCoordinatesType);
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PtzCoordinates"/> class.
        /// </summary>
        public PtzCoordinates(PtzCoordinatesType type, double pan, double tilt, double zoom, Guid userGuid, Guid userAppGuid, string xmlNormalizedPosition, Guid encoderId = default)
        {
            CoordinatesType = type;
            Pan = pan;
            Tilt = tilt;
            Zoom = zoom;
            UserGuid = userGuid;
            UserAppGuid = userAppGuid;
            XmlNormalizedPosition = xmlNormalizedPosition;
            EncoderId = encoderId;
        }

        #endregion

        #region Properties
        /// <summary>
        /// Gets the PTZ position reported by the device.
        /// </summary>
        [DataMember]
        public double Pan { get; private set; }

        /// <summary>
        /// Gets the PTZ position reported by the device.
        /// </summary>
        [DataMember]
        public PtzCoordinatesType CoordinatesType { get; private set; }

        /// <summary>
        /// Gets the encoder id.
        /// </summary>
        public Guid EncoderId { get; private set; }

        /// <summary>
        /// Gets the PTZ position reported by the device.
        /// </summary>
        [DataMember]
        public double Tilt { get; private set; }

        /// <summary>
        /// Gets the PTZ user GUID.
        /// </summary>
        [DataMember]
        public Guid UserGuid { get; private set; }

        /// <summary>
        /// Gets the PTZ user application GUID.
        /// </summary>
        [DataMember]
        public Guid UserAppGuid { get; private set; }

        /// <summary>
        /// Gets the PTZ position reported by the device.
        /// </summary>
        [DataMember]
        public double Zoom { get; private set; }

        /// <summary>
        /// Gets the normalized PTZ position reported by the device.
        /// </summary>
        [DataMember]
        public string XmlNormalizedPosition { get; private set; }
        #endregion

        #region Methods

        /// <summary>
        /// Parses the buffer into a numeric PtzCoordinates.
        /// </summary>
        public static bool TryParse(byte[] xmlPtzPositionData, int index, int size, out PtzCoordinates ptzCoordinates)
        {
            // Encoding.Unicode is UTF-16 little-endian, the same encoding ToByteArray uses, so
            // index and size count bytes, not characters.
            return TryParse(Encoding.Unicode.GetString(xmlPtzPositionData, index, size), out ptzCoordinates);
        }

        /// <summary>
        /// Parses the xml document into a PtzCoordinates.
        /// </summary>
        public static bool TryParse(string xmlPtzPosition, out PtzCoordinates ptzCoordinates)
        {
            ptzCoordinates = null;

            XDocument xml;

            try
            {
                // A null, empty or malformed string makes XDocument.Parse throw, and the catch
                // turns that into a false result.
                xml = XDocument.Parse(xmlPtzPosition);
            }
            catch (Exception)
            {
                return false;
            }

            // xml.Element only looks at the root, so the PtzCoordinates element must be the
            // document root; if it or its type attribute is missing, the null-conditional chain
            // yields null.
            var element = xml.Element(PositionElement);
            var positionType = element?.Attribute(PositionTypeAttribute);

            if (positionType == null)
            {
                return false;
            }

            string positionTypeText = positionType.Value.Trim();

            // IsDefined with a string accepts only an exact, case-sensitive member name. This
            // rejects numeric text such as "7", which Enum.TryParse alone would accept even when
            // no member has that value.
            if (positionTypeText.Length == 0 || !Enum.IsDefined(s_ptzPositionType, positionTypeText))
            {
                return false;
            }

            if (!Enum.TryParse(positionTypeText, out PtzCoordinatesType ptzPositionType))
            {
                return false;
            }

            var panAttribute = element.Attribute(PanAttribute);
            var tiltAttribute = element.Attribute(TiltAttribute);
            var zoomAttribute = element.Attribute(ZoomAttribute);

            // A missing attribute gives a null value, which fails TryParse. NumberStyles.Any with
            // the invariant culture also accepts group separators and signs, so "1,000.5" parses
            // as 1000.5.
            if (!double.TryParse(panAttribute?.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out double pan))
            {
                return false;
            }

            if (!double.TryParse(zoomAttribute?.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out double zoom))
            {
                return false;
            }

            if (!double.TryParse(tiltAttribute?.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out double tilt))
            {
                return false;
            }

            var userGuidAttribute = element.Attribute(UserGuidAttribute);
            var userAppGuidAttribute = element.Attribute(UserAppGuidAttribute);
            var encoderIdAttribute = element.Attribute(EncoderIdAttribute);
            var xmlNormalizedPositionAttribute = element.Attribute(XmlNormalizedPositionAttribute);

            byte[] userGuidBin;
            byte[] userAppGuidBin;
            string xmlNormalizedPosition;
            try
            {
                // A missing GUID attribute becomes an empty string, which decodes to no bytes and
                // then fails Guid.TryParse below. Both user GUIDs are therefore required, and
                // invalid base64 throws FormatException into the catch.
                userGuidBin = Convert.FromBase64String(userGuidAttribute?.Value ?? "");
                userAppGuidBin = Convert.FromBase64String(userAppGuidAttribute?.Value ?? "");
                // The normalized position is optional: an absent or empty attribute gives null,
                // and otherwise the base64 is decoded and read as UTF-8 text.
                xmlNormalizedPosition = string.IsNullOrEmpty(xmlNormalizedPositionAttribute?.Value) ? null : Encoding.UTF8.GetString(Convert.FromBase64String(xmlNormalizedPositionAttribute?.Value ?? ""));
            }
            catch (Exception)
            {
                return false;
            }

            // Each GUID travels as the base64 of its UTF-8 text form, the reverse of what
            // Serialize writes, so the bytes are turned back into text before parsing.
            if (!Guid.TryParse(Encoding.UTF8.GetString(userGuidBin), out Guid userGuid))
            {
                return false;
            }

            if (!Guid.TryParse(Encoding.UTF8.GetString(userAppGuidBin), out Guid userAppGuid))
            {
                return false;
            }

            // The encoder id is plain GUID text, not base64. If it is missing or unreadable it
            // becomes Guid.Empty instead of failing the parse.
            if (!Guid.TryParse(encoderIdAttribute?.Value, out Guid encoderId))
            {
                encoderId = Guid.Empty;
            }

            ptzCoordinates = new PtzCoordinates(ptzPositionType, pan, tilt, zoom, userGuid, userAppGuid, xmlNormalizedPosition, encoderId);
            return true;
        }

        /// <summary>
        /// Doubles are compared with Equals rather than ==, so two NaN pans count as equal.
        /// </summary>
        public bool Equals(PtzCoordinates other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            return other.Pan.Equals(Pan) &&
                   other.Tilt.Equals(Tilt) &&
                   other.Zoom.Equals(Zoom) &&
                   Equals(other.CoordinatesType, CoordinatesType) &&
                   other.UserGuid.Equals(UserGuid) &&
                   Equals(other.XmlNormalizedPosition, XmlNormalizedPosition) &&
                   other.EncoderId.Equals(EncoderId);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Requires the runtime type to be exactly PtzCoordinates, so an instance of a derived
            // type never equals a base instance here.
            if (obj.GetType() != typeof(PtzCoordinates)) return false;
            return Equals((PtzCoordinates)obj);
        }

        /// <summary>
        /// Combines the same fields Equals compares, so equal objects get equal hashes; unchecked
        /// lets the multiply by 397 wrap on overflow instead of throwing.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = Pan.GetHashCode();
                hashCode = (hashCode * 397) ^ Tilt.GetHashCode();
                hashCode = (hashCode * 397) ^ Zoom.GetHashCode();
                hashCode = (hashCode * 397) ^ CoordinatesType.GetHashCode();
                hashCode = (hashCode * 397) ^ UserGuid.GetHashCode();
                hashCode = (hashCode * 397) ^ (XmlNormalizedPosition?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ EncoderId.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// Returns the information.
        /// </summary>
        public override string ToString()
        {
            // The interpolation formats the doubles with the current culture, so unlike Serialize
            // the decimal separator can vary by machine.
            return $"{CoordinatesType} - Pan={Pan} Tilt={Tilt} Zoom={Zoom} {EncoderId}";
        }

        /// <summary>
        /// Serializes the PTZ coordinates.
        /// </summary>
        public string Serialize()
        {
            // The enum is written as its member name, which is the form the parser's IsDefined
            // check requires.
            var element = new XElement(PositionElement, new XAttribute(PositionTypeAttribute, CoordinatesType));

            // The invariant culture always writes '.' as the decimal separator, matching the
            // invariant parse in TryParse.
            element.Add(new XAttribute(PanAttribute, Pan.ToString(CultureInfo.InvariantCulture)));
            element.Add(new XAttribute(TiltAttribute, Tilt.ToString(CultureInfo.InvariantCulture)));
            element.Add(new XAttribute(ZoomAttribute, Zoom.ToString(CultureInfo.InvariantCulture)));

            var userGuidText = UserGuid.ToString();
            // Base64 of the GUID's UTF-8 text, which TryParse decodes back to text before
            // Guid.TryParse.
            element.Add(new XAttribute(UserGuidAttribute, Convert.ToBase64String(Encoding.UTF8.GetBytes(userGuidText))));
            var userAppGuidText = UserAppGuid.ToString();
            element.Add(new XAttribute(UserAppGuidAttribute, Convert.ToBase64String(Encoding.UTF8.GetBytes(userAppGuidText))));
            element.Add(new XAttribute(EncoderIdAttribute, EncoderId.ToString()));
            // A null position is omitted. An empty string is still written, but as an empty
            // attribute, and TryParse reads that back as null.
            if (XmlNormalizedPosition != null)
            {
                element.Add(new XAttribute(XmlNormalizedPositionAttribute, Convert.ToBase64String(Encoding.UTF8.GetBytes(XmlNormalizedPosition))));
            }

            return element.ToString();
        }

        /// <summary>
        /// Serializes the PTZ position.
        /// </summary>
        public byte[] ToByteArray()
        {
            return Encoding.Unicode.GetBytes(Serialize());
        }

        #endregion
    }
}
