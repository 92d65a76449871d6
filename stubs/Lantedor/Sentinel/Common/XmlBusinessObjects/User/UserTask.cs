// Stand-in for the directory's user record (the framework assembly is not here): a private task, kept in the user's layouts.
using System;
using System.Xml.Serialization;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Sentinel.Common.XmlBusinessObjects.User
{
    public class UserTask : IUserTask
    {
        [XmlAttribute("Guid")]
        public Guid Guid { get; set; }

        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("TaskType")]
        public Guid TaskType { get; set; }

        [XmlAttribute("TaskSubType")]
        public Guid TaskSubType { get; set; }

        [XmlElement("Context")]
        public string Context { get; set; }

        /// <summary>
        /// The logical id of a task that the directory holds as an entity; null for a private task.
        /// </summary>
        [XmlIgnore]
        public int? LogicalId { get; set; }

        /// <summary>
        /// A new private task with a new guid.
        /// </summary>
        public static UserTask Create(string name, Guid taskType, Guid taskSubType, string context)
        {
            return new UserTask { Guid = Guid.NewGuid(), Name = name, TaskType = taskType, TaskSubType = taskSubType, Context = context };
        }
    }
}
