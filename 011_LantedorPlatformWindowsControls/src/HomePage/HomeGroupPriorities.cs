/*
 * Fixed integer priorities for the home page groups, one distinct value from 0 to 4 per group;
 * being readonly, they can't be reassigned after type initialization.
 */
using Lantedor.Sentinel.Common.Interfaces;
using Lantedor.Workspace;
using Lantedor.Workspace.Tasks;
using Lantedor.Platform.Interfaces.Home;

namespace Lantedor.Platform.Windows.Controls.HomePage
{
    internal static class HomeGroupPriorities
    {
        public static readonly int ExternalTools = 4;
        public static readonly int PrivateTasks = 1;
        public static readonly int PublicTasks = 2;
        public static readonly int Tasks = 0;
        public static readonly int Tools = 3;
    }
}
