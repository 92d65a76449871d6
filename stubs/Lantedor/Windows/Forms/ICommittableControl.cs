// Stand-in for the UI framework's contract (the framework assembly is not here): a control whose edits are committed or
// rolled back.
namespace Lantedor.Windows.Forms
{
    public interface ICommittableControl
    {
        /// <summary>Whether the control holds edits not saved.</summary>
        bool HasConfigurationChanged { get; }

        /// <summary>Saves the edits; true when they were saved.</summary>
        bool CommitConfiguration();

        /// <summary>Saves the edits; <paramref name="beforeUnloading"/> drops them when they cannot be saved.</summary>
        bool CommitConfiguration(bool beforeUnloading);

        /// <summary>Drops the edits; true when they were dropped.</summary>
        bool RollbackConfiguration();
    }
}
