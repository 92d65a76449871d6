// Stand-in for the SDK's incident contract (the framework assembly is not here): the kind of incident an incident
// plug-in is meant for (None: any kind).
namespace Lantedor.Synergis.Common.Interfaces.Incident
{
    public enum IncidentType
    {
        None
    }
}
