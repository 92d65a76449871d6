/*
 * Finds the map engine and map options types in the engine assemblies once, then creates engines
 * and answers questions about map providers. Create picks the discovered type whose
 * MappingTypeAttribute matches the requested type and feeds it options stored in the workspace.
 * The provider lookups deserialize the MapManagement entry of the system configuration on every
 * call, so each call reflects the stored settings at that moment. The license checks gate only the
 * Esri provider, and ConfigureMapEngine passes its stored ArcGIS license to an Esri engine.
 * Excluded providers come from an XML file in the machine application data folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Lantedor.Mapping.Interface;
using Lantedor.Reflection;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.XmlBusinessObject;
using Lantedor.Synergis.Common.XmlBusinessObjects.ExternalSystem;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Windows.Data.Diagnostics;
using Lantedor.Workspace;
using Lantedor.Workspace.Options;
using Guids = Lantedor.Synergis.Common.Guids;
using Define = Lantedor.Synergis.Common.Config.Define;
using EpsilonWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace Lantedor.Platform.Windows.Controls.Maps
{
    /// <summary>
    /// Map helper class
    /// </summary>
    public class MappingHelper
    {
        #region Static fields/properties
        /// <summary>
        /// Created on the first access to Instance. Because the constructor scans the engine
        /// assemblies, that first access pays the cost of the scan.
        /// </summary>
        private static MappingHelper s_instance;

        /// <summary>
        /// Gets the mapping helper singleton instance
        /// </summary>
        public static MappingHelper Instance => s_instance ?? (s_instance = new MappingHelper());

        /// <summary>
        /// File name of the excluded map providers.
        /// </summary>
        public static readonly string Filename = "ExcludedMapProviders.xml";

        /// <summary>
        /// Unique identifier for the Be Nomad provider.
        /// </summary>
        public static readonly Guid BeNomadProviderId = new Guid("{aef66392-87a1-4f8b-a281-ab12691fb8ee}");

        /// <summary>
        /// Unique identifier for the ESRI provider.
        /// </summary>
        public static readonly Guid EsriProviderId = new Guid("{2F3A8F7A-51F4-4558-970F-0521687B661E}");

        #endregion

        #region fields

        /// <summary>
        /// Filled only by the constructor. The order of the types here decides which type wins when
        /// Create and FindMappingType scan for the first match.
        /// </summary>
        private readonly IList<Type> m_mapEngineTypes = new List<Type>();
        private readonly IList<Type> m_mapOptionsTypes = new List<Type>();

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="MappingHelper"/> class.
        /// </summary>
        private MappingHelper()
        {
            // The Contains checks keep each type only once, even if the assembly scan reports the
            // same type more than once.
            foreach (Type type in AssemblyHelper.GetTypes("Lantedor.Mapping.Engine.*.dll", typeof(IMapEngine)))
            {
                if (!m_mapEngineTypes.Contains(type))
                    m_mapEngineTypes.Add(type);
            }
            foreach (Type type in AssemblyHelper.GetTypes("Lantedor.Mapping.Engine.*.dll", typeof(IMapOptions)))
            {
                if (!m_mapOptionsTypes.Contains(type))
                    m_mapOptionsTypes.Add(type);
            }
        }

        #region properties

        /// <summary>
        /// Return the list of availaible map engine types.
        /// </summary>
        public IList<Type> MapEngineTypes
        {
            // Returns the same list instance that Create and FindMappingType scan, so a change
            // made through this property changes which engines they can find.
            get { return m_mapEngineTypes; }
        }

        /// <summary>
        /// Gets the map options.
        /// </summary>
        public IList<Type> MapOptions
        {
            get { return m_mapOptionsTypes; }
        }

        #endregion   
     
        #region methods
        /// <summary>
        /// If the file is missing, the result is an empty list. If the file exists, it must hold a
        /// List&lt;Guid&gt; in XmlSerializer format, and any read or deserialize error reaches the
        /// caller.
        /// </summary>
        public static List<Guid> RetrieveExcludedProviders()
        {
            string excludedMapProviderPath = GetFilePath(Filename);
            List<Guid> excludedProviders = new List<Guid>();
            XmlSerializer serializer = new XmlSerializer(typeof(List<Guid>));
            if (File.Exists(excludedMapProviderPath))
            {
                using (FileStream fs = File.Open(excludedMapProviderPath, FileMode.Open, FileAccess.Read))
                using (XmlReader reader = XmlReader.Create(fs))
                {
                    excludedProviders = (List<Guid>)serializer.Deserialize(reader);
                }
            }
            return excludedProviders;
        }

        /// <summary>
        /// Only the Esri provider needs a license: any other id returns true. EsriProviderId
        /// returns true only when both feature ids are available. Both features are queried every
        /// time, whatever the id.
        /// </summary>
        public bool IsLicenseAvailable(Guid mapEngineId)
        {
            bool arcGisDesktopBasic = FeatureAvailabilityManager.Instance.IsAvailable(new[] { "F2F08CAC-A74A-4BBD-8BEC-8804CE99039E" });
            bool arcGisDesktopLicense = FeatureAvailabilityManager.Instance.IsAvailable(new[] { "A518242D-8164-44DD-A1DC-D26BB2F23D29" });
            return mapEngineId != EsriProviderId || (arcGisDesktopLicense && arcGisDesktopBasic);
        }

        /// <summary>
        /// Same rule as the Guid overload, keyed by MappingType. MappingType.Esri needs both
        /// features, and every other type passes.
        /// </summary>
        public bool IsLicenseAvailable(MappingType mapType)
        {
            bool arcGisDesktopBasic = FeatureAvailabilityManager.Instance.IsAvailable(new[] { "F2F08CAC-A74A-4BBD-8BEC-8804CE99039E" });
            bool arcGisDesktopLicense = FeatureAvailabilityManager.Instance.IsAvailable(new[] { "A518242D-8164-44DD-A1DC-D26BB2F23D29" });
            return mapType != MappingType.Esri || (arcGisDesktopLicense && arcGisDesktopBasic);
        }

        /// <summary>
        /// Create a mapping engine of a specified mapping type using the workspace storage information.
        /// </summary>
        /// <param name="workspace">Workspace from which the data will be retrieved</param>
        /// <returns>A MapEngine object</returns>
        public IMapEngine Create(IWorkspace workspace, Guid providerId)
        {
            // An id that no discovered engine declares resolves to MappingType.Unknown. Create
            // then matches only a type whose attribute says Unknown, and otherwise returns null.
            MappingType mappingType = FindMappingType(providerId);
            return Create(workspace, mappingType);
        }

        /// <summary>
        /// Create a mapping engine of a specified mapping type using the workspace storage information.
        /// </summary>
        /// <param name="workspace">Workspace from which the data will be retrieved</param>
        /// <param name="mappingType">the mapping engine to create return type</param>
        /// <returns>A MapEngine object</returns>
        public IMapEngine Create(IWorkspace workspace, MappingType mappingType)
        {
            Guard.ArgumentNotNull(workspace, "workspace");

            IMapEngine mapEngine = null;
            // Only types that carry exactly one MappingTypeAttribute are considered. Types with
            // none or with several are skipped, even if one of them would match.
            foreach (Type type in m_mapEngineTypes)
            {
                MappingTypeAttribute[] attributes = (MappingTypeAttribute[])type.GetCustomAttributes(typeof(MappingTypeAttribute), false);
                if (attributes.Length == 1 && attributes[0].Type == mappingType)
                {
                    try
                    {
                        mapEngine = Activator.CreateInstance(type) as IMapEngine;
                        IMapEngineOptions options = mapEngine as IMapEngineOptions;

                        if (options != null)
                        {
                            // Saved engine options live as a byte array under "MapEngineOptions"
                            // in the "Visuals" options extension. If the extension or the value is
                            // missing, the engine keeps its defaults.
                            IOptionsExtension workspaceOptions = workspace.Options["Visuals"];
                            if (workspaceOptions != null)
                            {
                                byte[] binaryOptions = (byte[])((IDependencyPropertyContainer)workspaceOptions)["MapEngineOptions"];
                                if (binaryOptions != null)
                                {
                                    options.LoadOptions(binaryOptions);
                                }
                            }
                        }

                        // The loop stops after the first matching type that gets through creation
                        // and option loading. If an exception is thrown, it is traced and the loop
                        // goes on to later matching types.
                        break;
                    }
                    catch (Exception exception)
                    {
                        ApplicationDiagnostic.Trace("Unable to build the desired mapping engine", exception);
                    }
                }
            }
            // Null when no discovered type matches mappingType.
            return mapEngine;
        }
        /// <summary>
        /// Returns the first provider flagged IsDefault. If none is flagged, or no providers are
        /// configured, the result is Guid.Empty.
        /// </summary>
        public Guid GetDefaultProviderId(IDatastoreProxy proxy)
        {
            string xmlStr = proxy.EntityManager.SystemConfiguration.GetSystemConfigElement(SystemConfigurationType.MapManagement, Guids.SystemConfiguration);
            var mapManagement = XmlMapManagement.Deserialize(xmlStr);
            if (mapManagement.MapProviders.Any())
            {
                var defaultProvider = mapManagement.MapProviders.FirstOrDefault(p => p.IsDefault);
                if (defaultProvider != null)
                {
                    return defaultProvider.ProviderId;
                }
            }
            return Guid.Empty;
        }

        /// <summary>
        /// When several providers share a mapping type, the first one in the configured order wins.
        /// The result is null when none match.
        /// </summary>
        public XmlMapProviderConfiguration GetProviderByMappingType(IDatastoreProxy proxy, MappingType mappingType)
        {
            string xmlStr = proxy.EntityManager.SystemConfiguration.GetSystemConfigElement(SystemConfigurationType.MapManagement, Guids.SystemConfiguration);
            var mapManagement = XmlMapManagement.Deserialize(xmlStr);
            if (mapManagement.MapProviders.Any())
            {
                var provider = mapManagement.MapProviders.FirstOrDefault(p => p.MappingType == mappingType);
                if (provider != null)
                {
                    return provider;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first configured provider with this id, or null if there is none.
        /// </summary>
        public XmlMapProviderConfiguration GetProviderById(IDatastoreProxy proxy, Guid providerId)
        {
            string xmlStr = proxy.EntityManager.SystemConfiguration.GetSystemConfigElement(SystemConfigurationType.MapManagement, Guids.SystemConfiguration);
            var mapManagement = XmlMapManagement.Deserialize(xmlStr);
            if (mapManagement.MapProviders.Any())
            {
                var provider = mapManagement.MapProviders.FirstOrDefault(p => p.ProviderId == providerId);
                if (provider != null)
                {
                    return provider;
                }
            }
            return null;
        }

        /// <summary>
        /// Get the provider name based on the ProviderId.
        /// </summary>
        /// <returns>The Name of the provider, or empty string if it can't be found.</returns>
        public string GetProviderName(IDatastoreProxy proxy, Guid providerId)
        {
            // Empty string means that no configured provider has this id.
            string xmlStr = proxy.EntityManager.SystemConfiguration.GetSystemConfigElement(SystemConfigurationType.MapManagement, Guids.SystemConfiguration);
            var mapManagement = XmlMapManagement.Deserialize(xmlStr);
            if (mapManagement.MapProviders.Any())
            {
                var provider = mapManagement.MapProviders.FirstOrDefault(p => p.ProviderId == providerId);
                if (provider != null)
                {   
                    return provider.Name;
                }
            }
            return string.Empty;
        }
        
        /// <summary>
        /// Gets the map engine identifier.
        /// </summary>
        /// <param name="mapEngine">The map engine.</param>
        public static Guid GetMappingIdentifier(IMapEngine mapEngine)
        {
            // Reads the attribute from the engine's runtime type. A null engine, or a type without
            // the attribute, gives Guid.Empty.
            MappingTypeAttribute mappingTypeAttribute = GetMappingTypeAttribute(mapEngine);
            if (mappingTypeAttribute != null)
                return mappingTypeAttribute.Id;

            return Guid.Empty;
        }

        /// <summary>
        /// Gets the mapping type from a map engine.
        /// </summary>
        /// <param name="mapEngine">The map engine.</param>
        public static MappingType GetMappingType(IMapEngine mapEngine)
        {
            MappingTypeAttribute mappingTypeAttribute = GetMappingTypeAttribute(mapEngine);
            if (mappingTypeAttribute != null)
            {
                return mappingTypeAttribute.Type;
            }
            // The enum value with underlying value zero is returned here. FindMappingType, in
            // contrast, returns MappingType.Unknown when nothing matches.
            return 0;
        }

        /// <summary>
        /// Finds the mapping type of the map engine with the given provider identifier.
        /// </summary>
        /// <param name="providerId">The provider identifier.</param>
        public MappingType FindMappingType(Guid providerId)
        {
            // Unlike Create, this method accepts a type with several attributes and looks only at
            // the first one. The first type whose attribute Id equals providerId decides the
            // result.
            foreach (var type in m_mapEngineTypes)
            {
                var attributes = type.GetCustomAttributes(typeof(MappingTypeAttribute), false);

                if (attributes.Length > 0)
                {
                    MappingTypeAttribute attribute = (MappingTypeAttribute)attributes[0];
                    if (attribute.Id == providerId)
                    {
                        return attribute.Type;
                    }
                }

            }
            return MappingType.Unknown;
        }

        /// <summary>
        /// Helper method to retrieve a map provider's client Id.
        /// </summary>
        /// <param name="workspace"></param>
        /// <param name="providerId"></param>
        public static string GetMapProviderClientId(IWorkspace workspace, Guid providerId)
        {
            // The loop returns the LicenseKey of the first provider with a matching id. When no
            // settings exist or no provider matches, the result is the empty string.
            string providerClientId = string.Empty;
            XmlMapManagement mapManagement = GetMapManagementSettings(workspace);

            if (mapManagement != null)
            {
                //Retrieve the settings from the Map providers
                foreach (XmlMapProviderConfiguration provider in mapManagement.MapProviders.Where(provider => provider.ProviderId == providerId))
                {
                    return provider.LicenseKey;
                }
            }

            return providerClientId;
        }

        /// <summary>
        /// Helper method to retrieve the map management settings
        /// </summary>
        /// <param name="workspace">IWorkspace</param>
        /// <returns>XmlMapManagement settings, null if it could not be found</returns>
        public static XmlMapManagement GetMapManagementSettings(IWorkspace workspace)
        {
            XmlMapManagement mapManagement = null;

            // A null workspace gives a null result. Any non-null workspace must implement the
            // Epsilon workspace interface, because a direct cast throws InvalidCastException where
            // an 'as' would return null.
            EpsilonWorkspace epsilonWorkspace = (EpsilonWorkspace)workspace;
            if(epsilonWorkspace != null)
            {
                IBOSystemConfiguration boSystemConfiguration = epsilonWorkspace.Proxy.EntityManager.SystemConfiguration;
                if(boSystemConfiguration != null)
                {
                    string xmlStr = boSystemConfiguration.GetSystemConfigElement(SystemConfigurationType.MapManagement, Guids.SystemConfiguration);
                    mapManagement = XmlMapManagement.Deserialize(xmlStr);
                }
            }

            return mapManagement;
        }

        /// <summary>
        /// Helper method to configure an Esri mapEngine with the license information related to its entry in the MapManagement settings.
        /// </summary>
        /// <param name="proxy">IDatastoreProxy</param>
        /// <param name="mapEngine">IMapEngine</param>
        public static void ConfigureMapEngine(IDatastoreProxy proxy, IMapEngine mapEngine)
        {
            // Is the mapEngine Esri?
            IEsriEngine esriEngine = mapEngine as IEsriEngine;
            if (esriEngine != null)
            {
                try
                {
                    // Get the ArcGIS license from the system configuration
                    IBOSystemConfiguration config = proxy.EntityManager.SystemConfiguration;
                    // Engines that are not Esri engines are left untouched. For an Esri engine,
                    // any exception from reading the configuration or from Initialize is caught
                    // and not reported, and the method returns normally.
                    string xmlStr = config.GetSystemConfigElement(SystemConfigurationType.MapManagement, Guids.SystemConfiguration);
                    XmlMapManagement mapManagement = XmlMapManagement.Deserialize(xmlStr);

                    // Get the XmlMapProviderConfiguration from MapManagement
                    XmlMapProviderConfiguration esriProviderConfig = mapManagement.MapProviders.FirstOrDefault(m => m.MappingType == MappingType.Esri);

                    // The stored ArcGIS license is used only when the configuration has an Esri
                    // provider entry that carries one. Otherwise the engine is initialized with
                    // null.
                    if (esriProviderConfig != null && esriProviderConfig.ArcGISLicense != null)
                    {
                        // Set the license data in the object for use by the EsriEngine.
                        Mapping.Interface.EsriLicense esriLicense = new Mapping.Interface.EsriLicense();
                        // Copies the client id, license code and license parameters from the
                        // stored configuration into the engine's license object.
                        esriLicense.ClientId = esriProviderConfig.ArcGISLicense.ClientId;
                        esriLicense.LicenseCode = esriProviderConfig.ArcGISLicense.LicenseCode;
                        esriLicense.LicenseParameters = esriProviderConfig.ArcGISLicense.LicenseParameters;

                        // Initialize the object so it will be configured with desired license, versus loaded from local settings file.
                        esriEngine.Initialize(esriLicense);
                    }
                    else
                    {
                        esriEngine.Initialize(null);
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        
        /// <summary>
        /// Gets the mapping type attribute.
        /// </summary>
        /// <param name="mapEngine">The map engine.</param>
        private static MappingTypeAttribute GetMappingTypeAttribute(IMapEngine mapEngine)
        {
            MappingTypeAttribute mappingTypeAttribute = null;
            if (mapEngine != null)
            {
                Type mapEngineType = mapEngine.GetType();
                // Passing inherit false means that attributes declared only on a base class are
                // not seen. When several are present, the first one returned is used.
                var customAttributes = mapEngineType.GetCustomAttributes(typeof(MappingTypeAttribute), false);
                if (customAttributes.Length > 0)
                {
                    mappingTypeAttribute = (MappingTypeAttribute)customAttributes[0];
                }
            }
            return mappingTypeAttribute;
        }

        /// <summary>
        /// Places the file in the product's machine-wide application data folder, so every user on
        /// the machine shares one excluded-providers list.
        /// </summary>
        private static string GetFilePath(string fileName)
        {
            // Compose filename
            return Path.Combine(Define.Product.MachineApplicationData, fileName);
        }
        #endregion
    }
}
