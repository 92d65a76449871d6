/*
 * Maps a security entity's live state to the brush and visibility of its map shape, using a list
 * of MapItemStateColor entries keyed by an integer State. GetShapeColor and GetVisibility look up
 * the entity through the proxy and pass it to a zone, input or intrusion-area helper based on its
 * EntityType. Each helper fetches the entity again, builds an integer key from its states and
 * takes the first entry with that key. Intrusion areas try an alarm key (State minus 100) before
 * the arming key, while zones use a combined numbering of arming and zone states that is rebuilt
 * on every call. When nothing matches, colour falls back to the caller's background brush and
 * visibility falls back to true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using System.Windows.Media;

namespace Lantedor.Platform.Maps.Helpers
{
    /// <summary>
    /// No state is kept between calls. A colour call that finds an entry builds a new
    /// SolidColorBrush each time, while every fallback hands back the caller's own backgroundColor
    /// instance.
    /// </summary>
    internal static class ItemColorHelper
    {
        public static Brush GetIntrusionAreaStateColor(IDatastoreProxy proxy, Guid entityId, List<MapItemStateColor> stateColors, Brush backgroundColor)
        {
            var intrusionArea = proxy.EntityManager.GetEntity<IBOIntrusionArea>(entityId);
            if (intrusionArea != null && stateColors != null)
            {
                // A disarmed area gets the background before any alarm entry is checked, so an
                // alarm colour shows only in other arming states. The visibility method below
                // makes no such exception.
                if (intrusionArea.ArmingState == ArmingState.Disarmed)
                {
                    return backgroundColor;
                }

                // Alarm entries are stored offset by 100, so an entry with State 103 matches an
                // AlarmState whose value is 3. An alarm entry wins over an arming entry, and among
                // duplicate keys FirstOrDefault takes the first one in list order.
                var alarmColor = stateColors.FirstOrDefault(s => s.State - 100 == (int)intrusionArea.AlarmState);
                if (alarmColor != null)
                {
                    return new SolidColorBrush(alarmColor.Color);
                }

                var status = stateColors.FirstOrDefault(s => s.State == (int) intrusionArea.ArmingState);
                if (status != null)
                {
                    return new SolidColorBrush(status.Color);
                }
            }
            return backgroundColor;
        }
        
        public static Brush GetZoneStateColor(IDatastoreProxy proxy, Guid entityId, List<MapItemStateColor> stateColors, Brush backgroundColor)
        {
            // The entity is fetched as IBOEntity and then cast with as, so any non-zone entity
            // yields null and falls through to the background brush.
            var zone = proxy.EntityManager.GetEntity<IBOEntity>(entityId) as IBOZone;

            if (zone != null && stateColors != null)
            {
                // Builds the combined key table. Each ZoneArmingState keeps its own integer, and
                // each ZoneState whose name is not already present is appended after them. Names
                // are compared by ToString, so a ZoneState that shares a name with an arming state
                // reuses that arming state's key.
                var zoneArmingStates = EnumerableExtras.Cast<ZoneArmingState>(Enum.GetValues(typeof(ZoneArmingState))).ToList();
                var zoneStates = EnumerableExtras.Cast<ZoneState>(Enum.GetValues(typeof(ZoneState))).ToList();
                var cachedList = zoneArmingStates.Select(state => new Tuple<int, object>((int) state, state)).ToList();
                foreach (var state in zoneStates)
                {
                    if (cachedList.All(s => !s.Item2.ToString().Equals(state.ToString())))
                    {
                        // A new key is one more than the current maximum, so with arming values 0,
                        // 1 and 2 the first new zone-state name gets 3 and the next gets 4. Keys
                        // follow the order Enum.GetValues returns, which is ascending by
                        // underlying value, so changing either enum shifts the keys that
                        // stateColors entries must use.
                        var maxState = cachedList.Max(s => s.Item1);
                        cachedList.Add(new Tuple<int, object>(maxState + 1, state));
                    }
                }

                var zoneState = zone.ZoneState;
                var armingState = zone.ArmingState;
                Tuple<int, object> stateTuple = null;
                // An armed zone uses its arming-state key unless the zone is Active, in which case
                // it uses the zone-state key. A forced zone always uses its zone-state key, except
                // Inactivated, which gets the background. Any arming state not listed here leaves
                // stateTuple null and so gets the background.
                switch (armingState)
                {
                    case ZoneArmingState.Disarmed:
                        return backgroundColor;
                    case ZoneArmingState.Armed:
                        if (zoneState != ZoneState.Active)
                        {
                            stateTuple = cachedList.FirstOrDefault(s => s.Item2.ToString().Equals(armingState.ToString()));
                        }
                        else
                        {
                            stateTuple = cachedList.FirstOrDefault(s => s.Item2.ToString().Equals(zoneState.ToString()));
                        }
                        break;
                    case ZoneArmingState.Forced:
                        if (zoneState == ZoneState.Inactivated)
                        {
                            return backgroundColor;
                        }
                        stateTuple = cachedList.FirstOrDefault(s => s.Item2.ToString().Equals(zoneState.ToString()));
                        break;
                }

                if (stateTuple == null)
                {
                    return backgroundColor;
                }
                
                // If the table has the key but stateColors has no entry with that State, the
                // background brush is returned.
                var color = stateColors.FirstOrDefault(s => s.State == stateTuple.Item1);
                if (color != null)
                {
                    return new SolidColorBrush(color.Color);
                }
            }
            return backgroundColor;
        }
        
        public static Brush GetInputStateColor(IDatastoreProxy proxy, Guid entityId, List<MapItemStateColor> stateColors, Brush backgroundColor)
        {
            var input = proxy.EntityManager.GetEntity<IBODevice>(entityId);
            // The IsInput check keeps devices that are not inputs at the background colour, even
            // though they load as IBODevice.
            if (input != null && stateColors != null && input.IsInput)
            {
                // Input entries are keyed directly by the integer value of InputState, with no
                // offset.
                var status = stateColors.FirstOrDefault(s => s.State == (int) input.InputState);
                if (status != null)
                {
                    return new SolidColorBrush(status.Color);
                }
            }
            return backgroundColor;
        }
        
        /// <summary>
        /// Builds the same combined key table as GetZoneStateColor, so the two must change
        /// together. Here Disarmed looks up its own key instead of returning early, and a forced
        /// Inactivated zone is looked up like any other zone state.
        /// </summary>
        public static bool GetZoneStateVisibility(IDatastoreProxy proxy, Guid entityId, List<MapItemStateColor> stateColors)
        {
            var zone = proxy.EntityManager.GetEntity<IBOEntity>(entityId) as IBOZone;
            if (zone != null && stateColors != null)
            {
                var zoneArmingStates = EnumerableExtras.Cast<ZoneArmingState>(Enum.GetValues(typeof(ZoneArmingState))).ToList();
                var zoneStates = EnumerableExtras.Cast<ZoneState>(Enum.GetValues(typeof(ZoneState))).ToList();
                var cachedList = zoneArmingStates.Select(state => new Tuple<int, object>((int)state, state)).ToList();
                foreach (var state in zoneStates)
                {
                    if (cachedList.All(s => !s.Item2.ToString().Equals(state.ToString())))
                    {
                        var maxState = cachedList.Max(s => s.Item1);
                        cachedList.Add(new Tuple<int, object>(maxState + 1, state));
                    }
                }

                var zoneState = zone.ZoneState;
                var armingState = zone.ArmingState;
                Tuple<int, object> stateTuple = null;
                switch (armingState)
                {
                    case ZoneArmingState.Disarmed:
                        stateTuple = cachedList.FirstOrDefault(s => s.Item2.ToString().Equals(armingState.ToString()));
                        break;
                    case ZoneArmingState.Armed:
                        if (zoneState != ZoneState.Active)
                        {
                            stateTuple = cachedList.FirstOrDefault(s => s.Item2.ToString().Equals(armingState.ToString()));
                        }
                        else
                        {
                            stateTuple = cachedList.FirstOrDefault(s => s.Item2.ToString().Equals(zoneState.ToString()));
                        }
                        break;
                    case ZoneArmingState.Forced:
                        stateTuple = cachedList.FirstOrDefault(s => s.Item2.ToString().Equals(zoneState.ToString()));
                        break;
                }

                // A zone with no key, or whose key has no entry, stays visible; only an entry's
                // Visible flag can hide it.
                if (stateTuple == null)
                {
                    return true;
                }

                var status = stateColors.FirstOrDefault(s => s.State == stateTuple.Item1);
                if (status != null)
                {
                    return status.Visible;
                }
            }
            return true;
        }
        
        public static bool GetIntrusionAreaStateVisiblity(IDatastoreProxy proxy, Guid entityId, List<MapItemStateColor> stateColors)
        {
            var intrusionArea = proxy.EntityManager.GetEntity<IBOIntrusionArea>(entityId);
            if (intrusionArea != null && stateColors != null)
            {
                // Unlike the colour method, a disarmed area is not handled separately here, so an
                // alarm entry's Visible flag applies in every arming state.
                var alarmColor = stateColors.FirstOrDefault(s => s.State - 100 == (int)intrusionArea.AlarmState);
                if (alarmColor != null)
                {
                    return alarmColor.Visible;
                }

                var status = stateColors.FirstOrDefault(s => s.State == (int) intrusionArea.ArmingState);
                if (status != null)
                {
                    return status.Visible;
                }
            }
            return true;
        }
        
        public static bool GetInputStateVisibility(IDatastoreProxy proxy, Guid entityId, List<MapItemStateColor> stateColors)
        {
            var device = proxy.EntityManager.GetEntity<IBODevice>(entityId);
            if (device != null && stateColors != null && device.IsInput)
            {
                // Device visibility uses the same InputState key as GetInputStateColor, so one
                // entry drives both colour and visibility.
                var status = stateColors.FirstOrDefault(s => s.State == (int) device.InputState);
                if (status != null)
                {
                    return status.Visible;
                }
            }
            return true;
        }
        
        public static Brush GetShapeColor(IDatastoreProxy proxy, Guid entityId, List<MapItemStateColor> stateColors, Brush backgroundColor)
        {
            // The null-conditional makes a null proxy yield the background brush. The entity is
            // loaded here only to read its Type, and the chosen helper loads it again.
            var entity = proxy?.EntityManager.GetEntity<IBOEntity>(entityId);
            if (entity != null)
            {
                var type = entity.Type;
                switch (type)
                {
                    case EntityType.Zone:
                        return GetZoneStateColor(proxy, entityId, stateColors, backgroundColor);
                    case EntityType.Input:
                        return GetInputStateColor(proxy, entityId, stateColors, backgroundColor);
                    case EntityType.IntrusionDetectionArea:
                        return GetIntrusionAreaStateColor(proxy, entityId, stateColors, backgroundColor);
                }
            }
            // Unknown ids, and entity types other than zones, inputs and intrusion areas, keep the
            // background colour.
            return backgroundColor;
        }

        /// <summary>
        /// Uses the same dispatch as GetShapeColor and defaults to visible when the entity or its
        /// type does not match.
        /// </summary>
        public static bool GetVisibility(IDatastoreProxy proxy, Guid entityId, List<MapItemStateColor> stateColors)
        {
            var entity = proxy?.EntityManager.GetEntity<IBOEntity>(entityId);
            if (entity != null)
            {
                var type = entity.Type;
                switch (type)
                {
                    case EntityType.Zone:
                        return GetZoneStateVisibility(proxy, entityId, stateColors);
                    case EntityType.Input:
                        return GetInputStateVisibility(proxy, entityId, stateColors);
                    case EntityType.IntrusionDetectionArea:
                        return GetIntrusionAreaStateVisiblity(proxy, entityId, stateColors);
                }
            }
            return true;
        }
    }
}
