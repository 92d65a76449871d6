// Stand-in for the framework's action catalogue (the framework assembly is not here): the action that exports a
// report (and sends it by e-mail).
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Sentinel.Navigation.Actions
{
    public static class ExportReport
    {
        /// <summary>
        /// The type of the action.
        /// </summary>
        public static readonly ActionType StaticActionType = ActionType.ExportReport;
    }
}
