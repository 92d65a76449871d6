// Stand-in for the framework (the framework assembly is not here): an action that the directory routes to its recipients.
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;
namespace Lantedor.Synergis.Routables.Actions
{
    public class RoutableAction
    {
        public RoutableAction(ActionType actionType)
        {
            ActionType = actionType;
            RecipientEntityTypes = new EntityTypeCollection();
            DestinationApplications = new List<Guid>();
        }

        /// <summary>
        /// The applications (roles' servers) the action is routed to.
        /// </summary>
        public List<Guid> DestinationApplications { get; }

        /// <summary>
        /// Whether the directory itself carries the action out.
        /// </summary>
        public virtual bool HandleByServer => false;

        /// <summary>
        /// Whether the client that sends the action carries it out.
        /// </summary>
        public bool HandledByClient { get; set; }

        public ActionType ActionType { get; }

        /// <summary>
        /// The entity the action is sent to.
        /// </summary>
        public Guid Recipient { get; set; }

        /// <summary>
        /// The external system (role) that carries the action out for its recipient, or Guid.Empty.
        /// </summary>
        public Guid ExternalSystem { get; set; }

        /// <summary>
        /// The entity types that may receive the action.
        /// </summary>
        public EntityTypeCollection RecipientEntityTypes { get; }

        /// <summary>
        /// Whether the recipient may be the entity that raised the event the action answers.
        /// </summary>
        public virtual bool IsWildcardSupported => false;

        /// <summary>
        /// The event that the action answers.
        /// </summary>
        public Lantedor.Synergis.Routables.Events.Event SourceEvent { get; set; }

        /// <summary>
        /// The schedule during which the action runs.
        /// </summary>
        public Guid Schedule { get; set; }

        /// <summary>
        /// The string key that names the action (its type).
        /// </summary>
        public Enum ActionName => ActionType;

        /// <summary>
        /// The entities the action is sent to.
        /// </summary>
        public virtual IList<Guid> AllRecipients => Recipient == Guid.Empty ? new List<Guid>() : new List<Guid> { Recipient };

        public Lantedor.Sentinel.Common.Enumerations.Images.SmallImage Icon => Lantedor.Sentinel.Common.Enumerations.Images.SmallImage.Action;
    }
}
