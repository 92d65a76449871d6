// Stand-in for the directory's user record (the framework assembly is not here): the settings a user entity keeps in its
// XML data, read and written with XmlSerializer.
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Lantedor.Sentinel.Common.XmlBusinessObjects.User.Dto;

namespace Lantedor.Sentinel.Common.XmlBusinessObjects.User
{
    [XmlRoot("User")]
    public class User
    {
        static readonly XmlSerializer s_serializer = new XmlSerializer(typeof(User));

        public List<TaskFieldsPreference> TasksFieldsPreference { get; set; } = new List<TaskFieldsPreference>();

        /// <summary>
        /// Reads a user record; empty data gives an empty record.
        /// </summary>
        public static User Deserialize(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
            {
                return new User();
            }
            using (var reader = new StringReader(xml))
            {
                return (User)s_serializer.Deserialize(reader);
            }
        }

        public string Serialize()
        {
            using (var writer = new StringWriter())
            {
                s_serializer.Serialize(writer, this);
                return writer.ToString();
            }
        }
    }
}
