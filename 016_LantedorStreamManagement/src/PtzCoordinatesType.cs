namespace Lantedor.StreamManagement
{
    /// <summary>
    /// Defines how the coordinates for the PTZMove method are to be interpreted.
    /// </summary>
    public enum PtzCoordinatesType
    {
        /// <summary>
        /// The value specified for the pan and tilt should be sent to the unit verbatim.
        /// </summary>
        Absolute = 0,

        /// <summary>
        /// The values of pan and tilt are relative to the current position being maintained in the
        /// <see cref="StreamSession"/>.
        /// </summary>
        Relative = 1
    }
}
