// Stand-in for the directory client's system configuration (the framework assembly is not here): one element of the
// system's configuration, an XML text of a given kind.
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public class SystemConfigData
    {
        /// <summary>
        /// An empty element (no kind, owner or id yet, and no data).
        /// </summary>
        public SystemConfigData()
            : this(default(SystemConfigurationType), Guid.Empty, Guid.Empty, string.Empty)
        {
        }

        public SystemConfigData(SystemConfigurationType type, Guid owner, Guid id, string data)
        {
            Type = type;
            Owner = owner;
            Id = id;
            Data = data;
        }

        public SystemConfigurationType Type { get; }

        public Guid Owner { get; }

        public Guid Id { get; }

        public string Data { get; set; }
    }
}
