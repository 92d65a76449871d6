// Stand-in for the SDK's actions (the framework assembly is not here): removes the protection of a read or a hit.
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables.Actions
{
    public class UnprotectLprEventAction : RoutableAction
    {
        public UnprotectLprEventAction()
            : base(ActionType.UnprotectReadAndHit)
        {
        }

        public Guid EventId { get; set; }

        public DateTime OriginalTimestamp { get; set; }

        public bool IsHit { get; set; }
    }
}
