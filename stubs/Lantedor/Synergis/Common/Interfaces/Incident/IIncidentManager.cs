// Stand-in for the directory client's incident manager contract (the framework assembly is not here): makes, saves and
// finds the incidents of the directory.
using System;

namespace Lantedor.Synergis.Common.Interfaces.Incident
{
    public interface IIncidentManager
    {
        /// <summary>
        /// A new incident, not saved yet; null with the error when none can be made.
        /// </summary>
        IIncident CreateNewIncident(out SystemError error);

        /// <summary>
        /// Saves the incident in the directory; the error, or null.
        /// </summary>
        void SaveIncident(IIncident incident, out SystemError error);

        /// <summary>
        /// The saved incident with this id, or null.
        /// </summary>
        IIncident GetIncident(Guid incident);
    }
}
