namespace Lantedor.Synergis.Reporting.AutoVu.Helpers
{
    /// <summary>
    /// Keeps a value within bounds.
    /// </summary>
    internal static class ClampExtension
    {
        public static double Clamp(double value, double minimum, double maximum)
        {
            return value < minimum ? minimum : value > maximum ? maximum : value;
        }
    }
}
