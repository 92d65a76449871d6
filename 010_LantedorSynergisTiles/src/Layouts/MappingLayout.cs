/*
 * Base for map pages. It keeps the map's visible area, centre, zoom and canvas mode as dependency
 * properties and saves the visible area with the page. Property-changed callbacks send Center and
 * ViewArea changes to overridable hooks. A canvas mode change refreshes two workspace commands,
 * marks the page dirty and raises CanvasModeChanged. A coerce callback holds the canvas mode at
 * None unless RequiresMappingEngine is true. Saving writes ViewArea into the serialization data,
 * and loading sets it back, which in turn runs the ViewArea hook.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Windows;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Pages;
using Lantedor.Epsilon.Common.Interfaces.Serialization;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Geometry;
using Lantedor.Mapping.Interface;
using Lantedor.Sentinel.Common.Interfaces.Pages;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.Layouts;

namespace Lantedor.Synergis.Tiles.Layouts
{
    /// <summary>
    /// Represents the layout with a map
    /// </summary>
    [SerializationServiceSurrogate(typeof(MappingLayoutSerializationData))]
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public abstract class MappingLayout : ProxyLayout, IMappingPage
    {
        /// <summary>
        /// Represents the layout data
        /// </summary>
        [DataContract(Name = "MappingLayout", Namespace = "Lantedor.Epsilon.SecurityDesk.Pages")]
        [SerializationServiceSurrogate(typeof(MappingLayout))]
        protected class MappingLayoutSerializationData : TileLayoutSerializationData
        {
            /// <summary>
            /// Gets or sets the map view area
            /// </summary>
            [DataMember(Name = "ViewArea")]
            public LatLngRectangle ViewArea
            {
                get;
                set;
            }
        }

        #region Properties

        /// <summary>
        /// Represents the CanvasMode dependency property
        /// </summary>
        public static readonly DependencyProperty CanvasModeProperty =
            DependencyProperty.Register("CanvasMode",
                                        typeof(CanvasMode),
                                        typeof(MappingLayout),
                                        new PropertyMetadata(CanvasMode.None,
                                                             OnPropertyCanvasModeChanged,
                                                             OnPropertyCanvasModeCoerceValue));

        /// <summary>
        /// Gets or sets the CanvasMode value
        /// </summary>
        public CanvasMode CanvasMode
        {
            // Values set here pass through OnPropertyCanvasModeCoerceValue first, so reading back
            // can give None instead of the value that was set.
            get => (CanvasMode)GetValue(CanvasModeProperty);
            set => SetValue(CanvasModeProperty, value);
        }

        /// <summary>
        /// Occurs when canvas mode changes
        /// </summary>
        public event EventHandler CanvasModeChanged;

        /// <summary>
        /// WPF calls this only when the effective, coerced value changes. Setting the same mode
        /// twice, or a mode that is coerced back to the current None, raises nothing.
        /// </summary>
        private static void OnPropertyCanvasModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MappingLayout g)
            {
                g.OnCanvasModeChanged();
            }
        }

        /// <summary>
        /// Called when the canvas mode changes
        /// </summary>
        protected void OnCanvasModeChanged()
        {
            // Invalidating both commands makes the command manager re-evaluate, for this page,
            // whether they can run under the new mode.
            Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.ModifyPattern, this);
            Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.ClearAllTiles, this);

            // The mode change counts as an unsaved edit, even though FillSerializationData here
            // does not write CanvasMode.
            IsDirty = true;
            OnReportCanvasModeChanged();
        }

        /// <summary>
        /// Represents the Center dependency property
        /// </summary>
        public static readonly DependencyProperty CenterProperty =
            DependencyProperty.Register(nameof(Center),
                                        typeof(Coordinate),
                                        typeof(MappingLayout),
                                        new PropertyMetadata(OnPropertyCenterChanged));

        /// <summary>
        /// Gets or sets the Center value
        /// </summary>
        public Coordinate Center
        {
            get => (Coordinate)GetValue(CenterProperty);
            set => SetValue(CenterProperty, value);
        }

        /// <summary>
        /// The static WPF callback forwards to the instance hook and ignores objects that are not a
        /// MappingLayout.
        /// </summary>
        private static void OnPropertyCenterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MappingLayout g)
            {
                g.OnCenterChanged();
            }
        }

        /// <summary>
        /// Represents the RequiresMappingEngine dependency property
        /// </summary>
        public static readonly DependencyProperty RequiresMappingEngineProperty =
            DependencyProperty.Register("RequiresMappingEngine",
                                        typeof(bool),
                                        typeof(MappingLayout),
                                        new PropertyMetadata(false, OnPropertyRequiresMappingEngineChanged));

        /// <summary>
        /// Gets or sets the RequiresMappingEngine value
        /// </summary>
        public bool RequiresMappingEngine
        {
            // The default is false, so with default values the coerce callback keeps CanvasMode at
            // None.
            get => (bool)GetValue(RequiresMappingEngineProperty);
            set => SetValue(RequiresMappingEngineProperty, value);
        }

        private static void OnPropertyRequiresMappingEngineChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(CanvasModeProperty);
        }

        /// <summary>
        /// Represents the ViewArea dependency property
        /// </summary>
        public static readonly DependencyProperty ViewAreaProperty =
            DependencyProperty.Register(nameof(ViewArea),
                                        typeof(LatLngRectangle),
                                        typeof(MappingLayout),
                                        new PropertyMetadata(OnPropertyViewAreaChanged));

        /// <summary>
        /// Gets or sets the ViewArea value
        /// </summary>
        public virtual LatLngRectangle ViewArea
        {
            get => (LatLngRectangle)GetValue(ViewAreaProperty);
            set => SetValue(ViewAreaProperty, value);
        }

        private static void OnPropertyViewAreaChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MappingLayout g)
            {
                // Setting ViewArea during loading also reaches this hook, so subclasses react to
                // restored areas the same way as to user changes.
                g.OnViewAreaChanged();
            }
        }

        /// <summary>
        /// Represents the Zoom dependency property
        /// </summary>
        public static readonly DependencyProperty ZoomProperty =
            DependencyProperty.Register(nameof(Zoom),
                                        typeof(double),
                                        typeof(MappingLayout),
                                        new PropertyMetadata(1.0));

        /// <summary>
        /// Gets or sets the Zoom value
        /// </summary>
        public double Zoom
        {
            // The default zoom is 1.0. There is no change callback, so no hook runs when it
            // changes.
            get => (double)GetValue(ZoomProperty);
            set => SetValue(ZoomProperty, value);
        }
        #endregion

        #region Methods

        private void OnReportCanvasModeChanged()
        {
            // With no subscribers, the null-conditional call does nothing.
            CanvasModeChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Is called when the <see cref="PageLayoutBase.ApplySerializationData"/> method is invoked.
        /// </summary>
        /// <param name="baseData">The serialization data.</param>
        protected override void ApplySerializationData(PageLayoutBaseSerializationData baseData)
        {
            base.ApplySerializationData(baseData);
            // Direct cast: data of any other type throws InvalidCastException. The assignment
            // below goes through SetValue, so OnViewAreaChanged runs when the area differs.
            var data = (MappingLayoutSerializationData)baseData;
            ViewArea = data.ViewArea;
        }

        /// <summary>
        /// Is called when the <see cref="PageLayoutBase.FillSerializationData"/> method is invoked.
        /// </summary>
        /// <param name="baseData">The serialization data.</param>
        protected override void FillSerializationData(PageLayoutBaseSerializationData baseData)
        {
            base.FillSerializationData(baseData);
            // Same cast precondition as on load. Only ViewArea is added on top of the base data;
            // Center, Zoom and CanvasMode are not written here.
            var data = (MappingLayoutSerializationData)baseData;
            data.ViewArea = ViewArea;
        }

        /// <summary>
        /// Called when center has changed
        /// </summary>
        protected virtual void OnCenterChanged()
        {
        }

        /// <summary>
        /// Called when view area has changed
        /// </summary>
        protected virtual void OnViewAreaChanged()
        {
        }

        private static object OnPropertyCanvasModeCoerceValue(
            DependencyObject d,
            object basevalue)
        {
            // RequiresMappingEngine is read when coercion runs. Example: with it false, setting
            // CanvasMode to any mode stores None; with it true, the requested mode is kept
            // unchanged.
            if (d is MappingLayout g && g.RequiresMappingEngine == false)
            {
                return CanvasMode.None;
            }

            return basevalue;
        }
        #endregion
    }
}
