namespace Lantedor.Synergis.Tiles.Designer
{
    /// <summary>
    /// Declares which Markers are displayed for a given Line.
    /// </summary>
    public enum ActiveLineOriginMarkers
    {
        /// <summary>
        /// Left or Top Markers only
        /// </summary>
        LeftOrTopOnly = 0, 

        /// <summary>
        /// Right or Bottom Markers only
        /// </summary>
        RightOrBottomOnly = 1, 

        /// <summary>
        /// No Markers
        /// </summary>
        None = 2, 

        /// <summary>
        /// Both markers
        /// </summary>
        Both = 3, 
    }
}
