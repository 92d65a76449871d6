/*
 * Defines the serialized settings of an intrusion detection server. Each extension's settings are
 * held as raw XML text and looked up by extension id. Timing periods are kept as TimeSpan but
 * written as tick counts. Log retention is stored in days, and a physical address is stored as
 * text and parsed when read. The constructor fills in defaults, and Deserialize rebuilds the
 * object from an XML string.
 */
using Lantedor.Sentinel.Common.XmlBusinessObjects;
using System;
using System.Collections.ObjectModel;
using System.Net.NetworkInformation;
using System.Security.Permissions;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.IntrusionDetection
{
    /// <summary>
    /// Holds the settings of one extension.
    /// </summary>
    [XmlRoot()]
    public class ExtensionSettings
    {
        [XmlAttribute]
        public Guid ExtensionId { get; set; }

        [XmlElement]
        public String Setting { get; set; }

        [XmlIgnore]
        public XElement XSetting
        {
            get
            {
                // Null or empty text yields null instead of letting XElement.Parse throw;
                // non-empty text that is not well-formed XML still throws XmlException.
                if (String.IsNullOrEmpty(Setting))
                    return null;
                // Each get parses anew, so edits to the returned element are not kept unless it is
                // assigned back.
                return XElement.Parse(Setting);
            }
            set
            {
                Setting = value == null ? null : value.ToString();
            }
        }
    }

    public class ExtensionSettingsCollection : Collection<ExtensionSettings>
    {
        public ExtensionSettings this[Guid extensionId]
        {
            get
            {
                // Linear search that returns the first entry whose ExtensionId matches, or null
                // when none does; later duplicates are never returned.
                foreach (var setting in Items)
                {
                    if (setting.ExtensionId == extensionId)
                        return setting;
                }
                return null;
            }
        }
    }

    /// <summary>
    /// Defines the xml file of a <b>Server</b> entity.
    /// </summary>
    [XmlRoot()]
    [Serializable()]
    public class IntrusionDetectionXml : XmlBusinessObjectBase
    {
        /// <summary>
        /// Defaults applied by the constructor.
        /// </summary>
        private readonly TimeSpan DefaultGracePeriod = TimeSpan.FromMinutes(15);
        private readonly TimeSpan DefaultOfflineAlarmPeriod = TimeSpan.FromHours(72);
        private readonly TimeSpan DefaultReconnectionPeriod = TimeSpan.FromMinutes(1);
        private readonly TimeSpan DefaultRetentionPeriod = TimeSpan.FromDays(90);
        
        [XmlArray()]
        [XmlArrayItem(typeof(ExtensionSettings))]
        public ExtensionSettingsCollection ExtensionsSettings { get; set; }

        [XmlIgnore()]
        public TimeSpan GracePeriod { get; set; }

        /// <summary>
        /// GracePeriod is written as a count of 100-nanosecond ticks, so the 15-minute default
        /// becomes 9000000000.
        /// </summary>
        [XmlElement("GracePeriod")]
        public long GracePeriodTick
        {
            get
            {
                return GracePeriod.Ticks;
            }
            set
            {
                GracePeriod = new TimeSpan(value);
            }
        }

        [XmlElement()]
        public bool KeepHistory { get; set; }

        [XmlElement("LogRetention")]
        public int LogRetentionDays { get; set; }

        [XmlIgnore()]
        public TimeSpan OfflineAlarmPeriod { get; set; }

        [XmlElement("OfflineAlarmPeriod")]
        public long OfflineAlarmPeriodTick
        {
            get
            {
                return OfflineAlarmPeriod.Ticks;
            }
            set
            {
                OfflineAlarmPeriod = new TimeSpan(value);
            }
        }

        [XmlIgnore()]
        public PhysicalAddress PhysicalAddress
        {
            get
            {
                // Missing or malformed text gives PhysicalAddress.None rather than an exception.
                // There is no setter, so the address changes only through PhysicalAddressString.
                if (String.IsNullOrEmpty(PhysicalAddressString))
                    return PhysicalAddress.None;
                try
                {
                    return PhysicalAddress.Parse(PhysicalAddressString);
                }
                catch (FormatException)
                {
                    return PhysicalAddress.None;
                }
            }
        }

        [XmlElement("PhysicalAddress")]
        public String PhysicalAddressString { get; set; }

        [XmlIgnore()]
        public TimeSpan ReconnectionDelay { get; set; }

        [XmlElement("ReconnectionDelay")]
        public long ReconnectionDelayTicks
        {
            get
            {
                return ReconnectionDelay.Ticks;
            }
            set
            {
                // The one-minute default is 600000000 ticks; FromTicks gives the same value as the
                // TimeSpan constructor used by the other tick properties.
                ReconnectionDelay = TimeSpan.FromTicks(value);
            }
        }

        public IntrusionDetectionXml()
            : base(typeof(IntrusionDetectionXml))
        {
            // Created here so ExtensionsSettings is never null on a freshly constructed instance.
            ExtensionsSettings = new ExtensionSettingsCollection();
            GracePeriod = DefaultGracePeriod;
            OfflineAlarmPeriod = DefaultOfflineAlarmPeriod;
            // TotalDays of the 90-day period is 90.0, which the cast turns into 90.
            LogRetentionDays = (int)DefaultRetentionPeriod.TotalDays;
            ReconnectionDelay = DefaultReconnectionPeriod;
        }

        #region Methods

        /// <summary>
        /// Returns null if the base deserializer's result is not an IntrusionDetectionXml.
        /// </summary>
        public static new IntrusionDetectionXml Deserialize(string xml)
        {
            return Deserialize(xml, typeof(IntrusionDetectionXml)) as IntrusionDetectionXml;
        }

        #endregion
    }
}
