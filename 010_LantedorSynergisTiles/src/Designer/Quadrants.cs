namespace Lantedor.Synergis.Tiles.Designer
{
    /// <summary>
    /// Declares the possible association of a <see cref="Line"/> instance.
    /// </summary>
    public enum Quadrants
    {
        /// <summary>
        /// Lines on the left.
        /// </summary>
        Left = 0, 

        /// <summary>
        /// lines on the top.
        /// </summary>
        Top = 1, 

        /// <summary>
        /// Lines on the right
        /// </summary>
        Right = 2, 

        /// <summary>
        /// Lines on the bottom.
        /// </summary>
        Bottom = 3, 

        /// <summary>
        /// Lines in the center.
        /// </summary>
        Center = 4
    }
}
