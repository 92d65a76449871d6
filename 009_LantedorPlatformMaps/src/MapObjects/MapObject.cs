/*
 * Base of the map objects: an object placed on a map, saved in the directory as the XML of the data
 * class that its MapObject attribute names, and turned into a view by CreateView. Deserialize reads
 * that XML and hands it to FillWithSerializedData, which subclasses extend to read their own values
 * after the base ones. BeginUpdate and EndUpdate bracket changes; the outermost EndUpdate raises
 * Invalidated.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Xml.Serialization;
using System.Windows.Media;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.Layers;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.Fields;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace Lantedor.Platform.Maps.MapObjects
{
    public abstract class MapObject : IMapObject
    {
        private int m_updateCount;

        /// <summary>
        /// Brush and state colors are kept untyped so that map objects without them (clusters, imported
        /// shapes) load where no WPF runs.
        /// </summary>
        private object m_background;

        private object m_stateColors;

        protected MapObject()
        {
            Guid = Guid.NewGuid();
            Scale = new Point(1, 1);
        }

        public Guid Guid { get; private set; }

        public virtual Guid? Link { get; set; }

        public Guid? Map { get; private set; }

        public abstract Guid Type { get; }

        public virtual Guid LayerId => DefaultMapLayers.DefaultId;

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double RelativeHeight { get; set; }

        public double RelativeWidth { get; set; }

        public double Rotation { get; set; }

        public int ZIndex { get; set; }

        public Point Scale { get; set; }

        public string Data { get; set; }

        public Guid? File { get; set; }

        public FieldsCollection Fields { get; set; }

        /// <summary>
        /// The brush the object is filled with when no state color applies.
        /// </summary>
        public Brush Background
        {
            get { return (Brush)m_background; }
            set { m_background = value; }
        }

        /// <summary>
        /// The color of the object for each state of the entity it links to.
        /// </summary>
        public List<MapItemStateColor> StateColors
        {
            get { return (List<MapItemStateColor>)(m_stateColors ?? (m_stateColors = new List<MapItemStateColor>())); }
            set { m_stateColors = value; }
        }

        /// <summary>
        /// Whether the object is shown in the current state of its entity.
        /// </summary>
        public bool IsStateVisible { get; set; } = true;

        public virtual bool IsClusterable => true;

        public bool IsClustered { get; set; }

        public virtual bool IsSerializable => true;

        public IMapObjectProvider Owner { get; private set; }

        public IWorkspace Workspace { get; private set; }

        public IDatastoreProxy Proxy { get; private set; }

        public event EventHandler Invalidated;

        public void Initialize(IWorkspace workspace, IMapObjectProvider owner)
        {
            Workspace = workspace;
            Owner = owner;
            Initialize(workspace?.Proxy);
        }

        public void Initialize(IDatastoreProxy proxy)
        {
            Proxy = proxy;
        }

        public void BeginUpdate(bool isLocalUpdate)
        {
            m_updateCount++;
        }

        public void EndUpdate()
        {
            if (m_updateCount > 0 && --m_updateCount == 0)
            {
                OnInvalidated();
            }
        }

        public IMapObjectView CreateView(IMapContext context)
        {
            return CreateView();
        }

        public abstract IMapObjectView CreateView();

        public virtual bool IsValid()
        {
            return Guid != Guid.Empty;
        }

        public virtual IEnumerable<PrefetchQueryData> Prefetch()
        {
            return null;
        }

        public bool Deserialize(Guid mapId, string xml)
        {
            Type dataType = GetType().GetCustomAttribute<MapObjectAttribute>()?.SerializedDataType;
            if (dataType == null || string.IsNullOrEmpty(xml))
            {
                return false;
            }
            try
            {
                SerializedData data;
                using (var reader = new StringReader(xml))
                {
                    data = (SerializedData)new XmlSerializer(dataType).Deserialize(reader);
                }
                FillWithSerializedData(Proxy, mapId, data);
                return true;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }

        public string Serialize(Guid mapId)
        {
            Type dataType = GetType().GetCustomAttribute<MapObjectAttribute>()?.SerializedDataType;
            if (dataType == null || !IsSerializable)
            {
                return null;
            }
            object data = Activator.CreateInstance(dataType, this);
            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add(string.Empty, string.Empty);
            using (var writer = new StringWriter())
            {
                new XmlSerializer(dataType).Serialize(writer, data, namespaces);
                return writer.ToString();
            }
        }

        public void SetInitialParameters(Guid uniqueId, Guid? mapId)
        {
            Guid = uniqueId;
            Map = mapId;
        }

        public bool Equals(IMapObject other)
        {
            if (other == null)
            {
                return false;
            }
            return Guid == other.Guid &&
                Math.Abs(Latitude - other.Latitude) < 1E-6 &&
                Math.Abs(Longitude - other.Longitude) < 1E-6 &&
                Math.Abs(RelativeWidth - other.RelativeWidth) < 1E-6 &&
                Math.Abs(RelativeHeight - other.RelativeHeight) < 1E-6 &&
                Math.Abs(Rotation - other.Rotation) < 1E-6 && Scale == other.Scale && ZIndex == other.ZIndex &&
                Link == other.Link;
        }

        /// <summary>
        /// Reads the saved values back; subclasses call the base first, then read their own.
        /// </summary>
        protected virtual void FillWithSerializedData(IDatastoreProxy proxy, Guid mapId, SerializedData data)
        {
            Latitude = data.Latitude;
            Longitude = data.Longitude;
            RelativeWidth = data.RelativeWidth;
            RelativeHeight = data.RelativeHeight;
            Rotation = data.Rotation;
            Scale = new Point(data.ScaleX, data.ScaleY);
            ZIndex = data.ZIndex;
        }

        protected void OnInvalidated()
        {
            Invalidated?.Invoke(this, EventArgs.Empty);
        }
    }
}
