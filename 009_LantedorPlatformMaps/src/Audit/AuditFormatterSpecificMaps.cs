/*
 * Turns before-and-after lists of map configurations into audit records, and turns each record
 * back into a display message. GetAuditData pairs configurations by Id, then pairs their layers by
 * Id. It collects layer titles that were added, removed, shown or hidden, plus opacity changes.
 * These are serialized into AuditDataListItemAddition payloads. Translate deserializes a payload
 * and parses its comma-separated ItemName, so the text format built in GetAuditData and the
 * parsing in Translate must stay in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Lantedor.Platform.Windows.Data.Audit;
using Lantedor.Platform.Audit;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.XmlBusinessObjects.Map;

namespace Lantedor.Platform.Maps.Audit
{
    public class AuditFormatterSpecificMaps : WorkspaceAuditFormatter
    {
        /// <summary>
        /// A lazy iterator, so nothing runs until the result is enumerated. It yields at most one
        /// Added record and one Removed record, then one Edited record per opacity change. It
        /// yields nothing when both values are null or no differences are found.
        /// </summary>
        public override IEnumerable<AuditData> GetAuditData(AuditDataStorage auditDataStorage, AuditAttribute auditAttribute)
        {
            // A null storage value stays null through the null-conditional, which picks the branch
            // below. An element of another type makes Cast throw InvalidCastException here,
            // because ToList enumerates at once.
            List<SpecificMapConfigurationXml> auditOldValue = ((IEnumerable)auditDataStorage.OldValue)?.Cast<SpecificMapConfigurationXml>().ToList();
            List<SpecificMapConfigurationXml> auditNewValue = ((IEnumerable)auditDataStorage.NewValue)?.Cast<SpecificMapConfigurationXml>().ToList();

            List<string> addedItems = new List<string>();
            List<string> removedItems = new List<string>();
            List<string> itemsModified = new List<string>();

            // New list of layers
            if (auditOldValue == null && auditNewValue != null)
            {
                addedItems.AddRange(auditNewValue.SelectMany(i => i.Layers).Select(i => i.Title));
            }
            // Remove all layers
            else if (auditOldValue != null && auditNewValue == null)
            {
                removedItems.AddRange(auditOldValue.SelectMany(i => i.Layers).Select(i => i.Title));
            }
            // Update
            else if (auditOldValue != null && auditNewValue != null)
            {
                foreach (SpecificMapConfigurationXml newItem in auditNewValue)
                {
                    //If the layer already exists
                    if (auditOldValue.Any(i => i.Id == newItem.Id))
                    {
                        SpecificMapConfigurationXml oldItem = auditOldValue.First(i => i.Id == newItem.Id);

                        //Check if there is something that have been removed or updated
                        foreach (var layer in oldItem.Layers)
                        {
                            // A layer missing from the new configuration is removed; the continue
                            // skips the visibility and opacity checks, which need both sides.
                            var layerCorrespond = newItem.Layers.FirstOrDefault(l => l.Id == layer.Id);
                            if (layerCorrespond == null)
                            {
                                removedItems.Add(layer.Title);
                                continue;
                            }

                            // A visibility toggle is logged as an addition or removal under the
                            // old layer title, so a layer hidden then shown again appears as
                            // removed, then added.
                            if (layer.IsDisplayed && !layerCorrespond.IsDisplayed)
                            {
                                removedItems.Add(layer.Title);
                            }
                            else if (!layer.IsDisplayed && layerCorrespond.IsDisplayed)
                            {
                                addedItems.Add(layer.Title);
                            }

                            if (layer.Opacity != layerCorrespond.Opacity)
                            {
                                // Builds "Title,Opacity,old,new", e.g. "Roads,Opacity,0.5,1".
                                // Invariant culture keeps the decimal point, so Translate's
                                // invariant parse reads the same numbers back under any UI
                                // culture.
                                itemsModified.Add(layer.Title + ",Opacity," + layer.Opacity.ToString(CultureInfo.InvariantCulture) + "," + layerCorrespond.Opacity.ToString(CultureInfo.InvariantCulture));
                            }
                        }
                        // A second pass finds layers that exist only in the new configuration; the
                        // first pass only walks old layers.
                        foreach (var layer in newItem.Layers)
                        {
                            var layerCorrespond = oldItem.Layers.FirstOrDefault(l => l.Id == layer.Id);
                            if (layerCorrespond == null)
                            {
                                addedItems.Add(layer.Title);
                            }
                        }
                    }
                    //New layer
                    else
                    {
                        addedItems.AddRange(newItem.Layers.Select(i => i.Title));
                    }
                }

                //Removing layers
                foreach (SpecificMapConfigurationXml oldItem in auditOldValue)
                {
                    // A configuration absent from the new list has every one of its layers counted
                    // as removed.
                    if (auditNewValue.All(i => i.Id != oldItem.Id))
                    {
                        removedItems.AddRange(oldItem.Layers.Select(i => i.Title));
                    }
                }
            }

            // Added
            if (addedItems.Count > 0)
            {
                AuditData auditData = new AuditData(auditDataStorage.EntityId, auditAttribute.PropertyId, null, null);
                // All added titles share a single record, joined by commas.
                AuditDataListItemAddition auditDataListItemAddition = new AuditDataListItemAddition(auditDataStorage.EntityId, addedItems.StringJoin(","), ListItemAdditionType.Added);

                auditData.ValueEx = AuditData.Serialize(auditDataListItemAddition);

                yield return auditData;
            }

            // Removed
            if (removedItems.Count > 0)
            {
                AuditData auditData = new AuditData(auditDataStorage.EntityId, auditAttribute.PropertyId, null, null);
                AuditDataListItemAddition auditDataListItemAddition = new AuditDataListItemAddition(auditDataStorage.EntityId, removedItems.StringJoin(","), ListItemAdditionType.Removed);

                auditData.ValueEx = AuditData.Serialize(auditDataListItemAddition);

                yield return auditData;
            }

            // Modified
            if (itemsModified.Count > 0)
            {
                foreach (var item in itemsModified)
                {
                    // Each opacity change gets its own record, because Translate reads one layer
                    // name and one pair of values per payload.
                    AuditData auditData = new AuditData(
                        auditDataStorage.EntityId,
                        auditAttribute.PropertyId,
                        null,
                        null);

                    AuditDataListItemAddition auditDataListItemAddition = new AuditDataListItemAddition(
                        auditDataStorage.EntityId,
                        item,
                        ListItemAdditionType.Edited);

                    auditData.ValueEx = AuditData.Serialize(auditDataListItemAddition);

                    yield return auditData;
                }
            }
        }

        //The display in audit
        public override AuditDataDisplay Translate(AuditData data, AuditAttribute auditAttribute)
        {
            AuditDataListItemAddition deserialized = AuditData.Deserialize<AuditDataListItemAddition>(data.ValueEx);

            AuditDataDisplay result = new AuditDataDisplay(data.EntityId, data.PropertyId);

            //Show what have been done to layers
            string[] names = deserialized.ItemName.Split(',');

            // Translate depends on the positional format written by GetAuditData, with the layer
            // name first, then "Opacity", then two values.
            string mask = string.Empty;
            string layerName = string.Empty;
            string propertyName = string.Empty;
            double oldOpacity = -1;
            double newOpacity = -1;

            // Tracing "Roads,Opacity,0.5,1": "Roads" sets layerName and propertyName, "Opacity"
            // sets propertyName, and the next two entries fill oldOpacity = 0.5 and newOpacity = 1.
            foreach (string name in names)
            {
                if (layerName == string.Empty)
                {
                    layerName += name;
                }

                if (propertyName == "Opacity")
                {
                    // Throws FormatException if an entry after "Opacity" is not an
                    // invariant-culture number.
                    double opacity = double.Parse(name, CultureInfo.InvariantCulture);

                    if (oldOpacity == -1)
                    {
                        oldOpacity = opacity;
                    }
                    else if (newOpacity == -1)
                    {
                        newOpacity = opacity;
                    }
                    else
                    {
                        propertyName = name;
                    }
                }
                else
                {
                    propertyName = name;
                }
            }

            if (propertyName == "Opacity")
            {
                // The two opacity values are substituted first. ChangeProperty is then prepended,
                // and the whole text is formatted again with layerName below.
                mask = string.Format(TLanguage.GetString(TID.ChangeToken), oldOpacity, newOpacity);
                mask = TLanguage.GetString(TID.ChangeProperty) + mask;
            }
            else
            {
                mask = deserialized.ChangeType == ListItemAdditionType.Added ? TLanguage.GetString(TID.PluginUiControlText_Add) : TLanguage.GetString(TID.PluginUiControlText_Remove);
                layerName = string.Join(", ", names);
            }
            // An empty ItemName splits to one empty entry, so layerName stays empty and Message is
            // never set.
            if (layerName.Length > 0)
            {
                result.Message = string.Format(mask, layerName); //"{name} {changeType}."
            }

            return result;
        }
    }
}
