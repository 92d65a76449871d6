// Stand-in for the directory client (the directory server is not rebuilt here): what a server of the directory answers
// about itself. Its mail (SMTP) server is configured when its entity names one (attribute smtpServer).
using System;
using System.Threading.Tasks;

namespace Lantedor.DirectoryServer
{
    public sealed class ServerInformationServiceTarget
    {
        readonly DirectoryEntity m_server;

        public ServerInformationServiceTarget(DirectoryEntity server)
        {
            m_server = server;
        }

        public Task<bool> IsSmtpServerConfigured()
        {
            return Task.FromResult(!string.IsNullOrWhiteSpace(m_server["smtpServer"]));
        }
    }
}
