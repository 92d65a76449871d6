/*
 * Context menu entry of an entity's map item that stops (or resumes) showing the entity's events on
 * the map host: its header tells which of the two a click does.
 */
using System;
using System.Windows.Controls;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Platform.Maps.Controls.Menu
{
    internal sealed class HideEventsMenuItem : MenuItem
    {
        private const int HideEventsText = 13182;
        private const int ShowEventsText = 13183;

        private readonly IMapHost m_mapHost;
        private readonly IMapObjectView m_view;

        public HideEventsMenuItem(IMapHost mapHost, IMapObjectView view, Guid entityId)
        {
            m_mapHost = mapHost;
            m_view = view;
            EntityId = entityId;
            Header = TLanguage.GetString(mapHost.AreEventsHidden(view) ? ShowEventsText : HideEventsText);
        }

        public Guid EntityId { get; }

        protected override void OnClick()
        {
            base.OnClick();
            if (m_mapHost.AreEventsHidden(m_view))
            {
                m_mapHost.ShowEvents(m_view);
            }
            else
            {
                m_mapHost.HideEvents(m_view);
            }
        }
    }
}
