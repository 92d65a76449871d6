// Stand-in for the directory client (the directory server is not rebuilt here): the formatters of the audit trails,
// the concrete audit formatter classes of the assemblies loaded in the process, made once, the first time they are
// asked for.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Workflows;

namespace Lantedor.DirectoryServer
{
    public sealed class AuditTrailsManager : IAuditTrailsManager
    {
        readonly DirectoryClient m_client;
        List<IAuditFormatter> m_formatters;

        public AuditTrailsManager(DirectoryClient client)
        {
            m_client = client;
        }

        public IList<IAuditFormatter> AuditFormatters
        {
            get
            {
                if (m_formatters == null)
                {
                    m_formatters = new List<IAuditFormatter>();
                    foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
                    {
                        Type[] types;
                        try
                        {
                            types = assembly.GetTypes();
                        }
                        catch (ReflectionTypeLoadException ex)
                        {
                            types = ex.Types.Where(t => t != null).ToArray();
                        }
                        foreach (Type type in types.Where(t => t.IsClass && !t.IsAbstract && typeof(IAuditFormatter).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null))
                        {
                            var formatter = (IAuditFormatter)Activator.CreateInstance(type);
                            if (formatter is Lantedor.Platform.Audit.AuditFormatter proxyFormatter)
                            {
                                proxyFormatter.Proxy = m_client.Proxy;
                            }
                            m_formatters.Add(formatter);
                        }
                    }
                }
                return m_formatters;
            }
        }
    }
}
