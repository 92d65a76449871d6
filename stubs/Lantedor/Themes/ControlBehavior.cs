// Stand-in for the UI framework's theme behaviors (the framework assembly is not here): attached settings the themed
// control templates read: whether a control (and what it holds) is read-only, and which property of a control holds its
// value, with the converter that gives that value's text (shown when the control is read-only).
using System.Windows;
using System.Windows.Data;

namespace Lantedor.Themes
{
    public static class ControlBehavior
    {
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.RegisterAttached("IsReadOnly", typeof(bool), typeof(ControlBehavior),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        public static readonly DependencyProperty ValuePropertyProperty = DependencyProperty.RegisterAttached("ValueProperty", typeof(string), typeof(ControlBehavior),
            new PropertyMetadata(null));

        public static readonly DependencyProperty ValueConverterPropertyProperty = DependencyProperty.RegisterAttached("ValueConverterProperty", typeof(IValueConverter), typeof(ControlBehavior),
            new PropertyMetadata(null));

        public static bool GetIsReadOnly(DependencyObject element)
        {
            return (bool)element.GetValue(IsReadOnlyProperty);
        }

        public static void SetIsReadOnly(DependencyObject element, bool value)
        {
            element.SetValue(IsReadOnlyProperty, value);
        }

        public static void SetValueProperty(DependencyObject element, string value)
        {
            element.SetValue(ValuePropertyProperty, value);
        }

        public static void SetValueConverterProperty(DependencyObject element, IValueConverter value)
        {
            element.SetValue(ValueConverterPropertyProperty, value);
        }
    }
}
