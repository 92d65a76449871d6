// Stand-in for the directory's user record (the framework assembly is not here): the layouts a user entity keeps in its
// XML layouts, among them the private tasks, read and written with XmlSerializer.
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Lantedor.Sentinel.Common.XmlBusinessObjects.User
{
    [XmlRoot("UserLayouts")]
    public class UserLayouts
    {
        static readonly XmlSerializer s_serializer = new XmlSerializer(typeof(UserLayouts));

        [XmlArray("PrivateTasks")]
        [XmlArrayItem("Task")]
        public List<UserTask> PrivateTasks { get; set; } = new List<UserTask>();

        /// <summary>
        /// Reads the layouts; empty data gives empty layouts.
        /// </summary>
        public static UserLayouts Deserialize(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
            {
                return new UserLayouts();
            }
            using (var reader = new StringReader(xml))
            {
                return (UserLayouts)s_serializer.Deserialize(reader);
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
