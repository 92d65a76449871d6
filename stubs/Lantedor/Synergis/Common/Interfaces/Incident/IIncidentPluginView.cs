// Stand-in for the SDK's incident contract (the framework assembly is not here): the view in which an incident plug-in
// edits the data it attaches to the incident that the incident dialog edits.
using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.Incident
{
    public interface IIncidentPluginView : IDisposable
    {
        string DisplayName { get; }

        /// <summary>
        /// The order of the view among the views the dialog shows (the lowest first).
        /// </summary>
        int DisplayPriority { get; set; }

        string IncidentDataType { get; }

        List<IncidentDataEntry> IncidentData { get; set; }

        string IncidentName { get; set; }

        string IncidentDescription { get; set; }

        DateTime IncidentTime { get; set; }

        /// <summary>
        /// The entities the view's data refers to.
        /// </summary>
        IList<Guid> References { get; set; }

        bool IsDataEmpty { get; }

        bool CanExport { get; }

        /// <summary>
        /// Whether the data must be protected (kept from deletion) once the incident is saved.
        /// </summary>
        bool ShouldProtect { get; }

        event EventHandler ReferencesChange;

        event EventHandler IncidentDataChanged;

        /// <summary>
        /// Exports the view's data; false when the export failed.
        /// </summary>
        bool Export();

        void Protect();
    }
}
