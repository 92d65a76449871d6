/*
 * Toggle button that adds CheckedImage and UncheckedImage image dependency properties, registered
 * without defaults or callbacks. Its static constructor registers them and then merges the same
 * Frameless dictionary as FramelessButton into the application resources.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Lantedor.Platform.Windows.Controls
{
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class FramelessToggleButton : System.Windows.Controls.Primitives.ToggleButton
    {
        public static readonly DependencyProperty CheckedImageProperty;
        public static readonly DependencyProperty UncheckedImageProperty;

        public ImageSource CheckedImage
        {
            get { return (ImageSource)GetValue(CheckedImageProperty); }
            set { SetValue(CheckedImageProperty, value); }
        }

        public ImageSource UncheckedImage
        {
            get { return (ImageSource)GetValue(UncheckedImageProperty); }
            set { SetValue(UncheckedImageProperty, value); }
        }

        static FramelessToggleButton()
        {
            // Registration comes before the try, so both properties exist even when loading the
            // dictionary throws.
            CheckedImageProperty = DependencyProperty.Register("CheckedImage", typeof(ImageSource), typeof(FramelessToggleButton));
            UncheckedImageProperty = DependencyProperty.Register("UncheckedImage", typeof(ImageSource), typeof(FramelessToggleButton));

            try
            {
                ResourceDictionary framelessDictionary = Application.LoadComponent(new Uri("Lantedor.Platform.Windows.Controls;;;Component\\Frameless/Frameless.xaml", 
                                                                                            UriKind.Relative)) as ResourceDictionary;
                // Application.Current is not checked here. Without an Application the call throws,
                // and the empty catch swallows it like any other load failure.
                Application.Current.Resources.MergedDictionaries.Add(framelessDictionary);
            }
            catch
            {
            }
        }
    }
}
