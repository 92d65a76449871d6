/*
 * One entry of a toolbar button group's popup: a titled icon that runs a command.
 */
using System.Windows.Input;
using System.Windows.Media;

namespace Lantedor.Platform.Maps.Designer.ToolbarItems
{
    public class ButtonGroupToolbarElement
    {
        public ButtonGroupToolbarElement(string title, ImageSource icon, ICommand command)
        {
            Title = title;
            Icon = icon;
            Command = command;
        }

        public string Title { get; }

        public ImageSource Icon { get; }

        public ICommand Command { get; }
    }
}
