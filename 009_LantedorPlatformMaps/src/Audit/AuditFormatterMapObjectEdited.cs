/*
 * Rebuilds the old and new versions of an edited map object, compares them, and emits one audit
 * record per change: a link change, a camera's motion or recording flag, or state colors on a
 * polygon linked to an area or floor. Each record carries the new link's id in ValueEx. Translate
 * resolves that id to an entity name and picks the message text from the record's property id.
 */
using Lantedor.Platform.Audit;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.Helpers;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using System;
using System.Collections.Generic;
using System.Windows.Media;
using IMapObject = Lantedor.Platform.Interfaces.Maps.IMapObject;
using IDatastoreMapObject = Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IMapObject;

namespace Lantedor.Platform.Maps.Audit
{
    public class AuditFormatterMapObjectEdited : AuditFormatter
    {
        /// <summary>
        /// These property ids label each kind of change; GenerateAudits writes them and Translate
        /// branches on them, so both must use the same values.
        /// </summary>
        private static readonly Guid ShowMotionPropertyId = new Guid("0CE04725-3CCA-49B1-AC12-D3F9FE4260FC");

        private static readonly Guid ShowRecordingPropertyId = new Guid("F4EC70CA-EB69-429C-85E0-944D22498668");

        private static readonly Guid AccessGrantedPropertyId = new Guid("ACC6522E-63D2-4613-A763-CF0A1FB69FCC");

        private static readonly Guid IntrusionActivatedPropertyId = new Guid("B907DC6B-6A73-4939-B6A7-73AD60502B7A");

        private static readonly Guid LinkPropertyId = new Guid("4DDC8E4D-C063-42EE-A5F4-B254B9C4D3DF");

        public override IEnumerable<AuditData> GetAuditData(AuditDataStorage auditDataStorage, AuditAttribute auditAttribute)
        {
            // Both values must be Tuple<Guid, Guid, string> holding the link, the value passed to
            // MapObjectFactory and the serialized object; any other shape yields no records.
            if (auditDataStorage.OldValue is Tuple<Guid, Guid, string> oldValue && auditDataStorage.NewValue is Tuple<Guid, Guid, string> newValue)
            {
                IMapObject oldMO = MapObjectFactory.CreateMapObject(oldValue.Item2);
                IMapObject newMO = MapObjectFactory.CreateMapObject(newValue.Item2);
                ((IDatastoreMapObject)oldMO).Link = oldValue.Item1;
                ((IDatastoreMapObject)newMO).Link = newValue.Item1;
                oldMO.Deserialize(Guid.NewGuid(), oldValue.Item3);
                newMO.Deserialize(Guid.NewGuid(), newValue.Item3);
                foreach (AuditData item in GenerateAudits(auditDataStorage, auditAttribute, oldMO, newMO))
                {
                    yield return item;
                }
            }
        }

        public override AuditDataDisplay Translate(AuditData auditData, AuditAttribute auditAttribute)
        {
            string message = string.Empty;
            string entityName = string.Empty;
            // If ValueEx does not parse as a Guid, e.g. an empty string from a null link,
            // entityName stays empty.
            if (Guid.TryParse(auditData.ValueEx, out var entityId))
            {
                entityName = GetEntityName(entityId);
            }
            // These are separate ifs over distinct ids, so at most one sets the message; an
            // unknown property id leaves it empty.
            if (auditAttribute.PropertyId == ShowMotionPropertyId)
            {
                // NewValue is bool text such as "True" from ShowMotion.ToString(), which
                // bool.Parse accepts.
                string motionState = bool.Parse(auditData.NewValue) ? TLanguage.GetString(1458) : TLanguage.GetString(1459);
                message = string.Format(TLanguage.GetString(13145), entityName, motionState);
            }
            if (auditAttribute.PropertyId == ShowRecordingPropertyId)
            {
                string recordingState = bool.Parse(auditData.NewValue) ? TLanguage.GetString(3249) : TLanguage.GetString(3250);
                message = string.Format(TLanguage.GetString(13145), entityName, recordingState);
            }
            if (auditAttribute.PropertyId == AccessGrantedPropertyId || auditAttribute.PropertyId == IntrusionActivatedPropertyId)
            {
                message = string.Format(TLanguage.GetString(13153), entityName);
            }
            if (auditAttribute.PropertyId == LinkPropertyId)
            {
                // When GetEntityName returns the same text as resource 570, resource 13565 is used
                // with no name; otherwise the name fills 13169.
                message = ((!entityName.Equals(TLanguage.GetString(570))) ? string.Format(TLanguage.GetString(13169), entityName) : TLanguage.GetString(13565));
            }
            AuditDataDisplay auditDataDisplay = new AuditDataDisplay(auditData.EntityId, auditAttribute.PropertyId);
            auditDataDisplay.Message = message;
            return auditDataDisplay;
        }

