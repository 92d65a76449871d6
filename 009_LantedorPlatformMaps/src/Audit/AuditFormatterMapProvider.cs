/*
 * Records a change of the system's map provider by turning the old and new provider ids into names
 * at the time of the change, then formats those names into a message. GetAuditData looks each id
 * up in the map-management section of the system configuration through GetProviderList; Translate
 * uses the stored names directly, without any lookup.
 */
using Lantedor.Platform.Audit;
using Lantedor.Platform.Windows.Data.Audit;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.XmlBusinessObjects.ExternalSystem;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.Platform.Maps.Audit
{
    public class AuditFormatterMapProvider : WorkspaceAuditFormatter
    {
        public override IEnumerable<AuditData> GetAuditData(AuditDataStorage auditDataStorage, AuditAttribute auditAttribute)
        {
            // OldValue and NewValue must be boxed Guids; any other type makes these unboxing casts
            // throw.
            Guid oldProviderId = (Guid)auditDataStorage.OldValue;
            Guid newProviderId = (Guid)auditDataStorage.NewValue;
            XmlMapProviderConfiguration oldMapProvider = null;
            XmlMapProviderConfiguration newMapProvider = null;
            XmlMapProviderConfiguration oldMatch = GetProviderList().FirstOrDefault((XmlMapProviderConfiguration x) => x.ProviderId == oldProviderId);
            // An empty id or an id with no configured provider leaves the provider null, so its
            // name falls back to resource 570.
            if (oldProviderId != Guid.Empty && oldMatch != null)
            {
                oldMapProvider = oldMatch;
            }
            XmlMapProviderConfiguration newMatch = GetProviderList().FirstOrDefault((XmlMapProviderConfiguration x) => x.ProviderId == newProviderId);
            if (newProviderId != Guid.Empty && newMatch != null)
            {
                newMapProvider = newMatch;
            }
            string oldMapName = (oldMapProvider == null) ? TLanguage.GetString(570) : oldMapProvider.Name;
            string newMapName = (newMapProvider == null) ? TLanguage.GetString(570) : newMapProvider.Name;
            // Names are stored rather than ids, so the message still reads correctly after a
            // provider is removed from the configuration.
            AuditData auditData = new AuditData(auditDataStorage.EntityId, auditDataStorage.PropertyId, oldMapName, newMapName);
            yield return auditData;
        }

        public override AuditDataDisplay Translate(AuditData auditData, AuditAttribute auditAttribute)
        {
            AuditDataDisplay auditDataDisplay = new AuditDataDisplay(auditData.EntityId, auditData.PropertyId);
            auditDataDisplay.Message = string.Format(TLanguage.GetString(13157), auditData.OldValue, auditData.NewValue);
            return auditDataDisplay;
        }

        /// <summary>
        /// Reads and deserializes the map-management configuration on every call. A missing
        /// workspace, proxy, configuration, element or deserialized result gives an empty list, so
        /// both lookups find nothing and use the default name.
        /// </summary>
        private IEnumerable<XmlMapProviderConfiguration> GetProviderList()
        {
            IBOSystemConfiguration systemConfiguration = null;
            if (base.Workspace?.Proxy != null)
            {
                systemConfiguration = base.Workspace.Proxy.EntityManager.SystemConfiguration;
            }
            if (systemConfiguration != null)
            {
                string systemConfigElement = systemConfiguration.GetSystemConfigElement(SystemConfigurationType.MapManagement, Lantedor.Synergis.Common.Guids.SystemConfiguration);
                if (systemConfigElement != null)
                {
                    XmlMapManagement xmlMapManagement = XmlMapManagement.Deserialize(systemConfigElement);
                    if (xmlMapManagement != null)
                    {
                        return xmlMapManagement.MapProviders;
                    }
                }
            }
            return new List<XmlMapProviderConfiguration>();
        }
    }
}
