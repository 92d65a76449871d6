// Stand-in for the SDK's action catalogue (the framework assembly is not here): the string key and icon that name an
// action type, and the routed action of a type. The string table is not here, so the key is the action type itself.
using System;
using Lantedor.Sentinel.Common.Enumerations.Images;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables.Actions
{
    public static class ActionBuilder
    {
        public static Enum GetName(ActionType actionType)
        {
            return actionType;
        }

        /// <summary>
        /// The icon of an action type: the one its EnumerationAttribute gives, else the generic action icon.
        /// </summary>
        public static SmallImage GetIcon(ActionType actionType)
        {
            EnumerationAttribute attribute = actionType.GetEnumerationAttribute();
            return attribute != null && attribute.SmallImage != SmallImage.None ? attribute.SmallImage : SmallImage.Action;
        }

        /// <summary>
        /// A new routed action of the type.
        /// </summary>
        public static RoutableAction Build(ActionType actionType)
        {
            switch (actionType)
            {
                case ActionType.DeletePatrollerHit:
                    return new DeleteLprHitAction();
                case ActionType.ProtectReadAndHit:
                    return new ProtectLprEventAction();
                case ActionType.UnprotectReadAndHit:
                    return new UnprotectLprEventAction();
                case ActionType.ModifyMlpiRead:
                    return new ModifyMlpiReadAction();
                case ActionType.AddViolation:
                    return new EnforceInLotViolationAction();
                case ActionType.DeleteEntities:
                    return new DeleteEntitiesAction();
                default:
                    return new RoutableAction(actionType);
            }
        }
    }
}
