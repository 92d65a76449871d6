/*
 * Compares a site's old and new map-layer lists and records layers that became displayed, became
 * hidden or changed opacity, then turns those records back into messages. GetAuditData pairs
 * layers by Id and encodes each change as comma-separated text such as "MapLayer,<id>" or
 * "MapLayer,<id>,Opacity,<old>,<new>", serialized into ValueEx. Translate reverses that layout and
 * resolves ids to names through the workspace's IMapService, so both methods must agree on the
 * tokens.
 */
using Lantedor.Platform.Audit;
using Lantedor.Platform.Windows.Data.Audit;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.XmlBusinessObjects.Map;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System;

namespace Lantedor.Platform.Maps.Audit
{
    public class AuditFormatterMapLayers : WorkspaceAuditFormatter
    {
        /// <summary>
        /// Runs lazily as an iterator. Only layers present in both lists with the same Id are
        /// compared, so a layer found in just one list produces no entry.
        /// </summary>
        public override IEnumerable<AuditData> GetAuditData(AuditDataStorage auditDataStorage, AuditAttribute auditAttribute)
        {
            // OldValue and NewValue must enumerate LayerXml items, or Cast throws
            // InvalidCastException when ToList runs.
            List<LayerXml> oldLayers = ((IEnumerable)auditDataStorage.OldValue).Cast<LayerXml>().ToList();
            List<LayerXml> newLayers = ((IEnumerable)auditDataStorage.NewValue).Cast<LayerXml>().ToList();
            List<string> newItems = new List<string>();
            List<string> removedItems = new List<string>();
            List<string> itemsModified = new List<string>();
            foreach (LayerXml newItem in newLayers)
            {
                // Old copy hidden and new copy displayed counts as added; the opposite change
                // below counts as removed.
                newItems.AddRange(from oldItem in oldLayers
                                  where !oldItem.IsDisplayed && newItem.IsDisplayed && newItem.Id == oldItem.Id
                                  select "MapLayer," + newItem.Id);
                removedItems.AddRange(from oldItem in oldLayers
                                      where oldItem.IsDisplayed && !newItem.IsDisplayed && newItem.Id == oldItem.Id
                                      select "MapLayer," + newItem.Id);
                foreach (LayerXml oldLayer in oldLayers)
                {
                    if (oldLayer.Opacity != newItem.Opacity && newItem.Id == oldLayer.Id)
                    {
                        // Invariant culture keeps the decimal separator a '.', so a value such as
                        // 0.5 adds no comma that Translate's split on ',' would break apart.
                        itemsModified.Add("MapLayer," + newItem.Id + ",Opacity," + Convert.ToString(oldLayer.Opacity, CultureInfo.InvariantCulture) + "," + Convert.ToString(newItem.Opacity, CultureInfo.InvariantCulture));
                    }
                }
            }
            if (newItems.Count > 0)
            {
                AuditData newMapLayersAuditData = new AuditData(auditDataStorage.EntityId, auditAttribute.PropertyId);
                // All added layers share one record, e.g. "MapLayer,a,MapLayer,b"; the List type
                // later selects the added-layers text.
                AuditDataListItemAddition value = new AuditDataListItemAddition(auditDataStorage.EntityId, newItems.StringJoin(","), ListItemAdditionType.List);
                newMapLayersAuditData.ValueEx = AuditData.Serialize(value);
                yield return newMapLayersAuditData;
            }
            if (removedItems.Count > 0)
            {
                AuditData removedMapLayersAuditData = new AuditData(auditDataStorage.EntityId, auditAttribute.PropertyId);
                AuditDataListItemAddition removedValue = new AuditDataListItemAddition(auditDataStorage.EntityId, removedItems.StringJoin(","), ListItemAdditionType.Removing);
                removedMapLayersAuditData.ValueEx = AuditData.Serialize(removedValue);
                yield return removedMapLayersAuditData;
            }
            if (itemsModified.Count <= 0)
            {
                yield break;
            }
            // Each opacity change gets its own record because Translate reads only one old/new
            // pair per record.
            foreach (string itemModified in itemsModified)
            {
                AuditData modifiedMapLayersAuditData = new AuditData(auditDataStorage.EntityId, auditAttribute.PropertyId);
                AuditDataListItemAddition modifiedValue = null;
                modifiedValue = new AuditDataListItemAddition(auditDataStorage.EntityId, itemModified, ListItemAdditionType.Modifying);
                modifiedMapLayersAuditData.ValueEx = AuditData.Serialize(modifiedValue);
                yield return modifiedMapLayersAuditData;
            }
        }

        /// <summary>
        /// currentKey holds the previous key token. Trace "MapLayer,a,Opacity,0.5,0.8": "MapLayer"
        /// becomes the key, a adds its name and becomes the key, "Opacity" becomes the key, then
        /// 0.5 is stored as old and 0.8 as new.
        /// </summary>
        public override AuditDataDisplay Translate(AuditData auditData, AuditAttribute auditAttribute)
        {
            AuditDataListItemAddition auditDataListItemAddition = AuditData.Deserialize<AuditDataListItemAddition>(auditData.ValueEx);
            AuditDataDisplay auditDataDisplay = new AuditDataDisplay(auditData.EntityId, auditData.PropertyId);
            string[] items = auditDataListItemAddition.ItemName.Split(',');
            string message = string.Empty;
            string currentKey = string.Empty;
            // -1.0 marks an unset old value, so the first number is taken as old and any later one
            // as new.
            double opacityOldValue = -1.0;
            double opacityNewValue = -1.0;
            foreach (string text in items)
            {
                if (currentKey == "MapLayer")
                {
                    Lantedor.Platform.Interfaces.Maps.IMapService mapService = base.Workspace.Services.Get<Lantedor.Platform.Interfaces.Maps.IMapService>();
                    Guid itemId = Guid.Parse(text);
                    Lantedor.Platform.Interfaces.Maps.ILayerDescriptor layer = mapService?.GetLayers().FirstOrDefault((Lantedor.Platform.Interfaces.Maps.ILayerDescriptor descriptor) => descriptor.Id == itemId);
                    if (layer != null)
                    {
                        message = message + layer.Name + ", ";
                    }
                    currentKey = text;
                }
                else if (currentKey == "Opacity")
                {
                    double opacity = double.Parse(text, CultureInfo.InvariantCulture);
                    if (opacityOldValue == -1.0)
                    {
                        opacityOldValue = opacity;
                    }
                    else
                    {
                        opacityNewValue = opacity;
                    }
                }
                else
                {
                    currentKey = text;
                }
            }
            string format = string.Empty;
            // A list record such as "MapLayer,a,MapLayer,b" ends with an id as currentKey, so only
            // opacity records take this branch.
            if (currentKey == "Opacity")
            {
                // Opacity values are substituted first; layer names fill the combined string in
                // the later Format call.
                format = string.Format(TLanguage.GetString(13854), opacityOldValue, opacityNewValue);
                format = TLanguage.GetString(13855) + format;
            }
            else
            {
                format = ((auditDataListItemAddition.ChangeType == ListItemAdditionType.List) ? TLanguage.GetString(13143) : TLanguage.GetString(13144));
            }
            if (message.Length > 0)
            {
                // Cuts the trailing ", "; if no layer name was resolved, Message stays unset.
                auditDataDisplay.Message = string.Format(format, message.Remove(message.Length - 2, 2));
            }
            return auditDataDisplay;
        }
    }
}
