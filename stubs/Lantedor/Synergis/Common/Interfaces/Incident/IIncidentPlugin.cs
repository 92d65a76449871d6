// Stand-in for the SDK's incident contract (the framework assembly is not here; the modules of the workspace hand the
// plug-ins in as components): a plug-in that attaches its own data (video, documents...) to incidents through a view.
namespace Lantedor.Synergis.Common.Interfaces.Incident
{
    public interface IIncidentPlugin
    {
        /// <summary>
        /// The type under which the plug-in's data is attached to an incident.
        /// </summary>
        string IncidentDataType { get; }

        IncidentType SupportedIncidentType { get; }

        IIncidentPluginView CreateView();
    }
}
