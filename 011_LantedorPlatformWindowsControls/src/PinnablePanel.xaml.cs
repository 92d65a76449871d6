using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// A pinnable panel is a user control allowing you to display a piece of content. This same content view can have 2 states:
    /// - It can be temporarily opened from the border of the screen as an overlay on top of the main content. In this state, the content is either closed (not visible) or
    ///   floating above the main content at a user defined size and position. This is very useful for applications that try to provide maximum screen space for the main content
    /// - It can be permanently open from the border of the screen and take the full height of the window, leaving less space to the main content. When the content is visible
    ///   from the side of the application, this new state is denoted by the term "Pinned"
    /// </summary>
    public partial class PinnablePanel : UserControl
    {
        #region Dependency properties

        /// <summary>
        /// Gets or sets the main framework element
        /// </summary>
        public FrameworkElement MainContent
        {
            get { return (FrameworkElement)GetValue(MainContentProperty); }
            set { SetValue(MainContentProperty, value); }
        }

        /// <summary>
        /// Gets or sets the pinnable framework element
        /// </summary>
        public FrameworkElement PinnableContent
        {
            get { return (FrameworkElement)GetValue(PinnableContentProperty); }
            set { SetValue(PinnableContentProperty, value); }
        }

        /// <summary>
        /// Gets or sets the current state of the pinnable content.
        /// </summary>
        public bool IsPinned
        {
            get { return (bool)GetValue(IsPinnedProperty); }
            set { SetValue(IsPinnedProperty, value); }
        }

        /// <summary>
        /// Gets or sets the maximized state of the pinnable content.
        /// </summary>
        public bool IsMaximized
        {
            get { return (bool)GetValue(IsMaximizedProperty); }
            set { SetValue(IsMaximizedProperty, value); }
        }

        /// <summary>
        /// Gets or sets if we want animate between the 2 state of the pinnable content.
        /// </summary>
        public bool IsAnimated
        {
            get { return (bool)GetValue(IsAnimatedProperty); }
            set { SetValue(IsAnimatedProperty, value); }
        }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Rectangle of when PinnableContent is not pinned
        /// </summary>
        public double FloatLeft
        {
            get { return Canvas.GetLeft(m_floatingControl); }
            set { Canvas.SetLeft(m_floatingControl, value); }
        }

        /// <summary>
        /// Rectangle of when PinnableContent is not pinned
        /// </summary>
        public double FloatTop
        {
            get { return Canvas.GetTop(m_floatingControl); }
            set { Canvas.SetTop(m_floatingControl, value); }
        }

        /// <summary>
        /// Rectangle of when PinnableContent is not pinned
        /// </summary>
        public double FloatWidth
        {
            get { return m_floatingControl.ActualWidth; }
            set { m_floatingControl.Width = value; }
        }

        /// <summary>
        /// Rectangle of when PinnableContent is not pinned
        /// </summary>
        public double FloatHeight
        {
            get { return m_floatingControl.ActualHeight; }
            set { m_floatingControl.Height = value; }
        }

        /// <summary>
        /// Gets the visiblity state of the pinnable content.
        /// </summary>
        public bool IsDisplayed
        {
            get { return m_floatingControl.IsVisible || IsPinned; }
        }

        /// <summary>
        /// The main content of the pinnable panel.
        /// </summary>
        public static readonly DependencyProperty MainContentProperty = DependencyProperty.Register("MainContent", typeof(FrameworkElement), typeof(PinnablePanel), new PropertyMetadata(null));

        /// <summary>
        /// The pinnable content of the pinnable panel.
        /// </summary>
        public static readonly DependencyProperty PinnableContentProperty = DependencyProperty.Register("PinnableContent", typeof(FrameworkElement), typeof(PinnablePanel), new PropertyMetadata(null));

        /// <summary>
        /// The pinned property.
        /// </summary>
        public static readonly DependencyProperty IsPinnedProperty = DependencyProperty.Register("IsPinned", typeof(bool), typeof(PinnablePanel), new PropertyMetadata(false, OnIsPinnedPropertyChanged));

        /// <summary>
        /// Property that permit to maximize the width of the pinnable content.
        /// </summary>
        public static readonly DependencyProperty IsMaximizedProperty = DependencyProperty.Register("IsMaximized", typeof(bool), typeof(PinnablePanel), new PropertyMetadata(false, OnIsMaximizedPropertyChanged));

        /// <summary>
        /// Property indicating that animations needs to be activated for the state transition.
        /// </summary>
        public static readonly DependencyProperty IsAnimatedProperty = DependencyProperty.Register("IsAnimated", typeof(bool), typeof(PinnablePanel), new PropertyMetadata(false));

        /// <summary>
        /// Property that gets or sets the title
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(PinnablePanel), new PropertyMetadata(null));

        #endregion

        #region Variables

        private Point m_startDrag;
        private Rect m_persistedFloatBounds;
        private double m_persistedPinnedWidth;
        private readonly ThicknessAnimation m_animFloating;
        private readonly ThicknessAnimation m_animMain;
        private readonly Storyboard m_story;

        #endregion

        #region Events and delegates

        /// <summary>
        /// Occurs when the pinnable panel is closed.
        /// </summary>
        public event EventHandler PinnableContentClosed;

        #endregion

        #region Constructors and initializers

        /// <summary>
        /// Initializes a new instance of the <see cref="PinnablePanel"/> class.
        /// </summary>
        public PinnablePanel()
        {
            InitializeComponent();
            InitializeBorders();

            m_persistedPinnedWidth = 240;

            m_animFloating = new ThicknessAnimation();
            m_animFloating.Duration = TimeSpan.FromMilliseconds(200);
            m_animFloating.EasingFunction = new PowerEase { EasingMode = EasingMode.EaseInOut };
            m_animFloating.FillBehavior = FillBehavior.Stop;
            Storyboard.SetTarget(m_animFloating, m_floatingControl);
            Storyboard.SetTargetProperty(m_animFloating, new PropertyPath("Margin"));

            m_animMain = new ThicknessAnimation();
            m_animMain.Duration = TimeSpan.FromMilliseconds(200);
            m_animMain.EasingFunction = new PowerEase { EasingMode = EasingMode.EaseInOut };
            m_animMain.FillBehavior = FillBehavior.Stop;
            Storyboard.SetTarget(m_animMain, m_mainContent);
            Storyboard.SetTargetProperty(m_animMain, new PropertyPath("Margin"));

            m_story = new Storyboard();
            m_story.Children.Add(m_animFloating);
            m_story.Children.Add(m_animMain);
            m_story.Completed += OnStoryCompleted;
        }

        /// <summary>
        /// Initializes the specified main content and pinnable content.
        /// </summary>
        /// <param name="mainContent">The main content.</param>
        /// <param name="pinnedElement">The pinnable element element.</param>
        public void Initialize(FrameworkElement mainContent, FrameworkElement pinnedElement)
        {
            if (mainContent != null)
            {
                if (mainContent.Parent is Panel)
                {
                    (mainContent.Parent as Panel).Children.Remove(mainContent);
                }
                else if (mainContent.Parent is Decorator)
                {
                    (mainContent.Parent as Decorator).Child = null;
                }
            }

            MainContent = mainContent;
            PinnableContent = pinnedElement;
        }

        #endregion

        /// <summary>
        /// Must be called when the pinnable content is displayed
        /// </summary>
        public void ShowPinnableContent()
        {
            m_floatingControl.Visibility = Visibility.Visible;

            if (IsPinned && m_pinnedColumn.Width.Value == 0)
            {
                m_pinnedColumn.Width = new GridLength(m_persistedPinnedWidth);
                m_pinnedColumn.MinWidth = 200;
            }

            RefreshVisuals();
            ValidatePosition();
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            ValidatePosition();
        }

        #region DependencyPropery handlers

        private static void OnIsPinnedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PinnablePanel pinnablePanel = d as PinnablePanel;
            if (pinnablePanel != null)
                pinnablePanel.OnIsPinnedChanged();
        }

        private void OnIsPinnedChanged()
        {
            if (IsPinned && !m_mainGrid.Children.Contains(m_floatingControl))
            {
                // Persist floating state
                m_persistedFloatBounds = new Rect(FloatLeft, FloatTop, FloatWidth, FloatHeight);

                // Step 1 - Move m_floatingControl back to the main content area.
                m_floatingCanvas.Children.Remove(m_floatingControl);
                m_mainGrid.Children.Add(m_floatingControl);
                Grid.SetColumn(m_floatingControl, 2);
                m_floatingControl.ClearValue(WidthProperty);
                m_floatingControl.ClearValue(HeightProperty);

                //Restore pinned state
                m_pinnedColumn.Width = new GridLength(m_persistedPinnedWidth);
                m_pinnedColumn.MinWidth = 200;

                // Step 2 - Animate the transition.
                if (IsAnimated)
                {
                    m_animMain.From = new Thickness(0, 0, -m_persistedPinnedWidth, 0);
                    m_animMain.To = new Thickness(0);
                    m_animFloating.From = new Thickness(FloatLeft + m_persistedPinnedWidth - m_mainGrid.ActualWidth, FloatTop, m_mainGrid.ActualWidth - (FloatLeft + FloatWidth), m_mainGrid.ActualHeight - (FloatTop + FloatHeight));
                    m_animFloating.To = new Thickness(0);

                    m_story.Begin();
                }
                else
                {
                    OnStoryCompleted(this, null);
                }
            }
            else if (!IsPinned && !m_floatingCanvas.Children.Contains(m_floatingControl))
            {
                // Persist pinned width
                if (!IsMaximized)
                    m_persistedPinnedWidth = m_pinnedColumn.ActualWidth;

                // Step 1 - Disable splitter
                m_splitter.Visibility = Visibility.Hidden;

                // Step 2 - Animate the transition.
                if (IsAnimated)
                {
                    m_animMain.From = new Thickness(0);
                    m_animMain.To = new Thickness(0, 0, -m_persistedPinnedWidth, 0);
                    m_animFloating.From = new Thickness(0);
                    m_animFloating.To = new Thickness(m_persistedFloatBounds.Left + m_persistedPinnedWidth - m_mainGrid.ActualWidth, m_persistedFloatBounds.Top, m_mainGrid.ActualWidth - (m_persistedFloatBounds.Left + m_persistedFloatBounds.Width), m_mainGrid.ActualHeight - (m_persistedFloatBounds.Top + m_persistedFloatBounds.Height));

                    m_story.Begin();
                }
                else
                {
                    OnStoryCompleted(this, null);
                }
            }
        }

        private static void OnIsMaximizedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PinnablePanel pinnablePanel = d as PinnablePanel;
            if (pinnablePanel != null)
                pinnablePanel.OnIsMaximizedChanged();
        }

        private void OnIsMaximizedChanged()
        {
            // The display window is filling the pinnable panel's whole window
            if (IsMaximized)
            {
                // Pinned
                if (IsPinned)
                {
                    // Persist pinned width
                    m_persistedPinnedWidth = m_pinnedColumn.ActualWidth;

                    m_pinnedColumn.Width = new GridLength(m_floatingCanvas.ActualWidth);
                }
                // Floating
                else
                {
                    // Persist floating bouds
                    m_persistedFloatBounds = new Rect(FloatLeft, FloatTop, FloatWidth, FloatHeight);

                    FloatLeft = 0;
                    FloatTop = 0;
                    FloatWidth = m_floatingCanvas.ActualWidth;
                    FloatHeight = m_floatingCanvas.ActualHeight;
                }
            }
            // Restore to saved size
            else
            {
                if (IsPinned)
                {
                    m_pinnedColumn.Width = new GridLength(m_persistedPinnedWidth);
                    m_pinnedColumn.MinWidth = 200;
                }
                else
                {
                    FloatLeft = m_persistedFloatBounds.Left;
                    FloatTop = m_persistedFloatBounds.Top;
                    FloatWidth = m_persistedFloatBounds.Width;
                    FloatHeight = m_persistedFloatBounds.Height;
                }
            }
        }

        #endregion

        /// <summary>
        /// Called when the close button is pressed.
        /// </summary>
        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            m_floatingControl.Visibility = Visibility.Collapsed;

            // To prevent the splitter to be restored when the full scren canvas is displayed and Alt+Tab is used to restore the splitter..
            m_pinnedColumn.Width = new GridLength(0, GridUnitType.Pixel);
            m_pinnedColumn.MinWidth = 0;

            // Notify the widget that it must be destroyed.
            if (PinnableContentClosed != null)
                PinnableContentClosed(this, null);
        }

        /// <summary>
        /// Called when the maximize button is pressed.
        /// </summary>
        private void OnMaximizeClick(object sender, RoutedEventArgs e)
        {
            IsMaximized = !IsMaximized;
        }

        /// <summary>
        /// Called when the pin button is pressed.
        /// </summary>
        private void OnPinClick(object sender, RoutedEventArgs e)
        {
            IsPinned = !IsPinned;
        }

        /// <summary>
        /// Handle Animation's story completed.
        /// </summary>
        private void OnStoryCompleted(object sender, EventArgs e)
        {
            if (IsPinned)
            {
                m_splitter.Visibility = Visibility.Visible;
            }
            else
            {
                // Step 1 - Remove the control from the grid
                m_floatingControl.Margin = new Thickness();
                m_mainGrid.Children.Remove(m_floatingControl);
                m_floatingControl.ClearValue(Grid.ColumnProperty);
                m_floatingCanvas.Children.Add(m_floatingControl);

                // Step 2 - Hide the control
                m_pinnedColumn.Width = new GridLength(0, GridUnitType.Pixel);
                m_pinnedColumn.MinWidth = 0;

                // Step 3 - Restore bounds on the m_floatingControl
                FloatLeft = m_persistedFloatBounds.Left;
                FloatTop = m_persistedFloatBounds.Top;
                FloatWidth = m_persistedFloatBounds.Width;
                FloatHeight = m_persistedFloatBounds.Height;

                // Step 4 - Validate position of the main content window.
                ValidatePosition();
            }

            RefreshVisuals();
        }

        private void OnBorderMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Nothing to do when the panel is pinned
            if (IsPinned)
                return;

            Border border = sender as Border;
            if (border == null)
                return;

            m_startDrag = PointToScreen(e.GetPosition(m_floatingCanvas));
            border.CaptureMouse();
        }

        private void OnBorderMouseLeftButtonUp(object sender, MouseEventArgs e)
        {
            Border border = sender as Border;
            if (border == null)
                return;

            border.ReleaseMouseCapture();
        }

        private void OnBorderMouseMove(object sender, MouseEventArgs e)
        {
            Border border = sender as Border;
            if (border == null)
                return;

            if (border.IsMouseCaptured)
            {
                PerformResize(PointToScreen(e.GetPosition(m_floatingCanvas)), border);
            }
        }

        private void OnTitleBarMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Nothing to do when the panel is pinned
            if (IsPinned)
                return;

            Border border = sender as Border;
            if (border == null)
                return;

            border.MouseMove += OnTitleBarMouseMove;
            border.MouseLeftButtonUp += OnTitleBarMouseLeftButtonUp;

            m_startDrag = e.GetPosition(m_floatingCanvas);
            border.CaptureMouse();
        }

        private void OnTitleBarMouseMove(object sender, MouseEventArgs e)
        {
            Border border = sender as Border;
            if (border == null)
                return;

            if (!border.IsMouseCaptured)
                return;

            Point mousePos = e.GetPosition(m_floatingCanvas);
            double xDelta = mousePos.X - m_startDrag.X;
            double yDelta = mousePos.Y - m_startDrag.Y;

            xDelta = RestrictMoveHorizontal(xDelta);
            yDelta = RestrictMoveVertical(yDelta);

            m_startDrag.X += xDelta;
            m_startDrag.Y += yDelta;

            FloatLeft += xDelta;
            FloatTop += yDelta;
        }

        private void OnTitleBarMouseLeftButtonUp(object sender, MouseEventArgs e)
        {
            Border border = sender as Border;
            if (border == null)
                return;

            border.ReleaseMouseCapture();
            border.MouseLeftButtonUp -= OnTitleBarMouseLeftButtonUp;
            border.MouseMove -= OnTitleBarMouseMove;
        }

        private void PerformResize(Point ptMousePosition, Border border)
        {
            double xDelta = ptMousePosition.X - m_startDrag.X;
            double yDelta = ptMousePosition.Y - m_startDrag.Y;

            // Resize left
            if (border == m_resizeLeft)
            {
                xDelta = RestrictLeftResize(xDelta);
                m_startDrag.X += xDelta;
                FloatLeft += xDelta;
                FloatWidth -= xDelta;
            }
            // Resize top left
            else if (border == m_resizeTopLeft)
            {
                xDelta = RestrictLeftResize(xDelta);
                m_startDrag.X += xDelta;
                yDelta = RestrictTopResize(yDelta);
                m_startDrag.Y += yDelta;
                FloatLeft += xDelta;
                FloatTop += yDelta;
                FloatWidth -= xDelta;
                FloatHeight -= yDelta;
            }
            // Resize top
            else if (border == m_resizeTop)
            {
                yDelta = RestrictTopResize(yDelta);
                m_startDrag.Y += yDelta;
                FloatTop += yDelta;
                FloatHeight -= yDelta;
            }
            // Resize top right
            else if (border == m_resizeTopRight)
            {
                xDelta = RestrictRightResize(xDelta);
                m_startDrag.X += xDelta;
                yDelta = RestrictTopResize(yDelta);
                m_startDrag.Y += yDelta;
                FloatTop += yDelta;
                FloatWidth += xDelta;
                FloatHeight -= yDelta;
            }
            // Resize right
            else if (border == m_resizeRight)
            {
                xDelta = RestrictRightResize(xDelta);
                m_startDrag.X += xDelta;
                FloatWidth += xDelta;
            }
            // Resize bottom right
            else if (border == m_resizeBottomRight)
            {
                xDelta = RestrictRightResize(xDelta);
                m_startDrag.X += xDelta;
                yDelta = RestrictBottomResize(yDelta);
                m_startDrag.Y += yDelta;
                FloatWidth += xDelta;
                FloatHeight += yDelta;
            }
            // Resize bottom
            else if (border == m_resizeBottom)
            {
                yDelta = RestrictBottomResize(yDelta);
                m_startDrag.Y += yDelta;
                FloatHeight += yDelta;
            }
            // Resize bottom left
            else if (border == m_resizeBottomLeft)
            {
                xDelta = RestrictLeftResize(xDelta);
                m_startDrag.X += xDelta;
                yDelta = RestrictBottomResize(yDelta);
                m_startDrag.Y += yDelta;
                FloatLeft += xDelta;
                FloatWidth -= xDelta;
                FloatHeight += yDelta;
            }
        }

        private double RestrictMoveHorizontal(double xDelta)
        {
            // Restrict left side
            if (FloatLeft + xDelta < 0)
                xDelta = -FloatLeft;

            if (FloatLeft + FloatWidth + xDelta > m_floatingCanvas.ActualWidth)
                xDelta = m_floatingCanvas.ActualWidth - (FloatLeft + FloatWidth);

            return xDelta;
        }

        private double RestrictMoveVertical(double yDelta)
        {
            // Restrict top side
            if (FloatTop + yDelta < 0)
                yDelta = -FloatTop;

            if (FloatTop + FloatHeight + yDelta > m_floatingCanvas.ActualHeight)
                yDelta = m_floatingCanvas.ActualHeight - (FloatTop + FloatHeight);

            return yDelta;
        }

        private double RestrictLeftResize(double xDelta)
        {
            // MinWidth
            if (FloatWidth - xDelta < m_floatingControl.MinWidth)
                xDelta = FloatWidth - m_floatingControl.MinWidth;

            // Left
            if (FloatLeft + xDelta < 0)
                xDelta = -FloatLeft;

            return xDelta;
        }

        private double RestrictTopResize(double yDelta)
        {
            // MinHeight
            if (FloatHeight - yDelta < m_floatingControl.MinHeight)
                yDelta = FloatHeight - m_floatingControl.MinHeight;

            // Top
            if (FloatTop + yDelta < 0)
                yDelta = -FloatTop;

            return yDelta;
        }

        private double RestrictRightResize(double xDelta)
        {
            // MinWidth
            if (FloatWidth + xDelta < m_floatingControl.MinWidth)
                xDelta = m_floatingControl.MinWidth - FloatWidth;

            // Right
            if (FloatLeft + FloatWidth + xDelta > m_floatingCanvas.ActualWidth)
                xDelta = m_floatingCanvas.ActualWidth - (FloatLeft + FloatWidth);

            return xDelta;
        }

        private double RestrictBottomResize(double yDelta)
        {
            // MinHeight
            if (FloatHeight + yDelta < m_floatingControl.MinHeight)
                yDelta = m_floatingControl.MinHeight - FloatHeight;

            // Bottom
            if (FloatTop + FloatHeight + yDelta > m_floatingCanvas.ActualHeight)
                yDelta = m_floatingCanvas.ActualHeight - (FloatTop + FloatHeight);

            return yDelta;
        }

        private void InitializeBorders()
        {
            InitializeBorder(m_resizeTopLeft);
            InitializeBorder(m_resizeTop);
            InitializeBorder(m_resizeTopRight);
            InitializeBorder(m_resizeLeft);
            InitializeBorder(m_resizeRight);
            InitializeBorder(m_resizeBottomLeft);
            InitializeBorder(m_resizeBottom);
            InitializeBorder(m_resizeBottomRight);
        }

        private void InitializeBorder(Border border)
        {
            border.Background = Brushes.Transparent;
            border.MouseMove += OnBorderMouseMove;
            border.MouseLeftButtonDown += OnBorderMouseLeftButtonDown;
            border.MouseLeftButtonUp += OnBorderMouseLeftButtonUp;
        }

        private void RefreshVisuals()
        {
            // Adjust window border
            m_floatingBorder.BorderThickness = new Thickness(IsPinned ? 0 : 1);
        }

        /// <summary>
        /// Validates the position and size of the popup to ensure it doesn't spill outside the area available for it.
        /// In other words, the popup may be shrunk, or moved by any delta.
        /// Note that the size can't go below the MinWidth/MinHeight.
        /// </summary>
        private void ValidatePosition()
        {
            // When the widget is pinned, the position is already "perfect"
            if (IsPinned || m_floatingControl.Visibility == Visibility.Collapsed)
                return;

            // Make sure size respects bounds
            double width = Math.Min(FloatWidth, m_floatingCanvas.ActualWidth);
            if (FloatWidth > m_floatingCanvas.ActualWidth)
                FloatWidth = m_floatingCanvas.ActualWidth;

            double height = Math.Min(FloatHeight, m_floatingCanvas.ActualHeight);
            if (FloatHeight > m_floatingCanvas.ActualHeight)
                FloatHeight = m_floatingCanvas.ActualHeight;

            // Make sure position respects bounds
            if (FloatLeft + width > m_floatingCanvas.ActualWidth)
                FloatLeft = m_floatingCanvas.ActualWidth - width;

            if (FloatTop + height > m_floatingCanvas.ActualHeight)
                FloatTop = m_floatingCanvas.ActualHeight - height;
        }
    }
}
