// Stand-in for the SDK's actions (the framework assembly is not here): deletes a hit from the LPR unit that raised it.
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables.Actions
{
    public class DeleteLprHitAction : RoutableAction
    {
        public DeleteLprHitAction()
            : base(ActionType.DeletePatrollerHit)
        {
        }

        public Guid HitId { get; set; }

        public DateTime OriginalTimestamp { get; set; }
    }
}
