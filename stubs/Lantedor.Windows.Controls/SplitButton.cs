// Stand-in for the WPF toolkit (not available here): a button with a main action (Click) and other actions in its
// context menu, which opens under the button when it is clicked with the right button or Alt+Down is pressed.
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Lantedor.Windows.Controls
{
    public class SplitButton : Button
    {
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (ContextMenu != null && e.SystemKey == Key.Down && Keyboard.Modifiers == ModifierKeys.Alt)
            {
                ContextMenu.PlacementTarget = this;
                ContextMenu.Placement = PlacementMode.Bottom;
                ContextMenu.IsOpen = true;
                e.Handled = true;
                return;
            }
            base.OnKeyDown(e);
        }
    }
}
