/*
 * Shows a vertical list of filter controls inside a scroll viewer, with each filter wrapped in a
 * FilterExpander and a private panel doing the scrolling. Assigning Filters hands the list to that
 * panel. The panel discards its previous expanders, builds a new one for each filter and copies
 * each filter's IsStretchable into the attached Constrain property. During measure the panel
 * stacks the expanders; when they overflow the available height, it shrinks the taller constrained
 * ones toward a shared height that never drops below 200. Measure and arrange both feed extent and
 * viewport into the scroll data, which clamps the offset that arrange uses to shift every expander
 * upward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    /// <summary>
    /// Class for managing and displaying
    /// </summary>
    public class FiltersContainer : ScrollViewer
    {
        /// <summary>
        /// The list last assigned through Filters; the panel keeps its own expander list, so the
        /// setter replaces both together.
        /// </summary>
        private List<FilterBase> m_filters = new List<FilterBase>();
        private readonly CustomGrid m_grid;

        #region Properties

        /// <summary>
        /// Gets or sets a list of filters.
        /// </summary>
        public List<FilterBase> Filters
        {
            get
            {
                // The list is returned as is; adding to or removing from it does not change the
                // displayed expanders, and only assigning a list through the setter rebuilds them.
                return m_filters;
            }

            set
            {
                m_filters = value;
                // Rebuilds the panel's expanders from the new list; a null list leaves the panel
                // empty while m_filters holds null.
                m_grid.SetFilters(value);
            }
        }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="FiltersContainer"/> class.
        /// </summary>
        public FiltersContainer()
        {
            // Created before Content is set, so the Filters setter always has a panel to forward
            // to.
            m_grid = new CustomGrid();

            // FindResource throws when no resource is keyed by the ScrollViewer type; a resource
            // that is not a Style makes the cast yield null.
            Style = Application.Current.FindResource(typeof(ScrollViewer)) as Style;
            HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            // With content scrolling on, the ScrollViewer hands offsets and line, page and wheel
            // commands to the panel through IScrollInfo instead of scrolling it as a whole.
            CanContentScroll = true;

            Content = m_grid;
        }

        #endregion Constructor

        #region Constrain propery

        /// <summary>
        /// Get Constrain
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static bool GetConstrain(DependencyObject obj)
        {
            // Read by the panel during measure on each filter, to decide whether that filter's
            // expander may be shrunk when the filters overflow.
            return (bool)obj.GetValue(ConstrainProperty);
        }

        /// <summary>
        /// Set Constrain
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetConstrain(DependencyObject obj, bool value)
        {
            // The property is registered with AffectsParentMeasure, so changing the value
            // invalidates the measure of the element's visual parent.
            obj.SetValue(ConstrainProperty, value);
        }

        /// <summary>
        /// Define is the wrapping Expander will take the maximun available
        /// </summary>
        public static readonly DependencyProperty ConstrainProperty =
            DependencyProperty.RegisterAttached("Constrain", typeof(bool), typeof(FiltersContainer), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsParentMeasure));

        #endregion Constrain propery

        #region Probhited method

        /// <summary>
        /// Panel that stacks expanders top to bottom and implements IScrollInfo itself; its extent
        /// is the summed expander height and its viewport is the size it was given.
        /// </summary>
        private sealed class CustomGrid : Panel, IScrollInfo
        {
            /// <summary>
            /// Height above which a constrained expander becomes a candidate for shrinking, and
            /// also the floor it is never shrunk below.
            /// </summary>
            private const double MaxChildHeight = 200d;

            // Private state
            private Size m_extent;
            private Size m_viewport;

            /// <summary>
            /// Current scroll position; only Y is used when arranging, while X is clamped but never
            /// applied to the layout.
            /// </summary>
            private Vector m_offset;
            private const double LineSize = 16d;
            /// <summary>
            /// Line steps move 16 units and wheel steps 48, so one wheel notch scrolls three lines.
            /// </summary>
            private const double WheelSize = 48d;
            public bool CanHorizontallyScroll { get; set; }
            public bool CanVerticallyScroll { get; set; }

            public double ExtentHeight
            {
                get { return m_extent.Height; }
            }

            public double ExtentWidth
            {
                get { return m_extent.Width; }
            }

            public double HorizontalOffset
            {
                get { return m_offset.X; }
            }

            public double VerticalOffset
            {
                get { return m_offset.Y; }
            }

            public ScrollViewer ScrollOwner { get; set; }

            public double ViewportHeight
            {
                get { return m_viewport.Height; }
            }

            public double ViewportWidth
            {
                get { return m_viewport.Width; }
            }

            /// <summary>
            /// Each pair holds an expander and the filter it wraps; the order here is the display
            /// order used by measure and arrange.
            /// </summary>
            private readonly List<KeyValuePair<Expander, UIElement>> m_filters = new List<KeyValuePair<Expander, UIElement>>();

            public CustomGrid()
            {
                // A transparent rather than null background makes the panel's empty area
                // hit-testable, so mouse input over gaps between expanders still reaches it.
                Background = Brushes.Transparent;
                Focusable = true;
                VerticalAlignment = VerticalAlignment.Stretch;
                SetValue(KeyboardNavigation.IsTabStopProperty, true);
                // Makes the panel a tab stop whose tab indexes are resolved locally among its own
                // descendants.
                SetValue(KeyboardNavigation.TabNavigationProperty, KeyboardNavigationMode.Local);
            }

            public Rect MakeVisible(Visual visual, Rect rectangle)
            {
                Rect retVal = new Rect();
                return retVal;
            }

            public void SetHorizontalOffset(double offset)
            {
                // Clamps into 0..extent−viewport, with Math.Max applied last so content narrower
                // than the viewport yields 0. Example: extent 1000, viewport 400 and a request of
                // 700 give 600.
                offset = Math.Max(0, Math.Min(offset, ExtentWidth - ViewportWidth));

                if (offset != m_offset.X)
                {
                    m_offset.X = offset;
                    InvalidateArrange();
                }
            }

            public void SetVerticalOffset(double offset)
            {
                offset = Math.Max(0, Math.Min(offset, ExtentHeight - ViewportHeight));

                // Only a real change invalidates arrange, which re-stacks the expanders starting
                // at minus this offset.
                if (offset != m_offset.Y)
                {
                    m_offset.Y = offset;
                    InvalidateArrange();
                }
            }

            public void LineDown()
            {
                SetVerticalOffset(VerticalOffset + LineSize);
            }

            public void LineUp()
            {
                SetVerticalOffset(VerticalOffset - LineSize);
            }

            public void LineLeft()
            {
                SetHorizontalOffset(HorizontalOffset - LineSize);
            }

            public void LineRight()
            {
                SetHorizontalOffset(HorizontalOffset + LineSize);
            }

            public void MouseWheelDown()
            {
                SetVerticalOffset(VerticalOffset + WheelSize);
            }

            public void MouseWheelUp()
            {
                SetVerticalOffset(VerticalOffset - WheelSize);
            }

            public void MouseWheelLeft()
            {
                SetHorizontalOffset(HorizontalOffset - WheelSize);
            }

            public void MouseWheelRight()
            {
                SetHorizontalOffset(HorizontalOffset + WheelSize);
            }

            public void PageDown()
            {
                // A page is one viewport height; SetVerticalOffset clamps the result to the
                // extent.
                SetVerticalOffset(VerticalOffset + ViewportHeight);
            }

            public void PageUp()
            {
                SetVerticalOffset(VerticalOffset - ViewportHeight);
            }

            public void PageLeft()
            {
                SetHorizontalOffset(HorizontalOffset - ViewportWidth);
            }

            public void PageRight()
            {
                SetHorizontalOffset(HorizontalOffset + ViewportWidth);
            }

            private void ClearFilters()
            {
                // Clearing Content and DataContext detaches each filter from its old expander, so
                // the same filter instances can be placed in new expanders on the next SetFilters.
                foreach (var filter in m_filters)
                {
                    var expander = filter.Key;
                    expander.Content = null;
                    expander.DataContext = null;
                }
                m_filters.Clear();
                Children.Clear();
            }

            internal void SetFilters(IEnumerable<FilterBase> filters)
            {
                // Old expanders are always discarded first, even when the new list holds the same
                // filters.
                ClearFilters();
                if (filters != null)
                {
                    foreach (var filter in filters)
                    {
                        var expander = new FilterExpander();
                        expander.Content = filter;
                        expander.DataContext = filter;
                        // Sets the attached Constrain value on the filter itself, which is the
                        // element read back through the pair's Value during measure.
                        filter.SetValue(ConstrainProperty, filter.IsStretchable);
                        m_filters.Add(new KeyValuePair<Expander, UIElement>(expander, filter));
                        Children.Add(expander);
                    }
                }
            }

            protected override Size ArrangeOverride(Size arrangeSize)
            {
                // With no expanders, the scroll data is left as it was after the last layout.
                if (Children == null || Children.Count == 0)
                {
                    return arrangeSize;
                }

                double totalHeight = 0;
                // Starting at minus the vertical offset scrolls the whole stack up, so expanders
                // above the viewport get negative tops.
                double top = -VerticalOffset;
                foreach (KeyValuePair<Expander, UIElement> instance in m_filters)
                {
                    var expander = instance.Key;
                    // Each expander gets its own desired width and the height settled in measure,
                    // including any reduced height.
                    Rect rect = new Rect(0, top, expander.DesiredSize.Width, expander.DesiredSize.Height);
                    expander.Arrange(rect);
                    top += expander.DesiredSize.Height;
                    totalHeight += expander.DesiredSize.Height;
                }

                // The extent height is recomputed from the arranged heights, so it matches any
                // shrinking done in measure.
                VerifyScrollData(arrangeSize, new Size(arrangeSize.Width, totalHeight));
                return arrangeSize;
            }

            protected override Size MeasureOverride(Size constraint)
            {
                // Outside a ScrollViewer, or with no expanders, the base Panel measure is used.
                if (ScrollOwner != null && Children.Count > 0)
                {
                    var availableHeight = constraint.Height;

                    var childConstraint = new Size(constraint.Width, constraint.Height);

                    double totalHeight = 0d;
                    double maxWidth = 0d;
                    foreach (KeyValuePair<Expander, UIElement> instance in m_filters)
                    {
                        var expander = instance.Key;
                        expander.Measure(childConstraint);
                        var childHeight = expander.DesiredSize.Height;
                        totalHeight += childHeight;
                        maxWidth = Math.Max(maxWidth, expander.DesiredSize.Width);
                    }

                    var estimateSize = new Size(constraint.Width, totalHeight);
                    // Shrinking is only tried when the stacked heights exceed the given height; an
                    // infinite height never triggers it.
                    var shouldMeasureAgain = totalHeight > availableHeight;

                    if (shouldMeasureAgain)
                    {
                        var recordheightToRemove = 0d;
                        var recordheightToAdd = 0d;
                        var filtersToResize = new List<FrameworkElement>();

                        foreach (KeyValuePair<Expander, UIElement> instance in m_filters)
                        {
                            var expander = instance.Key;
                            var filter = instance.Value;
                            // Only expanders of filters with Constrain set and taller than 200 are
                            // candidates; recordheightToAdd sums their heights.
                            if (GetConstrain(filter))
                            {
                                if (expander.DesiredSize.Height > MaxChildHeight)
                                {
                                    recordheightToAdd += expander.DesiredSize.Height;
                                    filtersToResize.Add(expander);
                                }
                            }
                        }

                        if (filtersToResize.Count > 0)
                        {
                            var remainingHeight = totalHeight - recordheightToAdd;
                            var availableSize = availableHeight - remainingHeight;
                            // The height left for candidates after the other expanders is split
                            // evenly, minus one. Example: candidates 300 and 700, others 100,
                            // available 800 give a total of 1100 and a share of (800−100)/2−1 =
                            // 349.
                            var averageHeight = (availableSize / filtersToResize.Count) - 1;

                            var substractExtraSpace = 0d;
                            // Candidates already within the share keep their size and give the
                            // unused part to the rest; in the example, 300 drops out and adds 49,
                            // raising the share to 398. Walking backward keeps indexes valid while
                            // removing.
                            for (var i = filtersToResize.Count - 1; i >= 0; i--)
                            {
                                var item = filtersToResize[i];
                                if (item.DesiredSize.Height <= averageHeight)
                                {
                                    filtersToResize.RemoveAt(i);
                                    substractExtraSpace += (averageHeight - item.DesiredSize.Height);
                                }
                            }

                            // At least one candidate always remains here because the share is
                            // below the candidates' mean height, so this division never has a zero
                            // count.
                            averageHeight += substractExtraSpace / filtersToResize.Count;

                            // The shared height never goes below 200, even when the space left is
                            // smaller or negative; in that case the list still scrolls.
                            var heightValue = Math.Max(averageHeight, MaxChildHeight);

                            if (filtersToResize.Count > 0)
                            {
                                foreach (var item in filtersToResize)
                                {
                                    recordheightToRemove += item.DesiredSize.Height - heightValue;
                                    // Re-measuring with a capped height shrinks the expander's
                                    // desired height; in the example, 700 becomes 398, removing
                                    // 302 and giving an estimate of 798.
                                    item.Measure(new Size(item.DesiredSize.Width, heightValue));
                                }

                                estimateSize = new Size(constraint.Width, totalHeight - recordheightToRemove);
                            }
                        }
                    }

                    VerifyScrollData(constraint, new Size(constraint.Width, estimateSize.Height));

                    // The desired height equals the viewport, so the panel fills the ScrollViewer
                    // and handles overflow through offsets rather than by growing.
                    return new Size(maxWidth, m_viewport.Height);
                }

                return base.MeasureOverride(constraint);
            }

            private void VerifyScrollData(Size viewport, Size extent)
            {
                if (Double.IsInfinity(viewport.Width))
                {
                    // An unbounded dimension takes the extent's size, so that axis has nothing to
                    // scroll.
                    viewport.Width = extent.Width;
                }
                if (Double.IsInfinity(viewport.Height))
                {
                    viewport.Height = extent.Height;
                }

                m_extent = extent;
                m_viewport = viewport;

                // Verify the scroll offset
                m_offset.X = Math.Max(0, Math.Min(m_offset.X, ExtentWidth - ViewportWidth));
                // Offsets are re-clamped whenever extent or viewport changes, so shrinking content
                // cannot leave the view past its end.
                m_offset.Y = Math.Max(0, Math.Min(m_offset.Y, ExtentHeight - ViewportHeight));

                if (ScrollOwner != null)
                {
                    // Tells the ScrollViewer to re-read extent, viewport and offset so its scroll
                    // bars match.
                    ScrollOwner.InvalidateScrollInfo();
                }
            }
        }

        #endregion Probhited method
    }
}
