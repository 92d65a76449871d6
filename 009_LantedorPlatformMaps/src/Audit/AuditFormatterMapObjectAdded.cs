/*
 * Formats the message for an object added to a map, passing member first and group second to
 * resource 13141.
 */
using Lantedor.Directory.Proxy.Audit;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Platform.Maps.Audit
{
    public class AuditFormatterMapObjectAdded : AuditFormatterEntityOwnership
    {
        protected override string GenerateMessage(string group, string member)
        {
            return string.Format(TLanguage.GetString(13141), member, group);
        }
    }
}
