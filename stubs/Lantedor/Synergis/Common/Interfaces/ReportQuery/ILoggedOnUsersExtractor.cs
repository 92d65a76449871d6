// Stand-in for the framework (the framework assembly is not here): gives the users that are logged on.
using System;
using System.Collections.Generic;
namespace Lantedor.Synergis.Common.Interfaces.ReportQuery
{
    public interface ILoggedOnUsersExtractor
    {
        List<Guid> LoggedOnEntities { get; }
    }
}
