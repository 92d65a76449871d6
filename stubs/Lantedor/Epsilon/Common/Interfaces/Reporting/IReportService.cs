// Stand-in for the client's report service contract (the host framework is not here; the workspace hands the service
// in): opens reports and tells whether the user may.
using System;

namespace Lantedor.Epsilon.Common.Interfaces.Reporting
{
    public interface IReportService
    {
        bool CreateReport(Guid reportId);

        bool HasPrivilege(Guid reportId);

        bool HasCustomSecurityClearance(Guid reportId);
    }
}
