namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>
    /// The content of a tile plug-in.
    /// </summary>
    public interface ITilePluginContent : ITileContent
    {
        /// <summary>
        /// Gets whether the plug-in takes the commands given to its tile (and to the views in it).
        /// </summary>
        bool OverrideCommands { get; }
    }
}
