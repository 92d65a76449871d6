// Stand-in for the framework's action catalogue (the framework assembly is not here): the action that sends an e-mail.
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Sentinel.Navigation.Actions
{
    public static class SendEmail
    {
        /// <summary>
        /// The type of the action.
        /// </summary>
        public static readonly ActionType StaticActionType = ActionType.SendEmail;
    }
}
