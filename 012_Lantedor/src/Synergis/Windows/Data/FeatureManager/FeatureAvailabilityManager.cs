using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Interfaces.License;
using Lantedor.Synergis.Common.Config.Define;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Synergis.Windows.Data.FeatureManager
{
    /// <summary>
    /// Tells which features the client may show. A feature is available only under the licence of the system the
    /// workspace is connected to, and only when the user has not turned it off in the features file
    /// (<see cref="FeaturesXml"/>, saved in the product's data folder).
    /// </summary>
    public sealed class FeatureAvailabilityManager
    {
        #region Constants

        /// <summary>
        /// The name of the features file in the product's data folder.
        /// </summary>
        public const string FeaturesFileName = "FeaturesAvailability.xml";

        /// <summary>
        /// The name of the licensed package of the compact edition.
        /// </summary>
        private const string CompactPackage = "Compact";

        #endregion

        #region Fields

        private static readonly FeatureAvailabilityManager s_instance = new FeatureAvailabilityManager();

        private readonly object m_lock = new object();

        private IWorkspace m_workspace;

        private FeaturesXml m_features = new FeaturesXml();

        private ITLicenseInfo m_license;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the manager of this process.
        /// </summary>
        public static FeatureAvailabilityManager Instance
        {
            get { return s_instance; }
        }

        /// <summary>
        /// Gets whether the system runs under a licence of the compact edition.
        /// </summary>
        public static bool IsSecurityCenterCompact
        {
            get
            {
                ITLicenseInfo license = s_instance.License;
                return license != null && license.szPackageName != null &&
                       license.szPackageName.IndexOf(CompactPackage, StringComparison.OrdinalIgnoreCase) >= 0;
            }
        }

        /// <summary>
        /// Gets whether the user's choices are saved in the features file of this machine.
        /// </summary>
        public bool IsLocalSave { get; private set; }

        /// <summary>
        /// Gets the path of the features file.
        /// </summary>
        public string FeaturesFile
        {
            get { return Path.Combine(Product.MachineApplicationData, FeaturesFileName); }
        }

        /// <summary>
        /// Gets the licence of the system the workspace is connected to, or null.
        /// </summary>
        private ITLicenseInfo License
        {
            get
            {
                IBOSystemConfiguration configuration = m_workspace?.Proxy?.EntityManager?.SystemConfiguration;
                return configuration != null ? configuration.License : m_license;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Initializes the manager for a workspace: the licence is read from the workspace's system and the user's
        /// choices from the features file.
        /// </summary>
        public void Initialize(IWorkspace workspace)
        {
            m_workspace = workspace;
            Load();
        }

        /// <summary>
        /// Initializes the manager for a licence read elsewhere (no workspace): the user's choices are read from the
        /// features file.
        /// </summary>
        public void Initialize(ITLicenseInfo license)
        {
            m_workspace = null;
            m_license = license;
            Load();
        }

        /// <summary>
        /// Tells why a feature is or is not available.
        /// </summary>
        public FeatureAvailabilityEnum GetAvailability(Guid feature)
        {
            if (License == null)
            {
                return FeatureAvailabilityEnum.BlockLicense;
            }
            lock (m_lock)
            {
                FeatureItem item = m_features.Features.FirstOrDefault(f => f.Id == feature);
                return item != null && !item.IsAvailable ? FeatureAvailabilityEnum.UserDisabled : FeatureAvailabilityEnum.Available;
            }
        }

        /// <summary>
        /// Gets whether a feature is available.
        /// </summary>
        public bool IsAvailable(Guid feature)
        {
            return GetAvailability(feature) == FeatureAvailabilityEnum.Available;
        }

        /// <summary>
        /// Gets whether a feature, given by its id as a GUID string, is available; an id that is not a GUID names no
        /// feature and is not available.
        /// </summary>
        public bool IsAvailable(string feature)
        {
            Guid id;
            return Guid.TryParse(feature, out id) && IsAvailable(id);
        }

        /// <summary>
        /// Gets whether all the features are available; no feature at all needs no licence.
        /// </summary>
        public bool IsAvailable(IEnumerable<string> features)
        {
            return features == null || features.All(IsAvailable);
        }

        /// <summary>
        /// Gets whether a type is available (see <see cref="FeatureAvailabilityAttribute"/>).
        /// </summary>
        public bool IsAvailable(Type type)
        {
            return type.IsAvailable();
        }

        /// <summary>
        /// Gets whether an enumeration value is available (see <see cref="FeatureAvailabilityAttribute"/>).
        /// </summary>
        public bool IsAvailable(Enum value)
        {
            return value.IsAvailable();
        }

        /// <summary>
        /// Turns a feature on or off for the user; <see cref="Save"/> keeps the choice.
        /// </summary>
        public void ChangeAvailability(Guid feature, bool isAvailable)
        {
            lock (m_lock)
            {
                FeatureItem item = m_features.Features.FirstOrDefault(f => f.Id == feature);
                if (item == null)
                {
                    m_features.Features.Add(new FeatureItem(feature, isAvailable));
                }
                else
                {
                    item.IsAvailable = isAvailable;
                }
            }
        }

        /// <summary>
        /// Saves the user's choices in the features file.
        /// </summary>
        public void Save()
        {
            lock (m_lock)
            {
                var serializer = new XmlSerializer(typeof(FeaturesXml));
                using (var stream = new StreamWriter(FeaturesFile))
                {
                    serializer.Serialize(stream, m_features);
                }
                IsLocalSave = true;
            }
        }

        #endregion

        #region Private Methods

        private void Load()
        {
            lock (m_lock)
            {
                m_features = new FeaturesXml();
                IsLocalSave = false;
                string path = FeaturesFile;
                if (File.Exists(path))
                {
                    var serializer = new XmlSerializer(typeof(FeaturesXml));
                    using (var stream = File.OpenRead(path))
                    {
                        m_features = (FeaturesXml)serializer.Deserialize(stream);
                    }
                    IsLocalSave = true;
                }
            }
        }

        #endregion
    }
}
