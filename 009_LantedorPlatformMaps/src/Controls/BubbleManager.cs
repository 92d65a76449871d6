/*
 * The bubbles of a map host: one tile bubble and one notification bubble at most per view. Tiles closed by the user
 * and tiles that get the focus are told to the host. The tile bubbles of a map that is left (or of views that are
 * hidden while their bubbles are kept open) are kept per map, so the host can open them again where they were.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Items;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using IWorkspace = Lantedor.Workspace.IWorkspace;

namespace Lantedor.Platform.Maps.Controls
{
    public class BubbleManager : IDisposable
    {
        private readonly Dictionary<IMapObjectView, NotificationBubbleHost> m_notificationBubbles = new Dictionary<IMapObjectView, NotificationBubbleHost>();

        public event EventHandler<IMapObjectView> TileClosed;

        public event EventHandler<ITileState> TileGotFocus;

        public Dictionary<IMapObjectView, TileBubbleHost> TileBubbles { get; } = new Dictionary<IMapObjectView, TileBubbleHost>();

        public List<BubbleKeeper> BubbleKeeper { get; } = new List<BubbleKeeper>();

        public IWorkspace Workspace { get; private set; }

        public void Initialize(IWorkspace workspace)
        {
            Workspace = workspace;
        }

        public TileBubbleHost AssignTileBubble(IMapObjectView view, Canvas container)
        {
            TileBubbleHost host;
            if (!TileBubbles.TryGetValue(view, out host))
            {
                host = new TileBubbleHost(container);
                host.TileBox.Closed += (s, e) => TileClosed?.Invoke(this, host.View ?? view);
                host.TileBox.GotKeyboardFocus += (s, e) => TileGotFocus?.Invoke(this, host.TileBox.State);
                TileBubbles.Add(view, host);
            }
            return host;
        }

        public NotificationBubbleHost AssignNotificationBubble(IMapObjectView view, Canvas container)
        {
            NotificationBubbleHost host;
            if (!m_notificationBubbles.TryGetValue(view, out host))
            {
                host = new NotificationBubbleHost(container);
                m_notificationBubbles.Add(view, host);
            }
            return host;
        }

        /// <summary>
        /// Closes the tile and the notification of each view.
        /// </summary>
        public void Detach(IList<IMapObjectView> views)
        {
            foreach (IMapObjectView view in views)
            {
                DetachTile(view, Guid.Empty);
                DetachNotification(view);
            }
        }

        /// <summary>
        /// Closes the tile of a view; when the bubble is to stay open, it is kept for the map to open it again.
        /// </summary>
        public void DetachTile(IMapObjectView view, Guid mapId, bool shouldKeepBubblesOpen = false)
        {
            TileBubbleHost host;
            if (view != null && TileBubbles.TryGetValue(view, out host))
            {
                if (shouldKeepBubblesOpen && mapId != Guid.Empty)
                {
                    Keep(mapId, view, host);
                }
                TileBubbles.Remove(view);
                host.Detach();
            }
        }

        public void DetachNotification(IMapObjectView view)
        {
            NotificationBubbleHost host;
            if (view != null && m_notificationBubbles.TryGetValue(view, out host))
            {
                m_notificationBubbles.Remove(view);
                host.Detach();
            }
        }

        public void DetachNotification(IList<IMapObjectView> views)
        {
            foreach (IMapObjectView view in views)
            {
                DetachNotification(view);
            }
        }

        public void DetachAll()
        {
            DetachAll(Guid.Empty);
        }

        /// <summary>
        /// Closes every bubble; the tile bubbles are kept for the map they were open on.
        /// </summary>
        public void DetachAll(Guid mapId)
        {
            foreach (IMapObjectView view in TileBubbles.Keys.ToList())
            {
                DetachTile(view, mapId, true);
            }
            DetachNotification(m_notificationBubbles.Keys.ToList());
        }

        public bool HasTile(IMapObjectView view)
        {
            return view != null && TileBubbles.ContainsKey(view);
        }

        public bool HasNotification(IMapObjectView view)
        {
            return view != null && m_notificationBubbles.ContainsKey(view);
        }

        public bool HasTopMostNotification(IMapObjectView view)
        {
            NotificationBubbleHost host;
            return view != null && m_notificationBubbles.TryGetValue(view, out host) && host.IsTopMost;
        }

        public bool HasAlarmNotification(IMapObjectView view)
        {
            NotificationBubbleHost host;
            return view != null && m_notificationBubbles.TryGetValue(view, out host) && host.IsAlarm;
        }

        public bool IsMouseOverNotificationBubble(IMapObjectView view)
        {
            NotificationBubbleHost host;
            return view != null && m_notificationBubbles.TryGetValue(view, out host) && host.IsMouseOver;
        }

        /// <summary>
        /// Places every bubble beside its view again.
        /// </summary>
        public void RefreshBubbles()
        {
            foreach (BubbleHost host in TileBubbles.Values.Cast<BubbleHost>().Concat(m_notificationBubbles.Values).ToList())
            {
                host.UpdatePosition();
            }
        }

        /// <summary>
        /// Follows the map when the area it shows changes.
        /// </summary>
        public void UpdateBubbleBounds()
        {
            RefreshBubbles();
        }

        /// <summary>
        /// Shows the selection of the view whose tile opened again.
        /// </summary>
        public void AdjustEntityMapItemEllipse(TileBox tileBox)
        {
            if (tileBox?.AssociatedView is EntityMapItem item)
            {
                item.IsSelected = true;
            }
        }

        public void Dispose()
        {
            foreach (IMapObjectView view in TileBubbles.Keys.ToList())
            {
                DetachTile(view, Guid.Empty);
            }
            DetachNotification(m_notificationBubbles.Keys.ToList());
            BubbleKeeper.Clear();
        }

        private void Keep(Guid mapId, IMapObjectView view, TileBubbleHost host)
        {
            BubbleKeeper keeper = BubbleKeeper.FirstOrDefault(k => k.MapId == mapId);
            if (keeper == null)
            {
                keeper = new BubbleKeeper(mapId);
                BubbleKeeper.Add(keeper);
            }
            keeper.PreviousBubbles[view] = host.Bubble;
        }
    }
}
