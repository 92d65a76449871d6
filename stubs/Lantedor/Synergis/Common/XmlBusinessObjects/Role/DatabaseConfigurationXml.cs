// Stand-in for the role business objects (the framework assembly is not here): a role's database as part of its XML configuration.
using System;
using System.Xml.Serialization;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.Role
{
    public class DatabaseConfigurationXml : IDatabaseConfiguration
    {
        [XmlElement("Instance")]
        public string DatabaseInstance { get; set; }

        [XmlElement("Name")]
        public string DatabaseName { get; set; }

        public DatabaseConfigurationXml Clone()
        {
            return new DatabaseConfigurationXml { DatabaseInstance = DatabaseInstance, DatabaseName = DatabaseName };
        }

        /// <summary>
        /// Same instance and database; names are compared without regard to case, as the database server does.
        /// </summary>
        public bool Equals(IDatabaseConfiguration other)
        {
            return other != null && string.Equals(DatabaseInstance, other.DatabaseInstance, StringComparison.OrdinalIgnoreCase)
                && string.Equals(DatabaseName, other.DatabaseName, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as IDatabaseConfiguration);
        }

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(DatabaseInstance ?? string.Empty) ^ StringComparer.OrdinalIgnoreCase.GetHashCode(DatabaseName ?? string.Empty);
        }
    }
}
