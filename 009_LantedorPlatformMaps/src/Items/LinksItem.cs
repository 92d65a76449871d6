/*
 * Base of the map items that hold links to maps or entities: a click opens a box that lists them (when there are
 * some), and a click on a link shows that map, or the map of that entity, in the map host. Subclasses answer the mouse
 * entering and leaving them.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Maps.Items
{
    public abstract class LinksItem : IdentityItem, ILinksItem
    {
        private Popup m_linksBox;

        protected LinksItem(MapObject mapObject)
            : base(mapObject)
        {
        }

        /// <summary>
        /// The maps or entities the item links to.
        /// </summary>
        public ObservableCollection<Guid> Links { get; } = new ObservableCollection<Guid>();

        public bool IsLinksBoxOpen => m_linksBox != null && m_linksBox.IsOpen;

        /// <summary>
        /// Whether the item stands for its entity (its events and state are shown on it).
        /// </summary>
        public virtual bool SupportsIdentity => false;

        protected virtual bool HandleMouseEnter()
        {
            return false;
        }

        protected virtual bool HandleMouseLeave()
        {
            return false;
        }

        /// <summary>
        /// Opens (or closes) the box of links; false when the item has no links.
        /// </summary>
        protected override bool HandleSingleClick()
        {
            if (Links.Count == 0)
            {
                return base.HandleSingleClick();
            }
            if (IsLinksBoxOpen)
            {
                m_linksBox.IsOpen = false;
                return true;
            }
            var list = new StackPanel();
            foreach (Guid link in Links.ToList())
            {
                var button = new Button { Content = Proxy?.EntityManager.GetEntity<IBOEntity>(link)?.Name ?? link.ToString() };
                button.Click += (sender, e) => OpenLink(link);
                list.Children.Add(button);
            }
            m_linksBox = new Popup { Child = new Border { Child = list, Background = System.Windows.SystemColors.ControlBrush }, PlacementTarget = this, StaysOpen = false, IsOpen = true };
            return true;
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            e.Handled |= HandleMouseEnter();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            e.Handled |= HandleMouseLeave();
        }

        private void OpenLink(Guid link)
        {
            m_linksBox.IsOpen = false;
            if (MapHost == null)
            {
                return;
            }
            if (Proxy?.EntityManager.GetEntity<IBOSupportMaps>(link) != null || Proxy?.EntityManager.GetEntity<IBOMap>(link) != null)
            {
                MapHost.MapId = link;
            }
            else
            {
                MapHost.FindAndZoomOnEntity(link, null, true);
            }
        }
    }
}
