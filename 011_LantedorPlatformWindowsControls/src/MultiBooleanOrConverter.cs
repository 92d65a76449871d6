using Lantedor.Windows.Data.Converters;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// True when any of the values is true (the toolkit's <see cref="OrMultiValueConverter"/> under the name the monitor
    /// window uses).
    /// </summary>
    public class MultiBooleanOrConverter : OrMultiValueConverter
    {
    }
}
