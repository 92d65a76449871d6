// Stand-in for the platform's option helpers (the framework assembly is not here): reads the network options of the
// workspace (the "Network" options extension).
using System;
using IWorkspace = Lantedor.Workspace.IWorkspace;

namespace Lantedor.Platform.Interfaces.Options
{
    public static class OptionsHelper
    {
        /// <summary>
        /// The network options the user chose, or null when the workspace has none.
        /// </summary>
        public static NetworkOptions GetCurrentNetworkOptions(IWorkspace workspace)
        {
            var extension = workspace?.Options?["Network"];
            if (extension == null)
            {
                return null;
            }
            return new NetworkOptions { ClientNetwork = extension["ClientNetwork"] as Guid? ?? Guid.Empty };
        }
    }
}
