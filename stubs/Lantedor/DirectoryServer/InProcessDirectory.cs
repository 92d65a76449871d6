// Stand-in for the directory server (a server that commands other machines; not rebuilt here): an in-process
// directory over an XML data file, behind the client types that the code calls (the SDK's Engine, the datastore
// proxy, the query classes). The file is the one LANTEDOR_DIRECTORY names, else directory.xml beside the program:
//   <directory user="admin" password="...">
//     <entity type="Camera" guid="..." name="..." logicalId="1" state="Running" anyOther="...">
//       <member guid="..."/>
//     </entity>
//   </directory>
// A logon is accepted only for the file's user and password; queries filter its entities; actions change their
// state and raise the matching events. Other elements of the file (report data, ...) are read by the stand-ins that need them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Lantedor.DirectoryServer
{
    public sealed class InProcessDirectory
    {
        public const string PathVariable = "LANTEDOR_DIRECTORY";

        static InProcessDirectory s_default;

        readonly Dictionary<Guid, DirectoryEntity> m_entities = new Dictionary<Guid, DirectoryEntity>();

        public InProcessDirectory(XDocument document)
        {
            Document = document;
            XElement root = document.Root;
            User = (string)root.Attribute("user");
            Password = (string)root.Attribute("password") ?? string.Empty;
            foreach (XElement element in root.Elements("entity"))
            {
                var entity = new DirectoryEntity(element);
                m_entities[entity.Guid] = entity;
            }
        }

        /// <summary>
        /// The directory of this process, read from its data file the first time it is asked for.
        /// </summary>
        public static InProcessDirectory Default
        {
            get
            {
                if (s_default == null)
                {
                    string path = Environment.GetEnvironmentVariable(PathVariable);
                    if (string.IsNullOrEmpty(path))
                    {
                        path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "directory.xml");
                    }
                    s_default = new InProcessDirectory(XDocument.Load(path));
                }
                return s_default;
            }
            set { s_default = value; }
        }

        public XDocument Document { get; }

        public string User { get; }

        public string Password { get; private set; }

        public IEnumerable<DirectoryEntity> Entities => m_entities.Values;

        /// <summary>
        /// Raised when an entity's state changes or an event is raised on it: (entity, event type name).
        /// </summary>
        public event Action<DirectoryEntity, string> EventRaised;

        public bool IsValidLogon(string user, string password)
        {
            return User != null && string.Equals(User, user, StringComparison.OrdinalIgnoreCase) && Password == (password ?? string.Empty);
        }

        /// <summary>
        /// Changes the password of the directory's user; false (and no change) unless the old password is the user's.
        /// </summary>
        public bool ChangePassword(string user, string oldPassword, string newPassword)
        {
            if (!IsValidLogon(user, oldPassword))
            {
                return false;
            }
            Password = newPassword ?? string.Empty;
            Document.Root.SetAttributeValue("password", Password);
            return true;
        }

        public DirectoryEntity Find(Guid guid)
        {
            m_entities.TryGetValue(guid, out DirectoryEntity entity);
            return entity;
        }

        public IEnumerable<DirectoryEntity> OfType(string type)
        {
            return m_entities.Values.Where(e => string.Equals(e.Type, type, StringComparison.OrdinalIgnoreCase));
        }

        public DirectoryEntity Add(DirectoryEntity entity)
        {
            m_entities[entity.Guid] = entity;
            return entity;
        }

        public bool Remove(Guid guid)
        {
            return m_entities.Remove(guid);
        }

        /// <summary>
        /// Sets an entity's state and raises the event that tells of it.
        /// </summary>
        public void SetState(Guid guid, string state, string eventType)
        {
            DirectoryEntity entity = Find(guid);
            if (entity == null)
            {
                throw new ArgumentException("Unknown entity " + guid, nameof(guid));
            }
            entity.State = state;
            RaiseEvent(entity, eventType);
        }

        public void RaiseEvent(DirectoryEntity entity, string eventType)
        {
            EventRaised?.Invoke(entity, eventType);
        }
    }
}
