/*
 * Holds the bindable display state of one playback button as WPF dependency properties: checked,
 * enabled, visibility, small and medium icons, tooltip, and a minimum and maximum. The properties
 * are registered without default metadata, so both constructors set every one explicitly. They
 * start visible, unchecked and enabled, with an empty tooltip, icons at enum value zero and a
 * range of 0 to 0. ControlStates creates one instance per button and assigns icons and tooltips
 * afterwards.
 */
using System.Reflection;
using System.Windows;
using Lantedor.Sentinel.Common.Enumerations.Images;

namespace Lantedor.Synergis.Tiles.Helpers
{
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class ControlState : DependencyObject
    {
        public bool Checked
        {
            get { return (bool)GetValue(CheckedProperty); }
            set { SetValue(CheckedProperty, value); }
        }

        public bool Enabled
        {
            get { return (bool)GetValue(EnabledProperty); }
            set { SetValue(EnabledProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public MediumImage MediumImage
        {
            get { return (MediumImage)GetValue(MediumImageProperty); }
            set { SetValue(MediumImageProperty, value); }
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public SmallImage SmallImage
        {
            get { return (SmallImage)GetValue(SmallImageProperty); }
            set { SetValue(SmallImageProperty, value); }
        }

        public string Tooltip
        {
            get { return (string)GetValue(TooltipProperty); }
            set { SetValue(TooltipProperty, value); }
        }

        public Visibility Visibility
        {
            get { return (Visibility)GetValue(VisibilityProperty); }
            set { SetValue(VisibilityProperty, value); }
        }

        /// <summary>
        /// Registered with no metadata, so no default value, coercion or change callback applies.
        /// Nothing keeps Minimum and Maximum in order.
        /// </summary>
        public static readonly DependencyProperty CheckedProperty =
            DependencyProperty.Register("Checked", typeof(bool), typeof(ControlState));

        public static readonly DependencyProperty EnabledProperty =
            DependencyProperty.Register("Enabled", typeof(bool), typeof(ControlState));

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(double), typeof(ControlState));

        public static readonly DependencyProperty MediumImageProperty =
            DependencyProperty.Register("MediumImage", typeof(MediumImage), typeof(ControlState));

        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(double), typeof(ControlState));

        public static readonly DependencyProperty SmallImageProperty =
            DependencyProperty.Register("SmallImage", typeof(SmallImage), typeof(ControlState));

        public static readonly DependencyProperty TooltipProperty =
            DependencyProperty.Register("Tooltip", typeof(string), typeof(ControlState));

        public static readonly DependencyProperty VisibilityProperty =
            DependencyProperty.Register("Visibility", typeof(Visibility), typeof(ControlState));

        private string Name { get; set; }

        /// <summary>
        /// Same starting values as the named constructor below, with an empty name.
        /// </summary>
        public ControlState()
        {
            Name = "";

            Visibility = Visibility.Visible;
            Checked = false;
            Tooltip = "";

            // Icons stay at enum value zero until a caller such as ControlStates.Initialize
            // assigns one.
            SmallImage = 0;
            MediumImage = 0;

            Maximum = 0;
            Minimum = 0;

            Enabled = true;
        }

        public ControlState(string name)
        {
            Name = name;

            Visibility = Visibility.Visible;
            Checked = false;
            Tooltip = "";

            SmallImage = 0;
            MediumImage = 0;

            Maximum = 0;
            Minimum = 0;

            Enabled = true;
        }
    }
}
