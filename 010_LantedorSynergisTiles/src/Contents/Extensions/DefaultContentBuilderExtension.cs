/*
 * Turns a field collection describing an incident, activity, access point, tile plugin, custom
 * entity, audit source or event into a tile content group, and supplies sub contents for web
 * application entities. Build tests the keys in a fixed order and only the first branch that
 * matches runs, so one record never gets content from two branches. Most branches create a content
 * group, initialize it with the Workspace, get the ITileContentBuilderService from
 * Workspace.Services, and merge what that service builds for the related entities.
 * BuildSpecialized handles cardholder groups by building one content per member cardholder.
 */
namespace Lantedor.Synergis.Tiles.Contents.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Lantedor.Platform.Interfaces.DatastoreProxy.CustomEvents;
    using Lantedor.Platform.Interfaces;
    using Lantedor.Synergis.Common;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.Contents;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.Fields;
    using Lantedor.Synergis.Common.Interfaces.Services;
    using Lantedor.Synergis.Common.Interfaces.Tiles;
    using Lantedor.Synergis.Reporting.Reports;
    using Lantedor.Synergis.Tiles.Contents.SubContentsBuilders;
    using Lantedor.Workspace;

    /// <summary>
    /// Add support for additional content type.
    /// </summary>
    public class DefaultContentBuilderExtension : ContentBuilderExtensionBase
    {
        /// <inheritdoc />
        public override ContentTypes ContentTypes => ContentTypes.Services;

        /// <inheritdoc />
        public override int Priority => 250;

        /// <summary>
        /// Creates an instance of <see cref="IList{ITileContent}"/> based on sub contents.
        /// </summary>
        /// <param name="source">The event id.</param>
        /// <param name="parent">The parent.</param>
        /// <param name="fields">The fields you can have a tile content for each several subcontents.</param>
        /// <param name="current">The current tile content to build on.</param>
        public override IList<ITileContent> BuildSubContents(Guid source, ITileContentGroup parent, FieldsCollection fields, out ITileContent current)
        {
            // The out value stays null, and the list stays empty, when the source is Guid.Empty,
            // when the entity is not found, or when its type has no builder.
            current = null;
            List<ITileContent> subContents = new List<ITileContent>();

            if (source != Guid.Empty)
            {
                SubContentsBuilderBase builder = null;
                var sourceBO = Proxy.EntityManager.GetEntity<IBOEntity>(source);
                if (sourceBO != null)
                {
                    // Only WebApplication entities get a builder; MapSubContentsBuilder then adds
                    // content only if the entity is also an IBOTilePlugin, so other WebApplication
                    // entities yield an empty list.
                    switch (sourceBO.Type)
                    {
                        case EntityType.WebApplication:
                            builder = new MapSubContentsBuilder();
                            break;
                    }
                }

                if (builder != null)
                {
                    // Initialize has to run before Build because the builder reads its Workspace
                    // and Proxy; it throws ArgumentNullException if Workspace is null.
                    builder.Initialize(Workspace);
                    builder.Build(sourceBO, fields, ref subContents);
                    // MapSubContentsBuilder never assigns CurrentTileContent, so for the only
                    // builder chosen here current stays null.
                    current = builder.CurrentTileContent;
                }
            }

            return subContents;
        }

        /// <inheritdoc />
        public override Type GetObjectType(string objectTypeName)
        {
            Type type;

            // Only the exact name "TileContentGroup" maps here; every other name, including other
            // casings, goes to the base lookup.
            if (objectTypeName == "TileContentGroup")
            {
                type = typeof(TileContentGroup);
            }
            else
            {
                type = base.GetObjectType(objectTypeName);
            }

            return type;
        }

        /// <inheritdoc />
        protected override ITileContentGroup Build(FieldsCollection data)
        {
            ITileContentGroup group = null;

            // Any record with an IncidentGuid key takes this branch, even if it also has activity,
            // access point or event keys.
            if (data.Contains("IncidentGuid"))
            {
                IncidentContent incidentContent = new IncidentContent(data);
                incidentContent.Initialize(Workspace);

                ITileContentBuilderService tileContentBuilderService = Workspace.Services.Get<ITileContentBuilderService>();
                if (tileContentBuilderService != null)
                {
                    ITileContent contentGroup;
                    // Sub contents are requested with Guid.Empty as source and the incident as
                    // parent; the out group is ignored.
                    var contents = tileContentBuilderService.BuildSubContents(Guid.Empty, incidentContent, data, out contentGroup);
                    if (contents != null)
                    {
                        incidentContent.Merge(contents);
                    }
                }

                // The GuidReference string is split into references by
                // IncidentReportResult.RetrieveReferences, and each one is built as entity content
                // and merged into the incident, in list order.
                string guidReferences = incidentContent.GetValueOrDefault<string>(@"GuidReference");
                if (!string.IsNullOrEmpty(guidReferences) && tileContentBuilderService != null)
                {
                    var references = IncidentReportResult.RetrieveReferences(guidReferences);
                    if (references != null && references.Count > 0)
                    {
                        foreach (var reference in references)
                        {
                            var content = tileContentBuilderService.Build(reference, ContentTypes.Entities);
                            if ((content != null) && (content.Contents != null))
                            {
                                incidentContent.Merge(content.Contents);
                            }
                        }
                    }
                }

                // An incident that ends with no contents gives null rather than an empty group, so
                // no tile content is produced for it.
                if (incidentContent.Contents.Count <= 0)
                    return null;

                return incidentContent;
            }

            if (data.Contains("ActivityType"))
            {
                ActivityTrailContent activityTrailContent = new ActivityTrailContent(data);
                activityTrailContent.Initialize(Workspace);

                ITileContentBuilderService tileContentBuilderService = Workspace.Services.Get<ITileContentBuilderService>();
                if (tileContentBuilderService != null)
                {
                    // This overload takes no parent group and no out value, unlike the call in the
                    // incident branch.
                    var contents = tileContentBuilderService.BuildSubContents(Guid.Empty, data);
                    if (contents != null)
                    {
                        activityTrailContent.Merge(contents);
                    }
                }
                
                // Add Impacted Event to the ActivityTrail Tile content group to show all. 
                if (activityTrailContent.Contents.Count == 0)
                {
                   // If ImpactedEntityId is missing the default Guid.Empty is passed to the
                   // service.
                   Guid impactedEntityId = activityTrailContent.GetValueOrDefault<Guid>("ImpactedEntityId");
                    if (tileContentBuilderService != null)
                    {
                        var contentGroup = tileContentBuilderService.Build(impactedEntityId, ContentTypes.Entities);
                        if ((contentGroup != null) && (contentGroup.Contents != null))
                        {
                            activityTrailContent.Merge(contentGroup.Contents);
                        }
                    }
                }

                // Same rule as for incidents: an activity with nothing merged yields null.
                if (activityTrailContent.Contents.Count <= 0)
                    return null;

                return activityTrailContent;
            }

            // Access point group and access point keys come before plugin, custom entity and event
            // keys, so a record that has both an access point and a source entity is shown as an
            // access point group.
            if (IsValidGuidField(data, "AccessPointGroupGuid"))
            {
                group = AccessPointGroupContent.Build(Workspace, data);
            }
            else if (IsValidGuidField(data, "AccessPointGuid"))
            {
                var accessPointGuid = data.GetValueOrDefault<Guid>("AccessPointGuid");
                var bo = Proxy.EntityManager.GetEntity<IBOAccessPoint>(accessPointGuid);
                // An access point is shown through the group stored in its Elevator property; a
                // new field collection that holds only that group guid is passed on, so none of
                // the original fields reach AccessPointGroupContent.Build. An access point without
                // an Elevator leaves group null.
                if (bo != null && bo.Elevator != Guid.Empty)
                {
                    var customField = new FieldsCollection();
                    customField.Add("AccessPointGroupGuid", bo.Elevator);
                    group = AccessPointGroupContent.Build(Workspace, customField);
                }
            }
            else if (IsValidGuidField(data, "TilePluginGuid"))
            {
                var tilePluginGuid = data.GetValueOrDefault<Guid>("TilePluginGuid");
                var bo = Proxy.EntityManager.GetEntity<IBOTilePlugin>(tilePluginGuid);
                if (bo != null)
                {
                    // Map needs a file, ExternalApplication needs a URL and gets a WebContent
                    // keyed by the plugin guid, and EmbeddedApplication always builds a
                    // MapContent; any other mode, or a missing condition, leaves group null.
                    // MapSubContentsBuilder applies the same rules.
                    switch (bo.DisplayMode)
                    {
                        case TilePluginDisplayMode.Map:
                            if (bo.File != Guid.Empty)
                            {
                                var content = new MapContent(data);
                                group = TileContentGroup.Build(Workspace, content);
                            }

                            break;

                        case TilePluginDisplayMode.ExternalApplication:
                            if (!string.IsNullOrEmpty(bo.Url))
                            {
                                var webContent = new WebContent(tilePluginGuid);
                                group = TileContentGroup.Build(Workspace, webContent);
                            }

                            break;

                        case TilePluginDisplayMode.EmbeddedApplication:
                            {
                                var content = new MapContent(data);
                                group = TileContentGroup.Build(Workspace, content);
                            }

                            break;
                    }
                }
            }
            else if (IsValidGuidField(data, "CustomEntityGuid"))
            {
                // The field is cast directly from the indexer here, while the other branches read
                // it with GetValueOrDefault.
                var bo = Proxy.EntityManager.GetEntity<IBOCustomEntity>((Guid)data["CustomEntityGuid"]);
                if (bo != null)
                {
                    group = new EntityContentGroup(bo.EntityGuid);
                    group.Initialize(Workspace);

                    // Hierarchical children are resolved one by one; children that do not resolve,
                    // and children that are not AreaView or HealthMonitor entities, are dropped.
                    List<IBOEntity> cContent = bo.HierarchicalChildren.Select(c => new { guid = c, bo = Proxy.EntityManager.GetEntity<IBOEntity>(c) })
                        .Where(a => a.bo != null && (a.bo.Type == EntityType.AreaView || a.bo.Type == EntityType.HealthMonitor))
                        .Select(a => a.bo)
                        .ToList();

                    if (cContent.Count > 0)
                    {
                        var builder = Workspace.Services.Get<ITileContentBuilderService>();
                        if (builder != null)
                        {
                            var contentGuids = cContent.Select(c => c.EntityGuid);
                            foreach (Guid contentGuid in contentGuids)
                            {
                                ITileContent child;
                                // Each eligible child gets its own FieldsCollection built from
                                // data, and its sub contents are merged one item at a time into
                                // the custom entity group.
                                var children = builder.BuildSubContents(contentGuid, group, new FieldsCollection(data), out child);
                                if (children != null)
                                {
                                    foreach (var item in children)
                                    {
                                        group.Merge(item);
                                    }
                                }
                            }
                        }
                    }
                }

                // Unlike the incident and activity branches, this returns the group even when
                // nothing was merged, as long as the custom entity itself resolves.
                return group;
            }
            else if (IsValidGuidField(data, "AuditSourceId"))
            {
                Guid auditSourceId = data.GetValueOrDefault<Guid>("AuditSourceId");
                var auditSource = Proxy.EntityManager.GetEntity<IBOEntity>(auditSourceId);
                if (auditSource != null)
                {
                    // The audit source is built through the entity overload of Build, and only
                    // when its guid resolves to an entity.
                    group = Build(auditSourceId);
                }
            }
            else if (data.GetValueOrDefault<EventType>("EventType") == EventType.CustomEvent)
            {
                var customEventFound = false;
                if (data.Contains("CustomEventPayload"))
                {
                    CustomEventPayload customEventPayload = data.GetValueOrDefault<CustomEventPayload>("CustomEventPayload");
                    if (customEventPayload != null)
                    {
                        string tileContent = customEventPayload.TileContent;
                        if (!string.IsNullOrEmpty(tileContent))
                        {
                            var tileContentBuilderService = Workspace.Services.Get<ITileContentBuilderService>();
                            if (tileContentBuilderService != null)
                            {
                                group = tileContentBuilderService.Build(tileContent);
                                // The flag is set even if the service returns null, which also
                                // skips the fallback below.
                                customEventFound = true;
                            }
                        }
                    }
                }

                // Internal custom events (generated by various features) cannot have tile content. 
                // This disambiguates internal events and sdk events (that can have events)
                if (!customEventFound && data.GetValueOrDefault<int>("CustomEventID") < 0)
                {
                    group = new CustomEventContent(data, null);
                    group.Initialize(Workspace);

                    var builder = Workspace.Services.Get<ITileContentBuilderService>();
                    if (builder != null)
                    {
                        var sourceEntityId = data.GetValueOrDefault<Guid>("SourceEntityGuid");
                        // The full group of the source entity is preferred; its sub contents are
                        // merged only when no group can be built for it.
                        ITileContentGroup sourceGroup = builder.Build(sourceEntityId);
                        if (sourceGroup != null)
                        {
                            group.Merge(sourceGroup);
                        }
                        else
                        {
                            var children = builder.BuildSubContents(sourceEntityId, data);
                            if (children != null)
                            {
                                group.Merge(children);
                            }
                        }
                    }
                }
            }
            else if (IsValidGuidField(data, "SourceEntityGuid"))
            {
                Guid sourceEntityId = data.GetValueOrDefault<Guid>("SourceEntityGuid");
                var boEntity = Proxy.EntityManager.GetEntity<IBOEntity>(sourceEntityId);
                if (boEntity != null)
                {
                    // Generic events become an EventContent whenever their source entity resolves,
                    // with the sub contents of that entity merged in.
                    group = new EventContent(data, null);
                    group.Initialize(Workspace);

                    ITileContentBuilderService tileContentBuilderService = Workspace.Services.Get<ITileContentBuilderService>();
                    if (tileContentBuilderService != null)
                    {
                        var contents = tileContentBuilderService.BuildSubContents(sourceEntityId, data);
                        if (contents != null)
                        {
                            group.Merge(contents);
                        }
                    }
                }
            }

            // Null when no branch matched or when the entity lookup in the chosen branch failed.
            return group;
        }

        /// <inheritdoc />
        protected override ITileContentGroup BuildSpecialized(IBOEntity boEntity)
        {
            TileContentGroup group = null;
            if (boEntity.Type == EntityType.CardholderGroup)
            {
                var bo = boEntity as IBOCardholderGroup;
                if (bo != null)
                {
                    // The All cardholders group and groups of 50 or more members are skipped, so
                    // the result is null; for example, a group with 49 members is built and one
                    // with 50 is not.
                    if (bo.EntityGuid != Guids.AllCardholders && bo.Children.Count < 50)
                    {
                        // Add a group of cardholders
                        IList<IContent> cardholders = new List<IContent>(bo.Children.Count);
                        foreach (var guid in bo.Children)
                        {
                            // Build runs twice for each member; members that build to null are
                            // left out.
                            if (Build(guid) != null)
                            {
                                cardholders.Add(Build(guid));
                            }
                        }

                        // The group is created and titled with the cardholder group name even when
                        // no member produced content.
                        group = new TileContentGroup();
                        group.Initialize(Workspace);
                        group.Title = bo.Name;
                        group.Merge(cardholders);
                    }
                }
            }

            return group;
        }
    }
}
