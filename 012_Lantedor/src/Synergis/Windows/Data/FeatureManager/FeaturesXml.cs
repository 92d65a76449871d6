/*
 * Defines the XML form of per-feature availability. FeaturesXml is the FeaturesAvailability root,
 * with a Version attribute and a Features array of Feature elements, each holding IsAvailable and
 * Id. FeatureItem raises PropertyChanged whenever IsAvailable is set, so bound views update, and
 * it exposes Id as a string Key for IAuditableListItem. Both classes have parameterless
 * constructors that XmlSerializer uses, and their defaults decide what missing XML content turns
 * into.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Xml.Serialization;
using Lantedor.Serialization;
using Lantedor.Synergis.Common.Config.Define;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Synergis.Windows.Data.FeatureManager
{
    /// <summary>
    /// Represents a FeatureItem
    /// </summary>
    [Serializable]
    public sealed class FeatureItem : DependencyObject, INotifyPropertyChanged, IAuditableListItem
    {
        #region IsAvailable Property

        /// <summary>
        /// IsAvailable Property Name
        /// </summary>
        public const string IsAvailableProperty = "IsAvailable";
        
        /// <summary>
        /// Backing store for IsAvailable; the property setter is the only place that raises the
        /// change event.
        /// </summary>
        private bool m_isAvailable;

        /// <summary>
        /// Whether this feature is available or not
        /// </summary>
        [XmlElement(IsAvailableProperty)]
        public bool IsAvailable
        {
            get
            {
                return m_isAvailable;
            }
            set
            {
                m_isAvailable = value;
                // Raised on every set, even when the value has not changed.
                OnPropertyChanged(IsAvailableProperty);
            }
        }

        #endregion

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        [XmlElement("Id")]
        public Guid Id { get; set; }

        /// <summary>
        /// Gets the key of the item.
        /// </summary>
        [XmlIgnore]
        public string Key
        {
            get
            {
                // The key is derived from Id on each read and is marked XmlIgnore because Id is
                // already written as its own element.
                return Id.ToString();
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public FeatureItem()
        {
            Id = Guid.Empty;
            // Items default to available, so a Feature element without IsAvailable deserializes as
            // available.
            IsAvailable = true;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public FeatureItem(Guid id, bool isAvailable)
        {
            Id = id;
            IsAvailable = isAvailable;
        }

        /// <summary>
        /// INotifyPropertyChanged Implementation
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises an event specifying that a property has changed 
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            // Copying the delegate first keeps a handler removed between the check and the call
            // from causing a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
            {
                 handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }

    /// <summary>
    /// Represents the XML object that holds the features masked as available or not
    /// </summary>
    [Serializable]
    [XmlRoot("FeaturesAvailability")]
    public sealed class FeaturesXml : ISimpleXmlSerializable
    {
        /// <summary>
        /// Gets or sets the Id list.
        /// </summary>
        [XmlArray("Features")]
        [XmlArrayItem("Feature")]
        public List<FeatureItem> Features { get; set; }

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        [XmlAttribute("Version")]
        public string Version { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public FeaturesXml()
        {
            // The list is created up front so Features is not null after default construction, and
            // the deserializer adds items to it.
            Features = new List<FeatureItem>();
            // The running assembly version is stamped at construction; when XML is read, a Version
            // attribute in the XML replaces it.
            Version = Product.CurrentAssemblyVersion.ToString();
        }
    }
}
