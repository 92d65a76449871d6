/*
 * Keeps five numeric properties (width, height, X, Y) in sync with the selected canvas element in
 * both directions, scaling by ConversionFactor so that element value = displayed value × factor.
 * Reading from the element goes through UpdateElementProperties with m_isCausedByElement set, so
 * the property-changed callbacks do not write back. Writing to the element goes through the
 * changed callbacks with m_isCausedByUser set, so a selection change that arrives meanwhile is
 * ignored. Before any new value is stored, WPF runs the coerce callbacks, which clamp it against
 * the element's parent, either by its center or by its right and bottom edges. IsFixedRatio links
 * width and height through a ratio cached in m_fixedRatio.
 */
using Lantedor.Windows.Data.Converters;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lantedor.Platform.Windows.Controls.Widgets
{
    /// <summary>
    /// Use to change the position and size of an element.
    /// </summary>
    public partial class SizeAndPositionWidget : DesignerWidget
    {
        #region Fields

        /// <summary>
        /// Default 1.0 leaves values unscaled; with 2.0 an element 240 wide shows as 120. A change
        /// re-reads the element so the displayed values take the new scale.
        /// </summary>
        public static readonly DependencyProperty ConversionFactorProperty = DependencyProperty.Register(nameof(ConversionFactor),
                                                                                                         typeof(double),
                                                                                                         typeof(SizeAndPositionWidget),
                                                                                                         new PropertyMetadata(1.0, OnPropertyConversionFactorChanged));

        /// <summary>
        /// Each of the four element properties has a coerce callback that clamps it to the parent
        /// and a changed callback that writes it to the element; coercion also runs when the
        /// element itself pushes values in.
        /// </summary>
        public static readonly DependencyProperty ElementHeightProperty = DependencyProperty.Register(nameof(ElementHeight),
                                                                                                       typeof(double),
                                                                                                       typeof(SizeAndPositionWidget),
                                                                                                       new PropertyMetadata(0.0, OnPropertyElementHeightChanged, OnPropertyElementHeightCoerce));

        public static readonly DependencyProperty ElementWidthProperty = DependencyProperty.Register(nameof(ElementWidth),
                                                                                                      typeof(double),
                                                                                                      typeof(SizeAndPositionWidget),
                                                                                                      new PropertyMetadata(0.0, OnPropertyElementWidthChanged, OnPropertyElementWidthCoerce));

        public static readonly DependencyProperty ElementXPositionProperty = DependencyProperty.Register(nameof(ElementXPosition),
                                                                                                         typeof(double),
                                                                                                         typeof(SizeAndPositionWidget),
                                                                                                         new PropertyMetadata(0.0, OnPropertyElementXPositionChanged, OnPropertyElementXPositionCoerce));

        public static readonly DependencyProperty ElementYPositionProperty = DependencyProperty.Register(nameof(ElementYPosition),
                                                                                                         typeof(double),
                                                                                                         typeof(SizeAndPositionWidget),
                                                                                                         new PropertyMetadata(0.0, OnPropertyElementYPositionChanged, OnPropertyElementYPositionCoerce));

        /// <summary>
        /// Turning this on or off recomputes m_fixedRatio from the element's current size.
        /// </summary>
        public static readonly DependencyProperty IsFixedRatioProperty = DependencyProperty.Register(nameof(IsFixedRatio),
                                                                                                     typeof(bool),
                                                                                                     typeof(SizeAndPositionWidget),
                                                                                                     new PropertyMetadata(false, OnPropertyIsFixedRatioChanged));

        /// <summary>
        /// Only the height and width changed callbacks check this; position edits are applied
        /// either way.
        /// </summary>
        public static readonly DependencyProperty IsResizableProperty = DependencyProperty.Register(nameof(IsResizable), typeof(bool), typeof(SizeAndPositionWidget), new PropertyMetadata(true));

        /// <summary>
        /// Width divided by height of the selected element, set by CalculateRatio; it becomes
        /// infinite when the height is zero.
        /// </summary>
        private double m_fixedRatio;
        /// <summary>
        /// True while values are copied from the element into the properties; the changed callbacks
        /// then return without touching the element.
        /// </summary>
        private bool m_isCausedByElement;
        /// <summary>
        /// True while a property change is being written to the element; OnSelectedItemChanged
        /// returns at once while it is set.
        /// </summary>
        private bool m_isCausedByUser;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the factor between the displayed values and the element's values
        /// </summary>
        public double ConversionFactor
        {
            get
            {
                return (double)GetValue(ConversionFactorProperty);
            }
            set
            {
                SetValue(ConversionFactorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the height of the element
        /// </summary>
        public double ElementHeight
        {
            get
            {
                return (double)GetValue(ElementHeightProperty);
            }
            set
            {
                SetValue(ElementHeightProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the width of the element
        /// </summary>
        public double ElementWidth
        {
            get
            {
                return (double)GetValue(ElementWidthProperty);
            }
            set
            {
                SetValue(ElementWidthProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the X position of the element
        /// </summary>
        public double ElementXPosition
        {
            get
            {
                return (double)GetValue(ElementXPositionProperty);
            }
            set
            {
                SetValue(ElementXPositionProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the Y position of the element
        /// </summary>
        public double ElementYPosition
        {
            get
            {
                return (double)GetValue(ElementYPositionProperty);
            }
            set
            {
                SetValue(ElementYPositionProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the height and width sizes are linked
        /// </summary>
        public bool IsFixedRatio
        {
            get
            {
                return (bool)GetValue(IsFixedRatioProperty);
            }
            set
            {
                SetValue(IsFixedRatioProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the selected item
        /// </summary>
        public FrameworkElement SelectedItem
        {
            get
            {
                // A selection that is not a FrameworkElement reads as null here, so the widget
                // treats it as no selection.
                return (base.SelectedItem as FrameworkElement);
            }
            set
            {
                base.SelectedItem = value;
            }
        }

        /// <summary>
        /// True to allow size modification otherwise false
        /// </summary>
        public bool IsResizable
        {
            get
            {
                return (bool)GetValue(IsResizableProperty);
            }
            set
            {
                SetValue(IsResizableProperty, value);
            }
        }

        /// <summary>
        /// True if the element's center must stay in the parent's area, false if the element's right and bottom edges must stay in the parent's area.
        /// </summary>
        public bool IsBoundToCenter { get; set; }

        #endregion Properties

        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="SizeAndPositionWidget"/> class.
        /// </summary>
        public SizeAndPositionWidget()
        {
            // The widget starts hidden and center-bound; it only becomes visible once an enabled
            // element is selected.
            InitializeComponent();
            Title = Sentinel.Resources.TLanguage.GetString(4353);
            SetVisibility(false);
            IsBoundToCenter = true;
        }

        #endregion Ctor

        #region Event handlers

        /// <summary>
        /// Each static callback forwards to the instance method; the as-cast with ?. drops a change
        /// raised on any other type.
        /// </summary>
        private static void OnPropertyConversionFactorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SizeAndPositionWidget)?.OnConversionFactorChanged();
        }

        private static void OnPropertyElementHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SizeAndPositionWidget)?.OnElementHeightChanged();
        }

        private static void OnPropertyElementWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SizeAndPositionWidget)?.OnElementWidthChanged();
        }

        private static void OnPropertyElementXPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SizeAndPositionWidget)?.OnElementXPositionChanged();
        }

        private static void OnPropertyElementYPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SizeAndPositionWidget)?.OnElementYPositionChanged();
        }

        private static void OnPropertyIsFixedRatioChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SizeAndPositionWidget)?.OnIsFixedRatioChanged();
        }

        /// <summary>
        /// Refreshes the values from the new selection, or clears them to zero and hides the widget
        /// when there is none; a disabled element is loaded but hidden.
        /// </summary>
        protected override void OnSelectedItemChanged()
        {
            if (m_isCausedByUser)
            {
                return;
            }

            // Setting the properties below would otherwise run the changed callbacks and write the
            // same values straight back to the element.
            m_isCausedByElement = true;
            if (SelectedItem != null)
            {
                UpdateElementProperties();
                SetVisibility(SelectedItem.IsEnabled);
            }
            else
            {
                // These zero values still go through coercion; with no element there is no parent,
                // so only the negative-center clamp can apply.
                ElementWidth = 0;
                ElementHeight = 0;
                ElementXPosition = 0;
                ElementYPosition = 0;
                SetVisibility(false);
            }
            m_isCausedByElement = false;
        }

        /// <summary>
        /// Without a selection there is nothing to rescale, and the current values are kept.
        /// </summary>
        private void OnConversionFactorChanged()
        {
            if (SelectedItem != null)
            {
                UpdateElementProperties();
            }
        }

        /// <summary>
        /// Applies a user height to the element, scaled up by ConversionFactor, and when the ratio
        /// is fixed also resizes the element's width.
        /// </summary>
        private void OnElementHeightChanged()
        {
            if (m_isCausedByElement || !IsResizable)
            {
                return;
            }
            m_isCausedByUser = true;
            if (SelectedItem != null)
            {
                // Example: ElementHeight 50 with factor 2 gives Height 100; with m_fixedRatio 2
                // the width becomes 200. The linked width is set only on the element; ElementWidth
                // is not changed here.
                SelectedItem.Height = ElementHeight * ConversionFactor;
                // An infinite ratio comes from a zero height when it was calculated, and the width
                // is then left alone.
                if (IsFixedRatio && !double.IsInfinity(m_fixedRatio))
                {
                    SelectedItem.Width = SelectedItem.Height * m_fixedRatio;
                }
                FireConfigurationChanged();
            }
            m_isCausedByUser = false;
        }

        private void OnElementHeightLostFocus(object sender, RoutedEventArgs e)
        {
            var textBox = sender as Lantedor.Windows.Controls.EmoTextBox;
            if (textBox != null)
            {
                if (!double.TryParse(textBox.Text, out double height))
                {
                    var diff = height - ElementHeight;
                    if (-0.5 >= diff || diff < 0.5)
                    {
                        var bindingExpression = textBox.GetBindingExpression(TextBox.TextProperty);
                        if (bindingExpression != null)
                        {
                            bindingExpression.UpdateTarget();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of the height path: the width is scaled up, and with a fixed ratio the height
        /// follows as width divided by the ratio, skipped when the ratio is zero.
        /// </summary>
        private void OnElementWidthChanged()
        {
            if (m_isCausedByElement || !IsResizable)
            {
                return;
            }
            m_isCausedByUser = true;
            if (SelectedItem != null)
            {
                SelectedItem.Width = ElementWidth * ConversionFactor;
                if (IsFixedRatio && m_fixedRatio != 0)
                {
                    SelectedItem.Height = SelectedItem.Width / m_fixedRatio;
                }
                FireConfigurationChanged();
            }

            m_isCausedByUser = false;
        }

        private void OnElementWidthLostFocus(object sender, RoutedEventArgs e)
        {
            var textBox = sender as Lantedor.Windows.Controls.EmoTextBox;
            if (textBox != null)
            {
                if (!double.TryParse(textBox.Text, out double width))
                {
                    var diff = width - ElementWidth;
                    if (-0.5 >= diff || diff < 0.5)
                    {
                        var bindingExpression = textBox.GetBindingExpression(TextBox.TextProperty);
                        if (bindingExpression != null)
                        {
                            bindingExpression.UpdateTarget();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves the element by setting its Canvas left offset; the value has already been clamped
        /// by OnElementXPositionCoerce.
        /// </summary>
        private void OnElementXPositionChanged()
        {
            if (m_isCausedByElement)
            {
                return;
            }
            m_isCausedByUser = true;
            if (SelectedItem != null)
            {
                Canvas.SetLeft(SelectedItem, ElementXPosition * ConversionFactor);
                FireConfigurationChanged();
            }
            m_isCausedByUser = false;
        }

        private void OnElementXPositionLostFocus(object sender, RoutedEventArgs e)
        {
            var textBox = sender as Lantedor.Windows.Controls.EmoTextBox;
            if (textBox != null)
            {
                if (!double.TryParse(textBox.Text, out double xPosition))
                {
                    var diff = xPosition - ElementXPosition;
                    if (-0.5 >= diff || diff < 0.5)
                    {
                        var bindingExpression = textBox.GetBindingExpression(TextBox.TextProperty);
                        if (bindingExpression != null)
                        {
                            bindingExpression.UpdateTarget();
                        }
                    }
                }
            }
        }

        private void OnElementYPositionChanged()
        {
            if (m_isCausedByElement)
            {
                return;
            }
            m_isCausedByUser = true;
            if (SelectedItem != null)
            {
                Canvas.SetTop(SelectedItem, ElementYPosition * ConversionFactor);
                FireConfigurationChanged();
            }
            m_isCausedByUser = false;
        }

        private void OnElementYPositionLostFocus(object sender, RoutedEventArgs e)
        {
            var textBox = sender as Lantedor.Windows.Controls.EmoTextBox;
            if (textBox != null)
            {
                if (!double.TryParse(textBox.Text, out var yPosition))
                {
                    var diff = yPosition - ElementYPosition;
                    if (-0.5 >= diff || diff < 0.5)
                    {
                        var bindingExpression = textBox.GetBindingExpression(TextBox.TextProperty);
                        bindingExpression?.UpdateTarget();
                    }
                }
            }
        }

        /// <summary>
        /// The ratio is taken at the moment linking is switched, so later sizes keep that
        /// proportion.
        /// </summary>
        private void OnIsFixedRatioChanged()
        {
            CalculateRatio();
        }

        /// <summary>
        /// If a key is pressed then the modification should be applied
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.KeyEventArgs"/> instance containing the event data.</param>
        private void OnPreviewKeyDownTextBox(object sender, KeyEventArgs e)
        {
            // Return pushes the text box value to its bound property at once, which runs coercion
            // and the changed callback, and marks the key handled so it goes no further.
            if (e.Key == Key.Return)
            {
                var textBox = sender as TextBox;
                if (textBox != null)
                {
                    var bindingExpression = textBox.GetBindingExpression(TextBox.TextProperty);
                    if (bindingExpression != null)
                    {
                        bindingExpression.UpdateSource();
                        e.Handled = true;
                    }
                }
            }
        }

        #endregion Event handlers

        /// <summary>
        /// Updates element's properties.
        /// </summary>
        public void UpdateElementProperties()
        {
            // Copies the element's position and size into the properties, divided by
            // ConversionFactor; nothing is read unless both Canvas offsets are set.
            if (SelectedItem == null)
            {
                return;
            }

            // Must be set before any property is assigned, so the changed callbacks ignore these
            // writes.
            m_isCausedByElement = true;

            //NOTE - On elements such as BoundRectItem's, the Width/Height is not set at first, the ActualWidth/ActualHeight is, and it is not action driven.
            var left = Canvas.GetLeft(SelectedItem);
            var top = Canvas.GetTop(SelectedItem);
            // Canvas.GetLeft and GetTop return NaN when no offset was set, and then the properties
            // keep their old values.
            if (!double.IsNaN(left)
             && !double.IsNaN(top))
            {
                // ActualWidth is preferred; when it is still zero the declared Width is used.
                // Example: ActualWidth 240 with factor 2 gives ElementWidth 120.
                var width = Math.Abs(SelectedItem.ActualWidth) < double.Epsilon ? SelectedItem.Width : SelectedItem.ActualWidth;
                var height = Math.Abs(SelectedItem.ActualHeight) < double.Epsilon ? SelectedItem.Height : SelectedItem.ActualHeight;
                ElementWidth = width / ConversionFactor;
                ElementHeight = height / ConversionFactor;
                ElementXPosition = left / ConversionFactor;
                ElementYPosition = top / ConversionFactor;

                // Recomputed on every refresh so a linked resize uses the element's latest
                // proportions.
                CalculateRatio();
            }

            m_isCausedByElement = false;
        }

        /// <summary>
        /// Each static coerce wrapper returns the value untouched unless the sender is this widget
        /// and the value is a double.
        /// </summary>
        private static object OnPropertyElementHeightCoerce(DependencyObject sender, object value)
        {
            if (sender is SizeAndPositionWidget sizeAndPosition
             && value is double requestedHeight)
            {
                value = sizeAndPosition.OnElementHeightCoerce(requestedHeight);
            }
            return value;
        }

        private static object OnPropertyElementWidthCoerce(DependencyObject sender, object value)
        {
            if (sender is SizeAndPositionWidget sizeAndPosition
             && value is double requestedWidth)
            {
                value = sizeAndPosition.OnElementWidthCoerce(requestedWidth);
            }
            return value;
        }

        private static object OnPropertyElementXPositionCoerce(DependencyObject sender, object value)
        {
            if (sender is SizeAndPositionWidget sizeAndPosition
             && value is double requestedXPosition)
            {
                value = sizeAndPosition.OnElementXPositionCoerce(requestedXPosition);
            }
            return value;
        }

        private static object OnPropertyElementYPositionCoerce(DependencyObject sender, object value)
        {
            if (sender is SizeAndPositionWidget sizeAndPosition
             && value is double requestedYPosition)
            {
                value = sizeAndPosition.OnElementYPositionCoerce(requestedYPosition);
            }
            return value;
        }
        /// <summary>
        /// Unlike UpdateElementProperties, this prefers the declared Width and Height and only
        /// falls back to the actual size when they are NaN. Example: 200 by 100 gives a ratio of 2.
        /// </summary>
        private void CalculateRatio()
        {
            if (SelectedItem != null)
            {
                var width = double.IsNaN(SelectedItem.Width) ? SelectedItem.ActualWidth : SelectedItem.Width;
                var height = double.IsNaN(SelectedItem.Height) ? SelectedItem.ActualHeight : SelectedItem.Height;
                m_fixedRatio = width / height;
            }
        }

        /// <summary>
        /// Clamps a point given in displayed units to the parent's area: each coordinate to at
        /// least 0 and at most the parent's actual size divided by ConversionFactor. Example:
        /// factor 2 and parent width 800 give a maximum X of 400, so 450 becomes 400.
        /// </summary>
        private Point GetInBoundCenterLocation(Point centerLocation)
        {
            if (centerLocation.X < 0)
            {
                centerLocation.X = 0;
            }

            if (centerLocation.Y < 0)
            {
                centerLocation.Y = 0;
            }

            // With no parent only the lower bound of zero applies.
            var parentElement = TryGetParentFrameworkElement();
            if (parentElement != null)
            {
                if (centerLocation.X * ConversionFactor > parentElement.ActualWidth)
                {
                    centerLocation.X = parentElement.ActualWidth / ConversionFactor;
                }

                if (centerLocation.Y * ConversionFactor > parentElement.ActualHeight)
                {
                    centerLocation.Y = parentElement.ActualHeight / ConversionFactor;
                }
            }
            return centerLocation;
        }

        /// <summary>
        /// Center mode only checks the new center along Y, passing 0 for X, which the clamp leaves
        /// at 0.
        /// </summary>
        private double OnElementHeightCoerce(double requestedHeight)
        {
            if (IsBoundToCenter)
            {
                var desiredLocation = new Point(0, ElementYPosition + (requestedHeight / 2));
                var inBoundCenterLocation = GetInBoundCenterLocation(desiredLocation);

                //if the center is cut, then height is cut too.
                requestedHeight -= (desiredLocation.Y - inBoundCenterLocation.Y) * 2;
            }
            else
            {
                // Edge mode keeps the bottom edge inside the parent: height is cut to the parent
                // height in displayed units minus the current Y.
                var parentElement = TryGetParentFrameworkElement();
                if (parentElement != null)
                {
                    if ((ElementYPosition + requestedHeight) * ConversionFactor > parentElement.ActualHeight)
                    {
                        requestedHeight = (parentElement.ActualHeight / ConversionFactor) - ElementYPosition;
                    }
                }
            }

            return requestedHeight;
        }

        /// <summary>
        /// Center mode example: X 300, requested width 300, factor 2, parent width 800; the center
        /// 450 is clamped to 400, so the width loses twice the 50 overshoot and becomes 200,
        /// putting the center exactly on the edge.
        /// </summary>
        private double OnElementWidthCoerce(double requestedWidth)
        {
            if (IsBoundToCenter)
            {
                var desiredLocation = new Point(ElementXPosition + (requestedWidth / 2), 0);
                var inBoundCenterLocation = GetInBoundCenterLocation(desiredLocation);

                //if the center is cut, then width is cut too.
                requestedWidth -= (desiredLocation.X - inBoundCenterLocation.X) * 2;
            }
            else
            {
                // Edge mode example: X 300, width 150, factor 2, parent width 800; (300 + 150) × 2
                // = 900 exceeds 800, so the width becomes 400 − 300 = 100.
                var parentElement = TryGetParentFrameworkElement();
                if (parentElement != null)
                {
                    if ((ElementXPosition + requestedWidth) * ConversionFactor > parentElement.ActualWidth)
                    {
                        requestedWidth = (parentElement.ActualWidth / ConversionFactor) - ElementXPosition;
                    }
                }
            }

            return requestedWidth;
        }

        /// <summary>
        /// Moves the requested X by however far its center had to be moved. Example: width 100 and
        /// requested X −80 give a center of −30, clamped to 0, so X becomes −50 and the center sits
        /// on the left edge.
        /// </summary>
        private double OnElementXPositionCoerce(double requestedXPosition)
        {
            if (IsBoundToCenter)
            {
                var desiredLocation = new Point(requestedXPosition + (ElementWidth / 2), 0);
                var inBoundCenterLocation = GetInBoundCenterLocation(desiredLocation);

                //Modify X (wish location) by the value move (value move is x adjusted - x wanted)
                requestedXPosition -= (desiredLocation.X - inBoundCenterLocation.X);
            }
            else
            {
                var parentElement = TryGetParentFrameworkElement();
                if (parentElement != null)
                {
                    // Example: width 100, factor 2, parent width 800, requested X 350; (100 + 350)
                    // × 2 = 900 exceeds 800, so X becomes 300. Because of the else, the overflow
                    // check wins over the negative check.
                    if ((ElementWidth + requestedXPosition) * ConversionFactor > parentElement.ActualWidth)
                    {
                        requestedXPosition = parentElement.ActualWidth / ConversionFactor - ElementWidth;

                    }
                    else if (requestedXPosition < 0)
                    {
                        requestedXPosition = 0;
                    }
                }
            }

            return requestedXPosition;
        }

        /// <summary>
        /// Same rules as the X coercion applied to the vertical axis, using ElementHeight for the
        /// element's extent.
        /// </summary>
        private double OnElementYPositionCoerce(double requestedYPosition)
        {
            if (IsBoundToCenter)
            {
                var desiredLocation = new Point(0, requestedYPosition + (ElementHeight / 2));
                var inBoundCenterLocation = GetInBoundCenterLocation(desiredLocation);

                //Modify Y (wish location) by the value move (value move is y adjusted - y wanted)
                requestedYPosition -= (desiredLocation.Y - inBoundCenterLocation.Y);
            }
            else
            {
                var parentElement = TryGetParentFrameworkElement();
                if (parentElement != null)
                {
                    if ((ElementHeight + requestedYPosition) * ConversionFactor > parentElement.ActualHeight)
                    {
                        requestedYPosition = parentElement.ActualHeight / ConversionFactor - ElementHeight;

                    }
                    else if (requestedYPosition < 0)
                    {
                        requestedYPosition = 0;
                    }

                }
            }
            return requestedYPosition;
        }

        /// <summary>
        /// Returns the element's logical parent as a FrameworkElement, or null when there is no
        /// selection, no parent, or a parent of another type; callers then skip the upper bounds.
        /// </summary>
        private FrameworkElement TryGetParentFrameworkElement()
        {
            if (SelectedItem != null && SelectedItem.Parent != null)
            {
                return SelectedItem.Parent as FrameworkElement;
            }

            return null;
        }
    }

    /// <summary>
    /// Compares a text value with a number: true when the text is empty, or parses in invariant
    /// culture to within less than 1 of the number; false for anything else.
    /// </summary>
    internal class IsStringEqualsDoubleToBooleanConverter : OneWayMultiValueConverter
    {
        public override object Convert(
            object[] values,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            // Stays false unless there are exactly two values, a string then a double.
            bool result = false;
            if (values != null)
            {
                if (values.Length == 2)
                {
                    if (values[0] is string
                     && values[1] is double)
                    {
                        string valueString = values[0] as string;
                        // Empty text counts as equal, so an empty field is not treated as
                        // differing from the value.
                        if (valueString == string.Empty)
                        {
                            result = true;
                        }
                        else
                        {
                            // Invariant culture means a period is the decimal separator whatever
                            // the user's locale; text that fails to parse gives false.
                            if (double.TryParse(valueString,
                                                NumberStyles.Float,
                                                NumberFormatInfo.InvariantInfo,
                                                out double xPosition))
                            {
                                var diff = xPosition - (double)values[1];
                                // Both bounds are exclusive: "12.5" against 12 gives true, while
                                // "13" against 12 gives a difference of exactly 1 and so false.
                                result = -1 < diff && diff < 1;
                            }
                        }
                    }
                }
            }

            return result;
        }
    }
}
