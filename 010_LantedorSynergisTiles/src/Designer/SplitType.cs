namespace Lantedor.Synergis.Tiles.Designer
{
    /// <summary>
    /// Declares the possible level of configuration a split can produces.
    /// </summary>
    public enum SplitType
    {
        /// <summary>
        /// Can only split vertically.
        /// </summary>
        Vertical = 0, 

        /// <summary>
        /// Can only split horizontally.
        /// </summary>
        Horizontal = 1, 

        /// <summary>
        /// Can split in both axis.
        /// </summary>
        Grid = 2
    }
}
