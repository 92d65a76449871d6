/*
 * Formats the message for an object removed from a map, passing member first and group second to
 * resource 13142.
 */
using Lantedor.Directory.Proxy.Audit;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Platform.Maps.Audit
{
    public class AuditFormatterMapObjectRemoved : AuditFormatterEntityOwnership
    {
        protected override string GenerateMessage(string group, string member)
        {
            return string.Format(TLanguage.GetString(13142), member, group);
        }
    }
}
