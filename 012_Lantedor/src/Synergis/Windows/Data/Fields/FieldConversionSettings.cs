namespace Lantedor.Synergis.Windows.Data.Fields
{
    /// <summary>
    /// How a field's values are converted when they are printed or exported.
    /// </summary>
    public class FieldConversionSettings
    {
        /// <summary>
        /// Gets or sets whether the values keep their type (an export to a typed format) instead of becoming text.
        /// </summary>
        public bool NoTypeConversion { get; set; }
    }
}