        private IEnumerable<AuditData> GenerateAudits(AuditDataStorage storage, AuditAttribute auditAttribute, IMapObject oldMO, IMapObject newMO)
        {
            // Any inequality under IMapObject.Equals, not only a changed link, is recorded under
            // LinkPropertyId with the new link.
            if (oldMO != null && newMO != null && !oldMO.Equals(newMO))
            {
                yield return new AuditData(storage.EntityId, LinkPropertyId)
                {
                    ValueEx = ((IDatastoreMapObject)newMO).Link.ToString()
                };
            }
            if (oldMO is MOCamera)
            {
                MOCamera oldCam = (MOCamera)oldMO;
                // newMO must also be an MOCamera, or this cast throws.
                MOCamera newCam = (MOCamera)newMO;
                if (oldCam.ShowMotion != newCam.ShowMotion)
                {
                    yield return new AuditData(storage.EntityId, ShowMotionPropertyId)
                    {
                        OldValue = oldCam.ShowMotion.ToString(),
                        NewValue = newCam.ShowMotion.ToString(),
                        ValueEx = newCam.Link.ToString()
                    };
                }
                if (oldCam.ShowRecording != newCam.ShowRecording)
                {
                    yield return new AuditData(storage.EntityId, ShowRecordingPropertyId)
                    {
                        OldValue = oldCam.ShowRecording.ToString(),
                        NewValue = newCam.ShowRecording.ToString(),
                        ValueEx = newCam.Link.ToString()
                    };
                }
            }
            if (!(oldMO is MOPolygon oldMo))
            {
                yield break;
            }
            EntityType idType = EntityType.Unknown;
            // Only polygons linked to an existing Area or Floor entity go on; an unlinked polygon
            // or unfound entity keeps Unknown and ends the sequence.
            Guid linkId = oldMo.Link ?? Guid.Empty;
            if (linkId != Guid.Empty)
            {
                IBOEntity linkedEntity = GetEntity(linkId);
                if (linkedEntity != null)
                {
                    idType = linkedEntity.Type;
                }
            }
            if (idType != EntityType.Area && idType != EntityType.Floor)
            {
                yield break;
            }
            MOPolygon newMo = newMO as MOPolygon;
            string itemList = string.Empty;
            foreach (MapItemStateColor stateColor in newMo.StateColors)
            {
                Color? color = null;
                foreach (MapItemStateColor oldStateColor in oldMo.StateColors)
                {
                    if (stateColor.State == oldStateColor.State)
                    {
                        color = oldStateColor.Color;
                        break;
                    }
                }
                // A state is skipped only when the old polygon has an entry for it with an equal
                // color; Color.Equals on a null Color? returns false, so a state missing from the
                // old list is always listed.
                if ((color.HasValue || stateColor.Color.Equals(ShapeDefaultStyle.DefaultFill.Color)) && stateColor.Color.Equals(color))
                {
                    continue;
                }
                itemList = itemList + stateColor.State + ";";
            }
            if (!string.IsNullOrEmpty(itemList))
            {
                // Area changes are filed under AccessGrantedPropertyId and Floor changes under
                // IntrusionActivatedPropertyId; Translate gives both the same message.
                string guidString = (idType == EntityType.Area) ? AccessGrantedPropertyId.ToString() : IntrusionActivatedPropertyId.ToString();
                yield return new AuditData(storage.EntityId, new Guid(guidString))
                {
                    NewValue = itemList.Remove(itemList.Length - 1, 1),
                    ValueEx = ((IDatastoreMapObject)newMO).Link.ToString()
                };
            }
        }
    }
}
