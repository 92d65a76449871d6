// Stand-in for the map platform's contract (not available here): a map object as the map module handles it: placed,
// serialized to the directory, and turned into a view.
using System;
using System.Collections.Generic;
using System.Windows;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.Fields;

namespace Lantedor.Platform.Interfaces.Maps
{
    public interface IMapObject : Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IMapObject, IEquatable<IMapObject>
    {
        FieldsCollection Fields { get; set; }

        bool IsClusterable { get; }

        bool IsClustered { get; set; }

        bool IsSerializable { get; }

        IMapObjectProvider Owner { get; }

        Point Scale { get; set; }

        event EventHandler Invalidated;

        void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, IMapObjectProvider owner);

        void Initialize(IDatastoreProxy proxy);

        void BeginUpdate(bool isLocalUpdate);

        void EndUpdate();

        IMapObjectView CreateView(IMapContext context);

        bool IsValid();

        IEnumerable<PrefetchQueryData> Prefetch();

        bool Deserialize(Guid mapId, string xml);

        string Serialize(Guid mapId);

        void SetInitialParameters(Guid uniqueId, Guid? mapId);
    }
}
