// Stand-in for the workspace host's contract (the host framework is not here): the shell that holds a client
// application's services, commands, modules and monitors.
using System;

namespace Lantedor.Workspace
{
    public interface IWorkspace : Commands.ICommandThunk
    {
        bool IsInitialized { get; }

        event EventHandler<InitializedEventArgs> Initialized;

        Monitors.IMonitor ActiveMonitor { get; set; }

        System.Collections.Generic.IEnumerable<Monitors.IMonitor> Monitors { get; }

        Commands.ICommandManager CommandManager { get; }

        bool IsConnected { get; }

        bool IsMultipleMonitor { get; set; }

        /// <summary>Raised when <see cref="IsMultipleMonitor"/> changes.</summary>
        event EventHandler IsMultipleMonitorPropertyChanged;

        /// <summary>The monitor of the main screen (the first one added when none is the default).</summary>
        Monitors.IMonitor DefaultMonitor { get; }

        Services.ServiceCollection Services { get; }

        Tasks.ITaskExtension TaskExtensions { get; }

        Modules.ModuleCollection Modules { get; }

        Options.OptionsCollection Options { get; }

        /// <summary>The components the modules add to the workspace, by kind.</summary>
        Components.IComponentCollection Components { get; }
    }
}
