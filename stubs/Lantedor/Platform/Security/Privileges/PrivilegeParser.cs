// Stand-in for the platform's privilege definitions (the framework assembly is not here): reads the privileges that
// plug-ins define, from their privileges files:
//   <Privileges>
//     <Privilege Id="guid" Name="..." Type="Action" Parent="guid"/>   Type: Group, Administrative, Task or Action
//   </Privileges>
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Lantedor.Platform.Security.Privileges
{
    public static class PrivilegeParser
    {
        /// <summary>
        /// The privileges read so far, by id; null until a file was read.
        /// </summary>
        public static IDictionary<Guid, PrivilegeDefinition> AllPrivilegeDefinitions { get; private set; }

        /// <summary>
        /// Adds the privileges of a file (a missing file adds none); a privilege already read is replaced.
        /// </summary>
        public static void AppendCustomPrivileges(string path)
        {
            if (!System.IO.File.Exists(path))
            {
                return;
            }
            var definitions = new Dictionary<Guid, PrivilegeDefinition>(AllPrivilegeDefinitions ?? new Dictionary<Guid, PrivilegeDefinition>());
            foreach (XElement element in XDocument.Load(path).Root.Elements("Privilege"))
            {
                var definition = new PrivilegeDefinition(
                    (Guid)element.Attribute("Id"),
                    (string)element.Attribute("Name") ?? string.Empty,
                    (PrivilegeType)Enum.Parse(typeof(PrivilegeType), (string)element.Attribute("Type") ?? PrivilegeType.Action.ToString(), true),
                    (Guid?)element.Attribute("Parent") ?? Guid.Empty);
                definitions[definition.Id] = definition;
            }
            AllPrivilegeDefinitions = definitions;
        }
    }
}
