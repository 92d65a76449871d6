/*
 * Keeps a layer of field-of-view adorners in step with a monitoring object. Every adorner that
 * enters the layer through AddVisual or InsertChild is registered with that object, and every one
 * that leaves through RemoveVisual or Clear is unregistered. Initialize creates the monitoring
 * object, so adorners added before it is called are never registered. IsMonitoring is forwarded to
 * the monitoring object, and InvalidateFieldOfViews asks each adorner to recompute its field of
 * view, optionally limited to a list of shapes.
 */
using Lantedor.Mapping;
using Lantedor.Mapping.Interface;
using Lantedor.Platform.Maps.Controls;
using Lantedor.Platform.Maps.Items;
using Lantedor.Platform.Maps.Monitoring;
using Lantedor.Sentinel.Resources;
using Lantedor.Workspace;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Lantedor.Mapping.Layers;

namespace Lantedor.Platform.Maps.Layers.Visuals
{
    /// <summary>
    /// Layer that holds the field of view visuals of the map.
    /// </summary>
    public sealed class FieldOfViewLayer : MapVisualsLayer, IWorkspaceExtension
    {
        /// <summary>
        /// Is Monitoring property.
        /// </summary>
        public static readonly DependencyProperty IsMonitoringProperty =
            DependencyProperty.Register("IsMonitoring", typeof(bool), typeof(FieldOfViewLayer),
                new PropertyMetadata(true, OnIsMonitoringPropertyChanged));

        /// <summary>
        /// Null until Initialize runs, so every member that uses it checks for null first. Dispose
        /// releases it.
        /// </summary>
        private MapFieldOfViewsMonitoring m_fovMonitoring;

        /// <summary>
        /// Workspace used when Initialize is called.
        /// </summary>
        public Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; private set; }


        /// <summary>
        /// The property that will tell if the fields of view are being monitored for changes from the server.
        /// </summary>
        public bool IsMonitoring
        {
            get { return (bool)GetValue(IsMonitoringProperty); }
            set { SetValue(IsMonitoringProperty, value); }
        }

        /// <summary>
        /// The default constructor for this layer.
        /// </summary>
        public FieldOfViewLayer()
        {
            Id = DefaultMapLayers.FovId;
            DisplayName = TLanguage.GetString(12332);
        }

        /// <inheritdoc />
        public override void AddVisual(System.Windows.Media.Visual visual)
        {
            base.AddVisual(visual);

            // Checking Contains after the base call registers the visual only if the base layer
            // actually took it. The cast requires every accepted visual to be a
            // FieldOfViewAdorner.
            if (Contains(visual) && m_fovMonitoring != null)
            {
                m_fovMonitoring.AddItem((FieldOfViewAdorner)visual);
            }
        }

        /// <inheritdoc />
        public override void Show()
        {
            // Showing is skipped when no engine is attached, and also while the map is being
            // panned.
            if (MapEngine != null && !MapEngine.IsPanning)
            {
                base.Show();
            }
        }

        /// <inheritdoc />
        public override void Clear()
        {
            // Monitored items are dropped before the base layer clears its children.
            m_fovMonitoring?.ClearItems();
            base.Clear();
        }

        /// <summary>
        /// Initialize the field of view layer and its monitoring.
        /// </summary>
        public void Initialize(IWorkspace workspace)
        {
            // The explicit cast requires the workspace to also implement the Epsilon workspace
            // interface; if it doesn't, the cast throws before monitoring is created.
            Workspace = (Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace)workspace;

            m_fovMonitoring = new MapFieldOfViewsMonitoring();
            m_fovMonitoring.Initialize(workspace);
            m_fovMonitoring.IsMonitoring = IsMonitoring;
        }

        /// <inheritdoc />
        public override void InsertChild(int index, IMapObjectView item)
        {
            base.InsertChild(index, item);

            if (Contains(item) && m_fovMonitoring != null)
            {
                m_fovMonitoring.AddItem((FieldOfViewAdorner)item);
            }
        }

        /// <inheritdoc />
        public override void RemoveVisual(System.Windows.Media.Visual item)
        {
            // The Contains check must run before base.RemoveVisual, because afterwards the item is
            // no longer a child and would stay registered.
            if (Contains(item) && m_fovMonitoring != null)
            {
                m_fovMonitoring.RemoveItem((FieldOfViewAdorner)item);
            }

            base.RemoveVisual(item);
        }

        /// <summary>
        /// Update every field of view of the layer.
        /// </summary>
        /// <param name="shapesFilter">The shapes to filter.</param>
        public void InvalidateFieldOfViews(List<ShapeItem> shapesFilter = null)
        {
            // A null filter is passed through unchanged. Children that are not FieldOfViewAdorner
            // instances are skipped.
            foreach (var child in Children)
            {
                if (child is FieldOfViewAdorner fieldOfViewAdorner)
                {
                    fieldOfViewAdorner.UpdateFieldOfView(shapesFilter);
                }
            }
        }

        private static void OnIsMonitoringPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (d is FieldOfViewLayer overlay)
            {
                overlay.OnIsMonitoringChanged();
            }
        }

        private void OnIsMonitoringChanged()
        {
            // Before Initialize the new value is only kept in the property and is not forwarded.
            if (m_fovMonitoring != null)
            {
                m_fovMonitoring.IsMonitoring = IsMonitoring;
            }
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // The monitoring object is released only on an explicit dispose.
            if (disposing)
            {
                m_fovMonitoring?.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
