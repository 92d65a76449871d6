/*
 * A bubble that shows a tile (a content group) beside a view of the map host.
 */
using System.Windows.Controls;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Platform.Maps.Controls
{
    public class TileBubbleHost : BubbleHost
    {
        public TileBubbleHost(Canvas container)
            : base(container)
        {
            TileBox = new TileBox();
        }

        public TileBox TileBox { get; }

        public void Attach(IMapObjectView view, MapHost host, ITileContentGroup content)
        {
            TileBox.AssociateView(view);
            TileBox.State.Content = content;
            Show(view, host, TileBox);
        }

        public override void Detach()
        {
            TileBox.State.Content = null;
            base.Detach();
        }
    }
}
