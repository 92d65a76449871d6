/*
 * Maps a VideoMode to Visible only for Live; every other mode, null, or a value of another type
 * gives Collapsed, so the element stays hidden until a live mode is bound.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Lantedor.Sentinel.Common.Config.Enumerations;
using System.Reflection;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    /// <summary>
    /// Converts a video mode to a visibility, visible only in live mode
    /// </summary>
    [ValueConversion(typeof(VideoMode), typeof(Visibility))]
    [Obfuscation(Exclude = true)]
    public sealed class IsLiveToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type typeTarget, object parameter, CultureInfo culture)
        {
            if (value is VideoMode)
            {
                VideoMode mode = (VideoMode)value;
                if (mode == VideoMode.Live)
                {
                    return Visibility.Visible;
                }
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type typeTarget, object parameter, CultureInfo culture)
        {
            // ConvertBack throws NotSupportedException, so bindings using this converter must not
            // write back to their source.
            throw new System.NotSupportedException("ConvertBack not supported");
        }
    }
}
