namespace Lantedor.Platform.Maps.Layers.Visual
{
    /// <summary>
    /// Interface that defines a name and a description to display for a ocject on a map
    /// </summary>
    public interface IVisualIdentity
    {
        /// <summary>
        /// Name to display
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Description to display
        /// </summary>
        string Description { get; }
    }
}
