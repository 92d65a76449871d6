/*
 * Holds the settings for adding a camera through the generic driver, as an XML record read and
 * written by XmlSerializer. Each Guid is hidden from the serializer with XmlIgnore, and a string
 * shadow property stands in for it, so the XML holds text and the code works with typed values.
 * XmlSerializer calls the parameterless constructor before it applies the elements it finds, so
 * any element missing from the XML keeps its constructor default. Elements with no matching
 * property are collected in Any rather than dropped.
 */
using System.Diagnostics.CodeAnalysis;
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using Lantedor.Serialization;

namespace Lantedor.Archiver.Common.CamFiles
{
    /// <summary>
    /// GenericPlusDriver AddUnit Xml config
    /// </summary>
    [XmlBackwardCompatibilityCheck]
    [XmlRoot("GenericPlusAddUnitXMLConfig")]
    public class GenericPlusAddUnitXMLConfig
    {
        #region Parameters needed by the driver

        /// <summary>
        /// Driver Guid that will be read in the driver's Initialize function
        /// </summary>
        [XmlIgnore]
        public Guid DriverGuid { get; set; }

        /// <summary>
        /// Driver guid serialized
        /// </summary>
        [XmlElement("DriverGuid")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string DriverGuidSerialize
        {
            // The "B" format writes the Guid as 32 hex digits in hyphenated groups inside braces,
            // so every serialized DriverGuid has the same shape.
            get
            {
                return DriverGuid.ToString("B");
            }

            set
            {
                // The Guid(string) constructor accepts several text layouts, braced or not, so
                // hand-edited XML without braces still loads. Malformed text raises
                // FormatException and a null raises ArgumentNullException, and XmlSerializer
                // reports either one as a failure to deserialize the whole record.
                DriverGuid = new Guid(value);
            }
        }

        /// <summary>
        /// Driver name that will be read in the driver's Initialize function
        /// </summary>
        [XmlElement("DriverName")]
        public string DriverName { get; set; }

        /// <summary>
        /// Name of the specific model of the camera
        /// </summary>
        [XmlElement("ModelName")]
        public string ModelName { get; set; }

        /// <summary>
        /// Name of the manufacturer
        /// </summary>
        [XmlElement("Manufacturer")]
        public string Manufacturer { get; set; }

        /// <summary>
        /// Unit's Guid in the Archiver
        /// </summary>
        [XmlIgnore]
        public Guid UnitGuid { get; set; }

        /// <summary>
        /// Unit guid serialized
        /// </summary>
        [XmlElement("UnitGuid")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string UnitGuidSerialize
        {
            get
            {
                // UnitGuid is written in the same braced "B" layout as DriverGuid, so both Guid
                // elements in one file look the same.
                return UnitGuid.ToString("B");
            }

            set
            {
                // The same parsing rules apply as for DriverGuid. Invalid text here fails the
                // whole deserialization and does not fall back to an empty Guid.
                UnitGuid = new Guid(value);
            }
        }

        /// <summary>
        /// Soap service uri
        /// </summary>
        [XmlElement("ServiceUri")]
        public string ServiceUri { get; set; }

        /// <summary>
        /// Number of dynamic encoders activated by camera
        /// </summary>
        [XmlElement("DynamicEncodersActivated")]
        public int DynamicEncodersActivated { get; set; }

        /// <summary>
        /// Codec mode
        /// </summary>
        [XmlElement("CodecMode")]
        public string CodecMode { get; set; }

        /// <summary>
        /// Camera supports HTTPS
        /// </summary>
        [XmlElement("SupportsHttps")]
        public bool SupportsHttps { get; set; }

        /// <summary>
        /// Guid scheme for streams
        /// </summary>
        [XmlElement("GuidScheme")]
        public string GuidScheme { get; set; }

        /// <summary>
        /// Control port to be used by the driver
        /// </summary>
        [XmlElement("ControlPort")]
        public int ControlPort { get; set; }
        
        /// <summary>
        /// Link to the corresponding SDK License
        /// </summary>
        [XmlElement("License")]
        public uint License { get; set; }

        #endregion

        #region Parameters based on the ones collected from the AddUnitWizard

        /// <summary>
        /// Name of the camera set by the user
        /// </summary>
        [XmlElement("UnitName")]
        public string UnitName { get; set; }

        /// <summary>
        /// Path to the FullUnitConfig
        /// </summary>
        [XmlElement("Path")]
        public string Path { get; set; }

        /// <summary>
        /// Xml uri
        /// </summary>
        [XmlElement("StreamUris")]
        public string StreamUris { get; set; }

        /// <summary>
        /// Device ID as per RStreamingServerEntity
        /// </summary>
        [XmlElement("LinkedDeviceId")]
        public string LinkedDeviceId { get; set; } 
        

        #endregion

        #region Other necessary parameters that the AddUnitWizard doesn't have

        /// <summary>
        /// Option to assume that the datetime injected in the driver and the datetime from the camera are synchronized.
        /// value = true: just pass the parameter to the crudable without conversion
        /// value = false convert local time into UTC time and vice versa
        /// </summary>
        [XmlElement("AssumeDatesAsLocal")]
        public bool AssumeDatesAsLocal { get; set; } 
		
		/// <summary>
        /// Option to support firmware upgrade
        /// </summary>
        [XmlElement("FirmwareUpgradeSupported")]
        public bool FirmwareUpgradeSupported { get; set; } 
        
        #endregion

        /// <summary>
        /// Codec (h264 or jpeg)
        /// </summary>
        [XmlElement("Codec")]
        public string Codec { get; set; }
        

        /// <summary>
        /// Is temperature alarm enabled
        /// </summary>
        [XmlElement("TempAlarmEnabled")]
        public bool IsTemperatureAlarmEnabled { get; set; }

        /// <summary>
        /// Temperature Alarm Threshold
        /// </summary>
        [XmlElement("TempAlarmThreshold")]
        public int TemperatureAlarmThreshold { get; set; }

        /// <summary>
        /// Needed to handle xml namespace
        /// </summary>
        [XmlAnyElement]
        public System.Xml.XmlElement[] Any { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public GenericPlusAddUnitXMLConfig()
        {
            // These defaults hold whenever an element is absent from the XML. Manufacturer and Any
            // are not set, so they stay null, and XmlSerializer writes no element for a null
            // reference. UnitGuid is also not set and keeps the default Guid value.
            DriverGuid = System.Guid.Empty;
            DriverName = String.Empty;
            ModelName = String.Empty;
            ServiceUri = String.Empty;
            // When a file has no DynamicEncodersActivated element, two dynamic encoders are
            // assumed.
            DynamicEncodersActivated = 2;
            CodecMode = String.Empty;
            SupportsHttps = false;
            // When a file has no ControlPort element, the driver gets 1024.
            ControlPort = 1024;
            // This is the License value used when the XML has no License element. The property is
            // uint, so the serialized text must be a non-negative decimal number.
            License = 0x16;
            UnitName = String.Empty;
            Path = String.Empty;
            StreamUris = String.Empty;
            LinkedDeviceId = String.Empty;
            AssumeDatesAsLocal = false;
			FirmwareUpgradeSupported = false;
            Codec = string.Empty;
            IsTemperatureAlarmEnabled = false;
            // By default the temperature alarm is off and its threshold is 60. A file that turns
            // the alarm on without a TempAlarmThreshold element gets this 60.
            TemperatureAlarmThreshold = 60;
        }
    }
}
