// Stand-in for the WPF data helpers (not available here): a gesture of a single key, with or without modifiers (unlike
// KeyGesture, which refuses a letter without a modifier).
using System;
using System.Globalization;
using System.Windows.Input;

namespace Lantedor.Windows.Data.Input
{
    public class SingleKeyGesture : InputGesture
    {
        public SingleKeyGesture(Key key)
            : this(key, ModifierKeys.None)
        {
        }

        public SingleKeyGesture(Key key, ModifierKeys modifiers)
        {
            Key = key;
            Modifiers = modifiers;
        }

        public Key Key { get; }

        public ModifierKeys Modifiers { get; }

        public override bool Matches(object targetElement, InputEventArgs inputEventArgs)
        {
            var keyArgs = inputEventArgs as KeyEventArgs;
            if (keyArgs == null)
            {
                return false;
            }
            Key key = keyArgs.Key == Key.System ? keyArgs.SystemKey : keyArgs.Key;
            return key == Key && Keyboard.Modifiers == Modifiers;
        }

        /// <summary>
        /// The gesture as text: the modifiers, then the key ("Ctrl+F", "F").
        /// </summary>
        public string GetDisplayStringForCulture(CultureInfo culture)
        {
            string key = (string)new KeyConverter().ConvertTo(null, culture, Key, typeof(string));
            if (Modifiers == ModifierKeys.None)
            {
                return key;
            }
            string modifiers = (string)new ModifierKeysConverter().ConvertTo(null, culture, Modifiers, typeof(string));
            return modifiers + "+" + key;
        }
    }
}
