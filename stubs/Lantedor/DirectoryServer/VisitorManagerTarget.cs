// Stand-in for the directory client (the directory server is not rebuilt here): the visitor manager. The visitors that
// are not entities of the directory are the <visitor guid="..." name="..."/> elements of its data file.
using System;
using System.Linq;
using System.Xml.Linq;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.DirectoryServer
{
    public sealed class VisitorManagerTarget
    {
        readonly DirectoryClient m_client;

        public VisitorManagerTarget(DirectoryClient client)
        {
            m_client = client;
        }

        public IVisitorInfo GetVisitor(Guid visitorGuid)
        {
            XElement visitor = m_client.Directory.Document.Root.Elements("visitor").FirstOrDefault(e => (Guid?)e.Attribute("guid") == visitorGuid);
            return visitor == null ? null : MemberDispatchProxy.Create<IVisitorInfo>(new ElementTarget(visitor));
        }
    }
}
