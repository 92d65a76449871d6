// Stand-in for the directory client's custom event (the framework assembly is not here): an event type that the
// system's administrators defined, with its id and name.
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface ICustomEvent
    {
        int EventID { get; }

        string EventName { get; }

        /// <summary>The entity type that raises the custom event.</summary>
        Lantedor.Synergis.Common.Enumerations.EntityType SupportedEntityType { get; }
    }
}
