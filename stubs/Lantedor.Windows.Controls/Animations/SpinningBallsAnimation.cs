// Stand-in for the WPF toolkit (the framework assembly is not here): balls turning in a circle, shown while something loads.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
namespace Lantedor.Windows.Controls.Animations
{
    public class SpinningBallsAnimation : Canvas
    {
        public static readonly DependencyProperty BallsColorProperty = DependencyProperty.Register("BallsColor", typeof(Brush), typeof(SpinningBallsAnimation), new PropertyMetadata(Brushes.Gray, OnPropertyBallsColorChanged));

        private const int BallCount = 8;
        private readonly RotateTransform m_rotation = new RotateTransform();

        public SpinningBallsAnimation()
        {
            Width = 32;
            Height = 32;
            RenderTransformOrigin = new Point(0.5, 0.5);
            RenderTransform = m_rotation;
            for (int i = 0; i < BallCount; i++)
            {
                double angle = 2 * Math.PI * i / BallCount;
                var ball = new Ellipse { Width = 6, Height = 6, Fill = Brushes.Gray, Opacity = 0.3 + 0.7 * i / BallCount };
                SetLeft(ball, 13 + 12 * Math.Cos(angle));
                SetTop(ball, 13 + 12 * Math.Sin(angle));
                Children.Add(ball);
            }
            IsVisibleChanged += OnIsVisibleChanged;
        }

        public Brush BallsColor
        {
            get { return (Brush)GetValue(BallsColorProperty); }
            set { SetValue(BallsColorProperty, value); }
        }

        private static void OnPropertyBallsColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            foreach (Shape ball in ((SpinningBallsAnimation)d).Children)
            {
                ball.Fill = (Brush)e.NewValue;
            }
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                m_rotation.BeginAnimation(RotateTransform.AngleProperty, new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1))) { RepeatBehavior = RepeatBehavior.Forever });
            }
            else
            {
                m_rotation.BeginAnimation(RotateTransform.AngleProperty, null);
            }
        }
    }
}
