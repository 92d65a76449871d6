// Stand-in for the directory client (the directory server is not rebuilt here): an action configured on an event of an
// entity of the in-process directory, from its element <eventToAction id="1" actionType="..."/>.
using System.Xml.Linq;
using Lantedor.Sentinel.Common.Interfaces;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables.Actions;

namespace Lantedor.DirectoryServer
{
    public sealed class ActionEventInfo : IActionEventInfo
    {
        public ActionEventInfo(XElement element)
        {
            ID = (int)element.Attribute("id");
            Action = new RoutableAction((ActionType)System.Enum.Parse(typeof(ActionType), (string)element.Attribute("actionType"), true));
        }

        public int ID { get; }

        public RoutableAction Action { get; }
    }
}
