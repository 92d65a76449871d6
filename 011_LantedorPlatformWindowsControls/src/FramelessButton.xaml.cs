/*
 * Button subclass whose static constructor runs once per type and merges a resource dictionary,
 * loaded from the assembly, into the application resources. Any load or merge exception is
 * swallowed, so creating the type still succeeds.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls
{
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class FramelessButton : Button
    {
        static FramelessButton()
        {
            try
            {
                ResourceDictionary framelessDictionary = Application.LoadComponent(new Uri("Lantedor.Platform.Windows.Controls;;;Component\\Frameless/Frameless.xaml",
                                                                                            UriKind.Relative)) as ResourceDictionary;
                Application.Current.Resources.MergedDictionaries.Add(framelessDictionary);
            }
            catch
            {
            }
        }
        public FramelessButton()
        {
        }
    }
}
