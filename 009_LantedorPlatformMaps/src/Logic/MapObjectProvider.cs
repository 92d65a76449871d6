/*
 * The provider of the map objects saved on the maps of the directory. A query reads the objects of the map, makes
 * each one from its type id and saved data, and keeps those in the area shown (every one when no area is given).
 * When a map of the directory changes, its objects are read again and the objects added, removed or changed are
 * told to the maps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Epsilon.Common.Interfaces.SharedComponents;
using Lantedor.Mapping.Interface;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Interfaces;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Routables.Events;
using IMapObject = Lantedor.Platform.Interfaces.Maps.IMapObject;

namespace Lantedor.Platform.Maps.Logic
{
    public sealed class MapObjectProvider : MapObjectProviderBase, ISharedComponent
    {
        public static readonly Guid ProviderId = new Guid("{0C6E3D1B-5A27-4F8E-B9C4-7D2A1E6F3B58}");

        /// <summary>
        /// The objects last read, with their saved data, per map and object.
        /// </summary>
        private readonly Dictionary<Guid, Dictionary<Guid, KeyValuePair<string, IMapObject>>> m_known = new Dictionary<Guid, Dictionary<Guid, KeyValuePair<string, IMapObject>>>();

        public override Guid UniqueId => ProviderId;

        public bool IsInUse => Workspace != null;

        public event EventHandler IsInUseChanged;

        protected override void Initialize()
        {
            IsInUseChanged?.Invoke(this, EventArgs.Empty);
        }

        public override IList<IMapObject> Query(MapObjectBuilderContext context)
        {
            IBOMap map = Proxy?.EntityManager.GetEntity<IBOMap>(context.MapId);
            if (map == null)
            {
                return EmptyList;
            }
            return Read(map).Where(item => IsInArea(item, context.ViewArea)).ToList();
        }

        /// <summary>
        /// True when the object lies in the area (always when the area is empty).
        /// </summary>
        public static bool IsInArea(IMapObject item, LatLngRectangle area)
        {
            if (area.TopLeft == area.BottomRight)
            {
                return true;
            }
            var multiplePoints = item as IMultiplePoints;
            return multiplePoints != null ? multiplePoints.IsPartOfArea(area) : area.Contains(item.Latitude, item.Longitude);
        }

        protected override void SubscribeProxy()
        {
            if (Proxy != null)
            {
                Proxy.EntityManager.EntityInvalidated += OnEntityInvalidated;
            }
        }

        protected override void UnsubscribeProxy()
        {
            if (Proxy != null)
            {
                Proxy.EntityManager.EntityInvalidated -= OnEntityInvalidated;
            }
        }

        /// <summary>
        /// The map objects saved on a map: those read before are kept (their saved data read again when it changed),
        /// the others are made from their type id and saved data. The objects whose data changed are added to the list
        /// given.
        /// </summary>
        private IList<IMapObject> Read(IBOMap map, IList<IMapObject> changed = null)
        {
            Dictionary<Guid, KeyValuePair<string, IMapObject>> before;
            lock (m_known)
            {
                m_known.TryGetValue(map.EntityGuid, out before);
            }
            var items = new List<IMapObject>();
            var known = new Dictionary<Guid, KeyValuePair<string, IMapObject>>();
            foreach (var saved in map.MapObjects)
            {
                KeyValuePair<string, IMapObject> entry;
                IMapObject item;
                if (before != null && before.TryGetValue(saved.Guid, out entry))
                {
                    item = entry.Value;
                    if (entry.Key != saved.Data)
                    {
                        item.BeginUpdate(false);
                        Fill(item, map, saved);
                        item.EndUpdate();
                        changed?.Add(item);
                    }
                }
                else
                {
                    item = MapObjectFactory.CreateMapObject(saved.Type);
                    if (item == null)
                    {
                        continue;
                    }
                    item.Initialize(Workspace, this);
                    item.SetInitialParameters(saved.Guid, map.EntityGuid);
                    Fill(item, map, saved);
                }
                if (item.IsValid())
                {
                    items.Add(item);
                    known[saved.Guid] = new KeyValuePair<string, IMapObject>(saved.Data, item);
                }
            }
            lock (m_known)
            {
                m_known[map.EntityGuid] = known;
            }
            return items;
        }

        private static void Fill(IMapObject item, IBOMap map, Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IMapObject saved)
        {
            if (!item.Deserialize(map.EntityGuid, saved.Data))
            {
                item.Latitude = saved.Latitude;
                item.Longitude = saved.Longitude;
                item.RelativeWidth = saved.RelativeWidth;
                item.RelativeHeight = saved.RelativeHeight;
                item.Rotation = saved.Rotation;
                item.ZIndex = saved.ZIndex;
            }
            if (!item.Link.HasValue && saved.Link.HasValue)
            {
                item.Link = saved.Link;
            }
        }

        private void OnEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            foreach (EventUpdateData update in e.Updates.Where(u => u.EntityType == EntityType.Map))
            {
                Dictionary<Guid, KeyValuePair<string, IMapObject>> before;
                lock (m_known)
                {
                    if (!m_known.TryGetValue(update.EntityGuid, out before))
                    {
                        continue;
                    }
                }
                IBOMap map = Proxy.EntityManager.GetEntity<IBOMap>(update.EntityGuid);
                var changed = new List<IMapObject>();
                IList<IMapObject> items = map != null ? Read(map, changed) : new List<IMapObject>();
                var added = items.Where(i => !before.ContainsKey(i.Guid)).ToList();
                var removed = before.Where(b => items.All(i => i.Guid != b.Key)).Select(b => b.Value.Value).ToList();
                if (map == null)
                {
                    lock (m_known)
                    {
                        m_known.Remove(update.EntityGuid);
                    }
                }
                if (added.Count > 0 || changed.Count > 0 || removed.Count > 0)
                {
                    OnInvalidated(new InvalidatedEventArgs(new[] { update.EntityGuid }, added, removed, changed));
                }
            }
        }
    }
}
