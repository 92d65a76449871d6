/*
 * Holds the result of a network capture, a numeric status code and a dump file value, read from
 * XML whose root is CaptureStatus. Deserialize builds an instance from XML text. The detail
 * properties then rebuild each value as its own XML element string.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Lantedor.Archiver.Common.EventArgs
{
    [XmlRoot("CaptureStatus")]
    [DataContract(IsReference = false)]
    public class NetworkTraceResultXml
    {
        /// <summary>
        /// These tag strings wrap single values into element text, and they match the element names
        /// used by the serialized properties.
        /// </summary>
        private const string DumpFileBeginSeparator = "<DumpFile>";
        private const string DumpFileEndSeparator = "</DumpFile>";
        private const string StatusCodeBeginSeparator = "<StatusCode>";
        private const string StatusCodeEndSeparator = "</StatusCode>";

        [XmlElement("StatusCode")]
        [DataMember]
        [EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public int StatusCode { get; set; }

        [XmlElement("DumpFile")]
        [DataMember]
        [EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public string DumpFile { get; set; }

        /// <summary>
        /// XmlIgnore keeps this computed text out of the serialized XML, so only the raw DumpFile
        /// element is written.
        /// </summary>
        [XmlIgnore]
        public string DumpFileDetail
        {
            // Returns the current DumpFile between the tags. A null DumpFile gives just
            // "<DumpFile></DumpFile>", because concatenating null adds nothing.
            get { return DetailsDumpFile(this.DumpFile); }
        }

        [XmlIgnore]
        public string StatusCodeDetail
        {
            // A StatusCode of 3 gives "<StatusCode>3</StatusCode>".
            get { return DetailsStatusCode(Convert.ToString(this.StatusCode)); }
        }

        /// <summary>
        /// When XmlSerializer reads the XML, it stores child elements it does not recognise here,
        /// and writes them back when serializing.
        /// </summary>
        [XmlAnyElement]
        public System.Xml.XmlElement[] Compatibility { get; set; }

        public static NetworkTraceResultXml Deserialize(string s)
        {
            // The returned object is cast to this type, so a result of any other type throws
            // InvalidCastException.
            return (NetworkTraceResultXml) Lantedor.Sentinel.Common.XmlBusinessObjects.XmlBusinessObjectBase.Deserialize(s, typeof(NetworkTraceResultXml), false);
        }

        public string DetailsDumpFile(string result)
        {
            return DumpFileBeginSeparator + this.DumpFile + DumpFileEndSeparator;
        }

        public string DetailsStatusCode(string result)
        {
            return StatusCodeBeginSeparator + this.StatusCode + StatusCodeEndSeparator;
        }
    }
}
