// Stand-in for the directory client's audit trails (the framework assembly is not here): the formatters that turn the
// changes of entities into audit records and messages.
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Workflows
{
    public interface IAuditTrailsManager
    {
        IList<IAuditFormatter> AuditFormatters { get; }
    }
}
