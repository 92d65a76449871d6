namespace Lantedor.Synergis.Tiles.Designer
{
    /// <summary>
    /// Declares the possible linearity of a <see cref="Quadrants"/> association.
    /// </summary>
    public enum LineOrigin
    {
        /// <summary>
        /// Line Origin X1
        /// </summary>
        X1 = 0, 

        /// <summary>
        /// Line Origin X2
        /// </summary>
        X2 = 1, 

        /// <summary>
        /// Line Origin Y1
        /// </summary>
        Y1 = 2, 

        /// <summary>
        /// Line Origin Y2
        /// </summary>
        Y2 = 3
    }
}
