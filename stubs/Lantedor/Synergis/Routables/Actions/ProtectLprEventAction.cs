// Stand-in for the SDK's actions (the framework assembly is not here): protects a read or a hit from deletion until a time.
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables.Actions
{
    public class ProtectLprEventAction : RoutableAction
    {
        public ProtectLprEventAction()
            : base(ActionType.ProtectReadAndHit)
        {
        }

        public Guid EventId { get; set; }

        public DateTime OriginalTimestamp { get; set; }

        public bool IsHit { get; set; }

        public DateTime ProtectionExpiration { get; set; }
    }
}
