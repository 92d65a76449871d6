// Stand-in for the WPF toolkit (the framework assembly is not here): a popup drawn as a bubble beside its target.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
namespace Lantedor.Windows.Controls
{
    public class BubblePopup : Popup
    {
        private readonly ContentPresenter m_presenter = new ContentPresenter();

        public BubblePopup()
        {
            StaysOpen = false;
            AllowsTransparency = true;
            Child = new Border
            {
                Background = SystemColors.ControlBrush,
                BorderBrush = SystemColors.ControlDarkBrush,
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(4),
                Padding = new Thickness(4),
                Child = m_presenter
            };
            DesiredPosition = BubblePosition.Below;
        }

        public object BubbleContent
        {
            get { return m_presenter.Content; }
            set { m_presenter.Content = value; }
        }

        public BubblePosition DesiredPosition
        {
            get
            {
                switch (Placement)
                {
                    case PlacementMode.Top: return BubblePosition.Above;
                    case PlacementMode.Left: return BubblePosition.Left;
                    case PlacementMode.Right: return BubblePosition.Right;
                    default: return BubblePosition.Below;
                }
            }
            set
            {
                switch (value)
                {
                    case BubblePosition.Above: Placement = PlacementMode.Top; break;
                    case BubblePosition.Left: Placement = PlacementMode.Left; break;
                    case BubblePosition.Right: Placement = PlacementMode.Right; break;
                    default: Placement = PlacementMode.Bottom; break;
                }
            }
        }
    }
}
