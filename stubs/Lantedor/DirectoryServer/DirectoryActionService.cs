// Stand-in for the client's action service (the host hands it in; the directory server is not rebuilt here): sends the
// actions that the client launches to the in-process directory, which carries out the LPR ones (see LprActions).
using Lantedor.Sentinel.Common.Interfaces.Services;
using Lantedor.Synergis.Routables.Actions;

namespace Lantedor.DirectoryServer
{
    public sealed class DirectoryActionService : IActionService
    {
        readonly InProcessDirectory m_directory;

        public DirectoryActionService(InProcessDirectory directory)
        {
            m_directory = directory;
        }

        public void LaunchAction(RoutableAction action)
        {
            LprActions.Apply(m_directory, action);
        }

        /// <summary>
        /// Every action type but the None marker, whatever the usage: the in-process directory carries out or routes all
        /// of them.
        /// </summary>
        public System.Collections.Generic.IEnumerable<Lantedor.Synergis.Common.Enumerations.ActionType> GetActionTypes(Lantedor.Synergis.Common.Enumerations.ActionUsage actionUsage)
        {
            foreach (Lantedor.Synergis.Common.Enumerations.ActionType actionType in System.Enum.GetValues(typeof(Lantedor.Synergis.Common.Enumerations.ActionType)))
            {
                if (actionType.ToString() != "None")
                {
                    yield return actionType;
                }
            }
        }

        /// <summary>
        /// The configuration controls come from the client's modules, which the in-process directory has none of.
        /// </summary>
        public Lantedor.Synergis.Common.Interfaces.Actions.IActionConfigCtl CreateControl(Lantedor.Synergis.Common.Enumerations.ActionType actionType)
        {
            return null;
        }
    }
}
