namespace Lantedor.Synergis.Tiles.Designer
{
    /// <summary>
    /// Declares the potential binding of an arbitrary <see cref="Line"/>.
    /// </summary>
    public enum RelativeLinePosition
    {
        /// <summary>
        /// Linked to another existing <see cref="Line"/> on the left.
        /// </summary>
        Left = 0, 

        /// <summary>
        /// Linked to another existing <see cref="Line"/> on the up.
        /// </summary>
        Top = 1,

        /// <summary>
        /// Linked to another existing <see cref="Line"/> on the right.
        /// </summary>
        Right = 2, 

        /// <summary>
        /// Linked to another existing <see cref="Line"/> on the down.
        /// </summary>
        Bottom = 3, 

        /// <summary>
        /// The <see cref="Line"/> isn't linked to any other existing <see cref="Line"/>.
        /// </summary>
        NotLinked = 4
    }
}
