/*
 * Draws a camera's coverage as a wedge around the pixel position of its FieldOfViewMapItem, and
 * cuts shadows into it behind shapes that block the view. UpdateFieldOfView checks the map state
 * and gathers the shapes in view. RefreshFovWithMapItemps keeps the shapes whose edges reach the
 * camera's circle of reach. ComputeNewFov builds the wedge edges, drops shapes outside them and
 * projects each vertex to the ground. DisplayFieldOfView then merges wedge, shadows and visible
 * shape parts into m_fieldOfViewGeometry, which OnRender paints. Mouse drags and
 * MovePtzToPixelCoordinates turn a pixel into pan, tilt and zoom and raise PtzChanged, while
 * UpdatePtzFromCoordinates applies device reports the other way. The geometry, transforms and
 * thumbs only exist once the deferred InitializeFieldOfViewItem has run, and most refresh paths
 * return early before that.
 */
namespace Lantedor.Platform.Maps.Controls
{
    using Lantedor.Geometry;
    using Lantedor.Platform.Interfaces.Maps;
    using Lantedor.Platform.Maps.Common;
    using Lantedor.Platform.Maps.Items;
    using Lantedor.Platform.Maps.Layers;
    using Lantedor.Platform.Maps.Thumbs;
    using Lantedor.Platform.Maps.Utils;
    using Lantedor.Synergis.Common;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Windows.Data;
    using Lantedor.Windows.Controls;
    using Lantedor.Windows.Data.Converters;
    using Lantedor.Mapping.Interface;
    using System;
    using System.Collections.Generic;
    using System.Data.Spatial;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using System.Windows.Threading;
    using IMapObjectView = Lantedor.Platform.Interfaces.Maps.IMapObjectView;
    using FeatureManager = Lantedor.Synergis.Windows.Data.FeatureManager;

    /// <summary>
    /// FieldOfViewAdorner
    /// </summary>
    public class FieldOfViewAdorner : FrameworkElement, IMapObjectViewChild, IDisposable
    {
        #region Constants

        /// <summary>
        /// Elevation used to project the blocked area of shapes that are not below the field of view
        /// </summary>
        private const double ElevationBlockedArea = 500.0;
        #endregion Constants

        #region Dependency properties

        /// <summary>
        /// IsSelected Property
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty;

        /// <summary>
        /// ComputeFieldOfView Property
        /// </summary>
        public static readonly DependencyProperty ComputeFieldOfViewProperty;

        /// <summary>
        /// Blind spot detection Property
        /// </summary>
        public static readonly DependencyProperty BlindSpotDetectionEnabledProperty;

        #endregion Dependency property

        #region Attributes

        /// <summary>
        /// The _fov brush
        /// </summary>
        private Brush m_fovBrush;

        /// <summary>
        /// Brushes shared by all instances and built once in the static constructor; the radial
        /// ones are frozen so any instance can reuse them. UpdateFovBrush chooses between fixed and
        /// PTZ, each with a solid blind-spot variant, and MovePtzToPixelCoordinates swaps in the
        /// mobile brush while the user is aiming.
        /// </summary>
        private static readonly RadialGradientBrush s_fovBrushFixed;

        private static readonly RadialGradientBrush s_fovBrushPTZ;

        private static readonly RadialGradientBrush s_fovBrushMobile;

        private static readonly SolidColorBrush s_fovBrushFixedBlindSpotDetection;

        private static readonly SolidColorBrush s_fovBrushPTZBlindSpotDetection;

        /// <summary>
        /// ArrangeOverride pairs these thumbs with m_arcPoints by position, so the order InitThumbs
        /// adds them in must match the start, middle, end order that GetArcPoints returns.
        /// </summary>
        private readonly List<FieldOfViewArcThumb> m_fieldOfViewArcThumbs = new List<FieldOfViewArcThumb>();

        /// <summary>
        /// Holds one presenter per thumb, but only for thumbs that found an adorner layer.
        /// UpdateThumbsPosition uses the first entry to reach that layer, so an empty list means
        /// thumbs are never repositioned.
        /// </summary>
        private readonly List<AdornerContentPresenter> m_fieldOfViewArcThumbsPresenter = new List<AdornerContentPresenter>();

        /// <summary>
        /// Circle centred on the item, whose radius DisplayFieldOfView sets to the reach in pixels.
        /// OnRender fills it with the radial brush under a clip to the wedge path, so the colour
        /// fades toward the edge of reach only inside the visible area.
        /// </summary>
        private EllipseGeometry m_ellipseGeometry;

        /// <summary>
        /// The _arc segment
        /// </summary>
        private ArcSegment m_arcSegment;

        /// <summary>
        /// The _field of view map item
        /// </summary>
        private readonly FieldOfViewMapItem m_fieldOfViewMapItem;

        /// <summary>
        /// The _line segment
        /// </summary>
        private LineSegment m_lineSegment;

        /// <summary>
        /// The _path
        /// </summary>
        private Path m_path;

        /// <summary>
        /// The _path pen
        /// </summary>
        private Pen m_pathPen;

        /// <summary>
        /// The _rt arc
        /// </summary>
        private RotateTransform m_rtArc;

        /// <summary>
        /// The _tranlate transform
        /// </summary>
        private TranslateTransform m_tranlateTransform;

        /// <summary>
        /// The _visual children
        /// </summary>
        private VisualCollection m_visualChildren;

        /// <summary>
        /// The _map engine
        /// </summary>
        private IMapEngine m_mapEngine;

        /// <summary>
        /// Three points in the item's local pixel space: start edge, middle and end edge of the
        /// arc. RefreshArcPoints rebuilds them, and ArrangeOverride centres one thumb on each.
        /// </summary>
        private List<Point> m_arcPoints = new List<Point>();

        /// <summary>
        /// The m_proxy
        /// </summary>
        private readonly IDatastoreProxy m_proxy;

        /// <summary>
        /// The m_workspace
        /// </summary>
        private readonly IWorkspace m_workspace;
        #endregion Attributes

        #region Properties

        /// <summary>
        /// Gets the angle of view.
        /// </summary>
        /// <value>The angle of view.</value>
        private double AngleOfView
        {
            // With blind-spot detection on a PTZ camera, the angle is a near-full circle. It is
            // kept just under 360 so the start and end edges stay distinct points, because an arc
            // segment that ends where it starts draws nothing. ComputeNewFov also skips its wedge
            // filter for anything at or above 359 degrees.
            get
            {
                if (m_fieldOfViewMapItem != null)
                {
                    if (!BlindSpotDetectionEnabled || IsFixed)
                    {
                        return m_fieldOfViewMapItem.AngleOfView;
                    }
                }
                return 359.99;
            }
        }

        /// <summary>
        /// Gets the Field of view distance
        /// </summary>
        private double Distance
        {
            get
            {
                // Returns meters, chosen in this order: no item gives 0; blind-spot detection uses
                // MaxDistance; designer mode without computing, or no positive tilt-derived
                // distance yet, uses the item's stored Distance; otherwise it uses m_distance from
                // the last aim or device report. ComputeCurrentDistance caps the result at
                // MaxDistance before it is converted to pixels.
                return m_fieldOfViewMapItem == null ? 0 :
                        BlindSpotDetectionEnabled ? m_fieldOfViewMapItem.MaxDistance :
                        (m_fieldOfViewMapItem.IsInDesignerMode && !ComputeFieldOfView) || !(m_distance > 0) ? m_fieldOfViewMapItem.Distance :
                        m_distance;
            }
        }

        /// <summary>
        /// Gets the guid of the parent map item which this object will attach to
        /// </summary>
        public Guid MapItemGuid => m_fieldOfViewMapItem?.EntityId ?? Guid.Empty;

        /// <summary>
        /// Gets the unique id of the parent map item which this object will attach to
        /// </summary>
        public Guid MapItemUniqueId => m_fieldOfViewMapItem?.UniqueId ?? Guid.Empty;

        /// <summary>
        /// Gets the layer this object belongs to
        /// </summary>
        public Guid LayerId => DefaultMapLayers.FovId;

        /// <summary>
        /// Gets the parent map item
        /// </summary>
        public MapItem ParentMapItem => m_fieldOfViewMapItem;

        #endregion

        #region Dependency properties

        /// <summary>
        /// Whether the image is selected
        /// </summary>
        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set
            {
                SetValue(IsSelectedProperty, value);
                // m_isSelected is what UpdateThumbsPosition reads. Values that reach the
                // dependency property through SetValue or a binding do not pass through this
                // setter and do not update it.
                m_isSelected = value;
            }
        }

        /// <summary>
        /// Whether we should compute the field of view
        /// </summary>
        public bool ComputeFieldOfView
        {
            get => (bool)GetValue(ComputeFieldOfViewProperty);

            set => SetValue(ComputeFieldOfViewProperty, value);
        }

        /// <summary>
        /// Whether we should compute the blind spot calculation or not.
        /// </summary>
        public bool BlindSpotDetectionEnabled
        {
            get => (bool)GetValue(BlindSpotDetectionEnabledProperty);
            set => SetValue(BlindSpotDetectionEnabledProperty, value);
        }

        /// <summary>
        /// Indicates if the adorned FoV is a fixed one
        /// </summary>
        public bool IsFixed => m_fieldOfViewMapItem == null || m_fieldOfViewMapItem.IsFixed;
        #endregion Dependency properties

        #region FrameworkElement overrides

        /// <summary>
        /// Gets the number of visual child elements within this element.
        /// </summary>
        protected override int VisualChildrenCount => m_visualChildren?.Count ?? 0;
        #endregion FrameworkElement overrides

        #region IFieldOfViewAdorner Implementation

        /// <summary>
        /// PTZ changed event
        /// </summary>
        public event EventHandler<FieldOfViewAdornerPtzArgs> PtzChanged;

        /// <summary>
        /// Entity Id changed event
        /// </summary>
        public event EventHandler<EntityIdChangedArgs> EntityIdChanged;

        /// <summary>
        /// Gets the offset of the FoV via direction and reorientation.
        /// </summary>
        /// <value>
        /// The angle.
        /// </value>
        public double Angle
        {
            get => m_angle;
            set
            {
                // The comparison is taken before storing, so the costly UpdateFieldOfView runs
                // only on a real change. The designer-mode Offset write below happens even when
                // the value is unchanged.
                bool hasChanged = value != m_angle;
                m_angle = value;

                // In designerMode and computeFieldOfView is false, it means that we need to update the applied offset
                if (m_fieldOfViewMapItem is { IsInDesignerMode: true }  && !ComputeFieldOfView)
                {
                    // Only in designer mode without live computing: dragging or rotating here
                    // changes the stored mounting offset of the item.
                    m_fieldOfViewMapItem.Offset = value;
                }

                if (hasChanged)
                {
                    UpdateFieldOfView();
                }
            }
        }

        /// <summary>
        /// Set once in Init. Together with m_hasPrivilege, it decides whether a mouse press may
        /// start aiming a PTZ camera.
        /// </summary>
        private bool IsLicenseValid { get; set; }
        #endregion IFieldOfViewAdorner Implementation

        #region Private variables used for animation

        /// <summary>
        /// The angle
        /// </summary>
        private double m_angle;

        /// <summary>
        /// The _field of view geometry
        /// </summary>
        private CombinedGeometry m_fieldOfViewGeometry;

        /// <summary>
        /// The pan from the camera
        /// </summary>
        private double m_pan;

        /// <summary>
        /// The tilt from the camera
        /// </summary>
        private double m_tilt;

        /// <summary>
        /// The Distance
        /// </summary>
        private double m_distance;

        /// <summary>
        /// The _is moving PTZ field of view
        /// </summary>
        private bool m_isMovingPTZFov;

        /// <summary>
        /// Offset from fixed camera
        /// </summary>
        private double m_initialOffset;

        /// <summary>
        /// Has privilege
        /// </summary>
        private bool m_hasPrivilege;

        /// <summary>
        /// The _is disposed
        /// </summary>
        private bool m_isDisposed;

        /// <summary>
        /// Boolean indicated if it's selected
        /// </summary>
        private bool m_isSelected;

        /// <summary>
        /// Set when the user aims the camera. The next device report in UpdateFromCoordinates reads
        /// it once to decide whether to resend a reversed tilt, then clears it.
        /// </summary>
        private bool m_isLastUpdateByUser;

        /// <summary>
        /// True during the blink and the pause after a selection. UpdateFromCoordinates drops
        /// device reports while it is set, so the user's chosen aim stays drawn.
        /// </summary>
        private bool m_inFoVAnimation;

        /// <summary>
        /// Replaced on every new animation. Cancelling the previous source keeps an older animation
        /// from restoring the brush and clearing m_inFoVAnimation after a newer one has started.
        /// </summary>
        private CancellationTokenSource m_foVAnimationCancellationTokenSource;

        /// <summary>
        /// The Zoom
        /// </summary>
        private double m_zoom = 1;

        #endregion Private variables used for animation

        #region Constructor / Destructor

        /// <summary>
        /// All three properties default to false and route changes to instance handlers. The
        /// blind-spot colours get alpha 200 of 255, so the solid fill still lets the map show
        /// through.
        /// </summary>
        static FieldOfViewAdorner()
        {
            IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(FieldOfViewAdorner), new PropertyMetadata(false, OnIsSelectedPropertyChanged));
            ComputeFieldOfViewProperty = DependencyProperty.Register("ComputeFieldOfView", typeof(bool), typeof(FieldOfViewAdorner), new PropertyMetadata(false, OnComputeFieldOfViewPropertyChanged));
            BlindSpotDetectionEnabledProperty = DependencyProperty.Register("BlindSpotDetectionEnabled", typeof(bool), typeof(FieldOfViewAdorner), new PropertyMetadata(false, OnBlindSpotDetectionEnabledPropertyChanged));

            // The mobile brush spreads its gradient over a wider radius (0.6) at lower opacity
            // (0.2), so an aim in progress looks fainter than a settled one.
            s_fovBrushFixed = CreateFovBrush(Colors.DodgerBlue, 0.5, 0.5);
            s_fovBrushPTZ = CreateFovBrush(Colors.Lime, 0.5, 0.5);
            s_fovBrushMobile = CreateFovBrush(Colors.Lime, 0.6, 0.2);

            var fixedBlindSpotColor = Colors.DarkBlue;
            var ptzBlindSpotColor = Colors.DarkGreen;
            fixedBlindSpotColor.A = 200;
            ptzBlindSpotColor.A = 200;
            s_fovBrushFixedBlindSpotDetection = new SolidColorBrush(fixedBlindSpotColor);
            s_fovBrushPTZBlindSpotDetection = new SolidColorBrush(ptzBlindSpotColor);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FieldOfViewAdorner" /> class.
        /// </summary>
        /// <param name="fieldOfViewMapItem">The field of view map item.</param>
        /// <param name="workspace">The workspace.</param>
        public FieldOfViewAdorner(FieldOfViewMapItem fieldOfViewMapItem, IWorkspace workspace)
        {
            m_fieldOfViewMapItem = fieldOfViewMapItem;
            m_workspace = workspace;
            // The workspace must not be null, because its proxy is read right away; security and
            // entity lookups later go through m_proxy.
            m_proxy = workspace.Proxy;

            // Building geometry and thumbs waits until Loaded priority, after the element can be
            // in the visual tree, because BuildArcThumbAdorner needs AdornerLayer.GetAdornerLayer
            // to find a layer. Until then m_path and m_rtArc are null and refreshes return early.
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(InitializeFieldOfViewItem));
            Init();
        }
        #endregion Constructor / Destructor

        /// <summary>
        /// The display fo v
        /// </summary>
        private bool m_displayFoV = true;

        #region IDisposable Members

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {

            // Removes the presenters from their adorner layer and empties the list. It is the
            // m_isDisposed flag that makes the deferred initialisation and queued PTZ updates skip
            // their work.
            if (disposing && m_fieldOfViewArcThumbsPresenter != null)
            {
                foreach (var presenter in m_fieldOfViewArcThumbsPresenter)
                {
                    (VisualTreeHelper.GetParent(presenter) as AdornerLayer)?.Remove(presenter);
                }
            }

            m_fieldOfViewArcThumbsPresenter?.Clear();

            m_isDisposed = true;
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="FieldOfViewAdorner" /> class.
        /// </summary>
        ~FieldOfViewAdorner()
        {
            Dispose(false);
        }
        #endregion IDisposable Members

        #region FrameworkElement overrides

        /// <summary>
        /// Invoked when an unhandled PreviewMouseLeftButtonDown routed event is raised on this element. Implement this method to add class handling for this event.
        /// </summary>
        /// <param name="e">The MouseButtonEventArgs that contains the event data.</param>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Aiming starts only outside designer mode or while computing is on, and only for a
            // PTZ camera entity with a valid license, the BasicPtzOperations privilege and
            // blind-spot detection off. Capturing the mouse makes later moves and the button
            // release reach this element even when the pointer leaves it.
            base.OnPreviewMouseDown(e);

            // A missing camera entity gives null here, and the press is then ignored.
            var cameraEntity = m_proxy.EntityManager.GetEntity<IBOCamera>(m_fieldOfViewMapItem.EntityId);

            if (!m_fieldOfViewMapItem.IsInDesignerMode || m_fieldOfViewMapItem.ComputeFieldOfView)
            {
                if (cameraEntity != null)
                {
                    if (cameraEntity.IsPtz && IsLicenseValid && m_hasPrivilege && !BlindSpotDetectionEnabled)
                    {
                        m_isMovingPTZFov = true;
                        CaptureMouse();
                    }
                }
            }
        }

        /// <summary>
        /// Invoked when an unhandled PreviewMouseMove attached event reaches an element in its route that is derived from this class. Implement this method to add class handling for this event.
        /// </summary>
        /// <param name="e">The MouseEventArgs that contains the event data.</param>
        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);

            // Each move re-aims the drawn wedge. Because m_isMovingPTZFov is set,
            // MovePtzToPixelCoordinates does not raise PtzChanged during the drag; the release
            // handler sends the final values once.
            if (m_isMovingPTZFov)
            {
                var pt = e.GetPosition(this);
                MovePtzToPixelCoordinates(pt, null);
            }
        }

        /// <summary>
        /// Moves the field of view to pixel coordinates
        /// </summary>
        /// <param name="relativeMouseLocation"></param>
        /// <param name="smartClickPosition">Can be null if the user is using manual positionning</param>
        public void MovePtzToPixelCoordinates(Point relativeMouseLocation, SmartClickPosition smartClickPosition)
        {
            // Dashed, thicker outline and the mobile brush mark an aim the camera has not
            // confirmed yet. UpdateFovBrush restores the normal look after the animation or on the
            // next device report.
            m_fovBrush = s_fovBrushMobile;
            m_pathPen.Thickness = 1.3;
            m_pathPen.DashStyle = DashStyles.Dash;

            var xPos = relativeMouseLocation.X;
            var yPos = relativeMouseLocation.Y;
            var pos = new Point(m_fieldOfViewMapItem.ActualWidth / 2, m_fieldOfViewMapItem.ActualHeight / 2);

            // The value is in degrees. Atan of dy/dx alone covers only -90 to 90, so the pointer's
            // side is checked next. Traced: straight above the reference point, dx is 0 and dy
            // negative, so Atan(-infinity) is -90 and adding 90 gives 0. To the right gives 90,
            // below gives 180, and to the left gives 0 + 180 + 90 = 270. The bearing therefore
            // runs clockwise from up.
            var angleInRadians = (Math.Atan((yPos - pos.Y) / (xPos - pos.X))) * 180 / Math.PI;

            if ((xPos - pos.X) < 0)
            {
                angleInRadians += 180;
            }

            angleInRadians += 90;

            Angle = angleInRadians;

            // offset from the fixed camera
            var initialOffset = ComputeFieldOfView ? m_initialOffset : m_fieldOfViewMapItem.Offset;

            // The pan is the bearing relative to the camera's mounting, wrapped into -180..180. C#
            // % keeps the dividend's sign, so both ends are checked. Example: bearing 30, offset
            // 100, hardware offset 10 gives 30 - 90 = -60. Bearing 350 with zero offsets gives
            // 350, then -10. When computing is on, the offset used is m_initialOffset, captured in
            // OnComputeFieldOfViewChanged.
            m_pan = (angleInRadians - (initialOffset - m_fieldOfViewMapItem.HardwareOffset)) % 360;
            if (m_pan < -180)
            {
                m_pan += 360;
            }

            if (m_pan > 180)
            {
                m_pan -= 360;
            }

            var distance = Math.Sqrt(Math.Pow(xPos - m_fieldOfViewMapItem.ActualWidth / 2, 2) + Math.Pow(yPos - m_fieldOfViewMapItem.ActualHeight / 2, 2));
            // The pixel length is converted to meters using the map scale at the item's latitude,
            // then capped at MaxDistance so the tilt never aims past reach.
            var distanceInMeters = ComputeCurrentDistanceFromPixelToMeters(distance);

            if (distanceInMeters > m_fieldOfViewMapItem.MaxDistance)
            {
                distanceInMeters = m_fieldOfViewMapItem.MaxDistance;
            }

            // Tilt is 90 minus the angle whose tangent is ground distance over altitude. Example:
            // altitude 5 m and distance 5 m give Atan(1) = 45 degrees, so tilt 45. Distance 0
            // gives 90. A zero altitude gives an infinite ratio, so tilt 0 for any positive
            // distance.
            angleInRadians = (-Math.Atan((distanceInMeters / m_fieldOfViewMapItem.Altitude)) + (Math.PI / 2));

            m_tilt = (angleInRadians * 180) / Math.PI;

            // UpdateFromCoordinates sets IsReversed when the device reports a negative tilt, so
            // flipping the sign here keeps the sent value on the device's side of zero.
            if (m_fieldOfViewMapItem.IsReversed)
            {
                m_tilt *= -1;
            }

            m_distance = distanceInMeters;

            if (smartClickPosition != null)
            {
                if (smartClickPosition.SmartDragSize.Width > 0)
                {
                    if (smartClickPosition.SmartDragSize.Height > 0)
                    {
                        // Zoom is recomputed only when the smart-click rectangle has positive
                        // width and height; otherwise the previous m_zoom is sent again.
                        m_zoom = CalculateZoom(new Rect(new Point(smartClickPosition.X, smartClickPosition.Y), smartClickPosition.SmartDragSize));
                    }
                }
            }

            // Update fov angle
            m_isLastUpdateByUser = true;

            // Outside a drag, meaning a smart click or an external call, the new pan, tilt and
            // zoom are sent now. During a drag the release handler sends them.
            if (!m_isMovingPTZFov)
            {
                OnPtzChanged();
            }

            // Start FoV animation
            if (smartClickPosition != null)
            {
                // A smart click redraws at once and then starts the blink. The animation runs on
                // the thread pool and reaches the UI only through the dispatcher.
                UpdateFieldOfView();
                m_foVAnimationCancellationTokenSource?.Cancel(false);
                m_foVAnimationCancellationTokenSource = new CancellationTokenSource();
                Task.Run(() => StartFovSelectionAnimation(m_foVAnimationCancellationTokenSource.Token));
            }
        }

        /// <summary>
        /// Blinks three times, 100 ms hidden and 100 ms shown each, so 600 ms. It then waits 2.2 s
        /// and restores the normal brush on the UI thread. Cancellation is checked only after the
        /// pause, so a replaced animation still finishes its blinks but leaves the brush and the
        /// flag to the newer one.
        /// </summary>
        private async Task StartFovSelectionAnimation(CancellationToken cancellationToken)
        {
            m_inFoVAnimation = true;
            int interval = 100;

            for (int i = 0; i < 3; i++)
            {
                await HideShowFoV(interval);
            }

            await Task.Delay(2200);

            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            m_inFoVAnimation = false;
            await Dispatcher.InvokeAsync(() =>
            {
                UpdateFovBrush();
                InvalidateVisual();
            });
        }

        private async Task HideShowFoV(int interval)
        {
            // m_displayFoV is written from a pool thread and read by OnRender. The invalidation
            // goes through the dispatcher so the redraw happens on the UI thread.
            m_displayFoV = false;
            await Dispatcher.InvokeAsync(InvalidateVisual);
            await Task.Delay(interval);
            m_displayFoV = true;
            await Dispatcher.InvokeAsync(InvalidateVisual);
            await Task.Delay(interval);
        }

        private double CalculateZoom(Rect smartDragRectangle)
        {
            // When the camera has no pixel position, 0 is returned. ComputeNewFov narrows the
            // wedge only when m_zoom is above 1, so that case draws the full angle.
            var imagePixel = m_mapEngine.CoordinateToPixel(new Coordinate(m_fieldOfViewMapItem.Latitude, m_fieldOfViewMapItem.Longitude));
            if (imagePixel == null)
            {
                return 0;
            }

            var viewOrigin = imagePixel.Value;
            // The sweep rays are twice the reach long, so a rectangle drawn a little past the arc
            // still counts as hit.
            var radius = ComputeCurrentDistance() * 2;

            var viewEnd = new Point(viewOrigin.X + radius, viewOrigin.Y);
            var baseSegment = new Segment(viewOrigin, viewEnd);
            var size = FindZoomOptimalViewAngle(baseSegment, Angle, smartDragRectangle);
            // Each side of the wedge loses `size` degrees, so zoom is the full angle over the
            // narrowed one. Example: 60 degrees with 15 untouched on the tighter side gives 60 /
            // 30 = 2. If no ray touches the rectangle, size grows past the angle and the ratio
            // turns negative, so Math.Max returns 1.
            return Math.Max(1, AngleOfView / (AngleOfView - (size * 2)));
        }

        /// <summary>
        /// Sweeps rays in 1-degree steps inward from the start edge, and separately from the end
        /// edge, until one touches the rectangle. It returns the smaller of the two untouched
        /// margins, so the narrowed wedge stays centred on the current direction and still covers
        /// the rectangle on its tighter side.
        /// </summary>
        private double FindZoomOptimalViewAngle(Segment baseSegment, double currentAngle, Rect smartDragRectangle)
        {
            var rect = new RectangleGeometry()
            {
                Rect = smartDragRectangle,
            };

            var startAngle = currentAngle - AngleOfView / 2;
            var endAngle = currentAngle + AngleOfView / 2;

            var viewOptimalStart = startAngle;
            for (; viewOptimalStart <= endAngle; viewOptimalStart++)
            {
                var segment = new Segment(baseSegment.PointA, baseSegment.PointB);
                segment.Rotate(-1 * (viewOptimalStart - 90));
                var lineGeometry = new LineGeometry(segment.PointA, segment.PointB);

                if (rect.FillContainsWithDetail(lineGeometry) != IntersectionDetail.Empty)
                {
                    break;
                }
            }

            var viewOptimalEnd = endAngle;
            for (; viewOptimalEnd >= startAngle; viewOptimalEnd--)
            {
                var segment = new Segment(baseSegment.PointA, baseSegment.PointB);
                segment.Rotate(-1 * (viewOptimalEnd - 90));
                var lineGeometry = new LineGeometry(segment.PointA, segment.PointB);

                if (rect.FillContainsWithDetail(lineGeometry) != IntersectionDetail.Empty)
                {
                    break;
                }
            }

            var size = viewOptimalStart - startAngle;

            if (endAngle - viewOptimalEnd < size)
            {
                size = endAngle - viewOptimalEnd;
            }

            return size;
        }

        /// <summary>
        /// Updates the field of view.
        /// </summary>
        internal void UpdateFieldOfView(List<ShapeItem> shapesFilter = null)
        {
            // Reset displayFoV to true to make it visible
            m_displayFoV = true;

            // Drawing is skipped until a workspace and map engine exist, and while the map is
            // panning. Because m_displayFoV is reset just above, a blink or an earlier too-small
            // hide never sticks.
            if (m_workspace == null || m_mapEngine == null || m_mapEngine.IsPanning)
            {
                return;
            }

            var mapHost = m_fieldOfViewMapItem.MapHost;
            // With no host and no live computing, the plain wedge is drawn with no blocking
            // shapes.
            if (mapHost == null && !m_fieldOfViewMapItem.ComputeFieldOfView)
            {
                RefreshFovWithMapItemps(new List<ShapeItem>());
                return;
            }

            var map = mapHost != null ? mapHost.GetMap() : m_fieldOfViewMapItem.MapInstance.GetMap();
            var activeLayers = mapHost != null ? mapHost.GetActiveLayers() : m_fieldOfViewMapItem.MapInstance.GetActiveLayers();
            LatLngRectangle rectangle = mapHost != null ? mapHost.ViewArea : m_fieldOfViewMapItem.MapInstance.ViewArea;

            // When the default layer is off, no shape blocks the view, so the plain wedge is
            // drawn.
            if (!activeLayers.Contains(DefaultMapLayers.DefaultId))
            {
                RefreshFovWithMapItemps(new List<ShapeItem>());
                return;
            }

            // Hiding the FoV if its size in pixel is minimal. This prevent going through the 2D loop for nothing.
            if (map != null && map.GeoLocalized)
            {
                // Example: a view 1000 by 800 pixels, scale 0.5 px/m and MaxDistance 30 m give 15
                // px. Then 15/1000 = 0.015 and 15/800 = 0.019 are both under 0.02, so the wedge is
                // hidden. The test uses MaxDistance, not the current distance.
                var topLeftPixel = m_mapEngine.CoordinateToPixel(rectangle.TopLeft);
                var bottomRightPixel = m_mapEngine.CoordinateToPixel(rectangle.BottomRight);

                if (topLeftPixel.HasValue && bottomRightPixel.HasValue)
                {
                    var latLongToPixelRatio = ComputerCurrentRatio();
                    var fovWidthInPixel = m_fieldOfViewMapItem.MaxDistance * latLongToPixelRatio;
                    var mapPixelWidth = bottomRightPixel.Value.X - topLeftPixel.Value.X;
                    var mapPixelHeight = bottomRightPixel.Value.Y - topLeftPixel.Value.Y;
                    if (Math.Abs(fovWidthInPixel / mapPixelWidth) < 0.02 && Math.Abs(fovWidthInPixel / mapPixelHeight) < 0.02)
                    {
                        m_displayFoV = false;
                        InvalidateVisual();
                        return;
                    }
                }
            }

            // A null MapInstance gives null views, and ProcessItemInViewArea then leaves the
            // drawing unchanged.
            ProcessItemInViewArea(m_fieldOfViewMapItem.MapInstance?.GetViews(), shapesFilter);
        }

        /// <summary>
        /// Only ShapeItems flagged as in the view area can block; every other kind of view is
        /// ignored.
        /// </summary>
        private void ProcessItemInViewArea(IList<IMapObjectView> views, List<ShapeItem> shapesFilter)
        {
            if (views == null)
            {
                return;
            }

            var shapeItems = new List<ShapeItem>();

            foreach (var view in views)
            {
                var item = view as ShapeItem;
                if (item is { InViewArea: true })
                {
                    shapeItems.Add(item);
                }
            }

            RefreshFovWithMapItemps(shapeItems, shapesFilter);
        }

        #endregion

        #region Dependency properties Methods

        /// <summary>
        /// Called when [is selected property changed].
        /// </summary>
        /// <param name="d">The <see cref="DependencyObject" /> on which the property has changed value.</param>
        /// <param name="e">Event data that is issued by any event that tracks changes to the effective value of this property.</param>
        private static void OnIsSelectedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FieldOfViewAdorner fieldOfViewAdorner)
            {
                fieldOfViewAdorner.OnIsSelectedChanged();
            }
        }

        /// <summary>
        /// Called when [is selected changed].
        /// </summary>
        private void OnIsSelectedChanged()
        {
            // Thumb visibility and arc points are refreshed before the arrange pass, so
            // ArrangeOverride places thumbs on current points.
            UpdateThumbsVisibility();
            RefreshArcPoints();
            InvalidateArrange();
        }

        /// <summary>
        /// Called when [compute field of view changed].
        /// </summary>
        /// <param name="d">The <see cref="DependencyObject" /> on which the property has changed value.</param>
        /// <param name="e">Event data that is issued by any event that tracks changes to the effective value of this property.</param>
        private static void OnComputeFieldOfViewPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FieldOfViewAdorner fieldOfViewAdorner)
            {
                fieldOfViewAdorner.OnComputeFieldOfViewChanged();
            }
        }

        /// <summary>
        /// Called when [compute field of view changed].
        /// </summary>
        private void OnComputeFieldOfViewChanged()
        {
            // Turning computing off resets zoom and writes m_angle directly from Offset, bypassing
            // the Angle setter so Offset is not written back. Turning it on captures the current
            // Offset as the base for pan conversions in both directions.
            if (!ComputeFieldOfView)
            {
                m_zoom = 1;
                m_angle = m_fieldOfViewMapItem.Offset;
                UpdateFieldOfView();
                UpdateThumbsVisibility();
            }
            else
            {
                m_initialOffset = m_fieldOfViewMapItem.Offset;
                UpdateThumbsVisibility();
                UpdateFieldOfView();
            }
        }

        private static void OnBlindSpotDetectionEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FieldOfViewAdorner fieldOfViewAdorner)
            {
                fieldOfViewAdorner.OnBlindSpotDetectionEnabledChanged();
            }
        }

        private void OnBlindSpotDetectionEnabledChanged()
        {
            // The brush alone changes here. The near-full angle and MaxDistance reach take effect
            // at the next UpdateFieldOfView.
            UpdateFovBrush();
        }

        #endregion Dependency properties Methods

        #region Other Methods


        /// <summary>
        /// Called when [PTZ changed].
        /// </summary>
        private void OnPtzChanged()
        {
            // Pan is in -180..180 when it comes from MovePtzToPixelCoordinates. Tilt is signed by
            // IsReversed, and zoom is at least 1 except when CalculateZoom could not place the
            // camera.
            PtzChanged?.Invoke(this, new FieldOfViewAdornerPtzArgs(MapItemGuid, m_pan, m_tilt, m_zoom));
        }

        /// <summary>
        /// Applys the new offset.
        /// </summary>
        /// <param name="offset">The offset.</param>
        public void ApplyNewOffset(double offset)
        {
            m_fieldOfViewMapItem?.ApplyNewOffset(offset);
        }

        private void InitializeFieldOfViewItem()
        {
            if (!m_isDisposed && m_fieldOfViewMapItem != null)
            {
                // Angle is set before the geometry exists, so its UpdateFieldOfView stops early at
                // the null m_rtArc check. CreateTransformGroup then reads this angle for the
                // initial rotation. Thumbs are built after the path because InitThumbs needs
                // m_path.
                Angle = m_fieldOfViewMapItem.Offset;

                if (m_fieldOfViewMapItem != null)
                {
                    CreateFieldOfView();
                    InitThumbs();
                    RefreshArcPoints();
                }
            }
        }


        /// <summary>
        /// Sets the map engine.
        /// </summary>
        /// <param name="mapEngine">The map engine.</param>
        public void SetMapEngine(IMapEngine mapEngine)
        {
            m_mapEngine = mapEngine;
        }

        /// <summary>
        /// update data for camera
        /// </summary>
        /// <param name="oldEntityId"></param>
        /// <param name="newEntityId"></param>
        public void UpdateFieldOfViewEntity(Guid oldEntityId, Guid newEntityId)
        {
            // Reapplies the stored offset and brush for the new camera entity before listeners
            // hear of the change.
            if (m_fieldOfViewMapItem != null) Angle = m_fieldOfViewMapItem.Offset;
            UpdateFovBrush();
            EntityIdChanged?.Invoke(this, new EntityIdChangedArgs(oldEntityId, newEntityId));
        }

        /// <summary>
        /// Updates PTZ info From Coordinate.
        /// </summary>
        /// <param name="pan">The pan.</param>
        /// <param name="tilt">The tilt.</param>
        /// <param name="zoom"></param>
        public void UpdatePtzFromCoordinates(double pan, double tilt, double zoom)
        {
            // Device reports are ignored while the user drags and while blind-spot detection is
            // on. Otherwise they are applied on the UI thread, and disposal is checked when the
            // action runs, not when it is queued.
            if (m_isMovingPTZFov || BlindSpotDetectionEnabled)
            {
                return;
            }

            Action updatePtzAction = () =>
            {
                if (!m_isDisposed)
                {
                    UpdateFromCoordinates(pan, tilt, zoom);
                }
            };

            if (Dispatcher.CheckAccess())
            {
                updatePtzAction();
            }
            else
            {
                Dispatcher.BeginInvoke(updatePtzAction);
            }
        }

        /// <summary>
        /// When overridden in a derived class, positions child elements and determines a size for a <see cref="T:System.Windows.FrameworkElement" /> derived class.
        /// </summary>
        /// <param name="finalSize">The final area within the parent that this object should use to arrange itself and its children.</param>
        /// <returns>
        /// The actual size that is used after the element is arranged in layout.
        /// </returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // If there are more thumbs than points, a list enumerator past its end returns
            // default(Point), so extra thumbs land at (0,0). Each 7 px thumb is centred by
            // subtracting half its size.
            var arcPointsEnumerator = m_arcPoints.GetEnumerator();
            foreach (var arcPointThumb in m_fieldOfViewArcThumbs)
            {
                arcPointsEnumerator.MoveNext();
                var anchorPoint = arcPointsEnumerator.Current;

                var topLeft = new Point(anchorPoint.X - (arcPointThumb.AnchorPointThumbSize / 2),
                    anchorPoint.Y - (arcPointThumb.AnchorPointThumbSize / 2));

                var finalRect = new Rect(topLeft, new Size(arcPointThumb.AnchorPointThumbSize, arcPointThumb.AnchorPointThumbSize));

                arcPointThumb.Arrange(finalRect);
            }

            // Queued after arrange so the adorner layer moves the presenters once this pass has
            // finished.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(UpdateThumbsPosition));

            return finalSize;
        }

        /// <summary>
        /// Overrides <see cref="M:System.Windows.Media.Visual.GetVisualChild(System.Int32)" />, and returns a child at the specified index from a collection of child elements.
        /// </summary>
        /// <param name="index">The zero-based index of the requested child element in the collection.</param>
        /// <returns>
        /// The requested child element. This should not return null; if the provided index is out of range, an exception is thrown.
        /// </returns>
        protected override Visual GetVisualChild(int index)
        {
            // The collection is created empty in InitThumbs; thumbs live in the adorner layer, not
            // here.
            return m_visualChildren[index];
        }

        /// <summary>
        /// Invoked when an unhandled MouseLeftButtonUp routed event is raised on this element. Implement this method to add class handling for this event.
        /// </summary>
        /// <param name="e">The MouseButtonEventArgs that contains the event data.</param>
        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Ending a drag sends the final pan, tilt and zoom once, then starts the same blink a
            // smart click starts. The flag is cleared even when no drag was active.
            base.OnPreviewMouseLeftButtonUp(e);

            if (m_isMovingPTZFov)
            {
                ReleaseMouseCapture();

                // Update fov angle
                OnPtzChanged();
                m_foVAnimationCancellationTokenSource?.Cancel(false);
                m_foVAnimationCancellationTokenSource = new CancellationTokenSource();
                Task.Run(() => StartFovSelectionAnimation(m_foVAnimationCancellationTokenSource.Token));
            }

            m_isMovingPTZFov = false;
        }

        /// <summary>
        /// When overridden in a derived class, participates in rendering operations that are directed by the layout system. The rendering instructions for this element are not used directly when this method is invoked, and are instead preserved for later asynchronous use by layout and drawing.
        /// </summary>
        /// <param name="drawingContext">The drawing instructions for a specific element. This context is provided to the layout system.</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // Hit testing is refreshed on every render, so selection and mode changes take effect
            // without a separate handler.
            UpdateIsHitTestVisible();

            if (m_path != null && m_pathPen != null && m_displayFoV)
            {
                // The clip to the wedge path keeps the radial ellipse from painting outside the
                // shaded area. The translate is refreshed so the ellipse stays centred on the
                // item's current size.
                drawingContext.PushClip(m_path.Data);

                m_tranlateTransform.X = m_fieldOfViewMapItem.ActualWidth / 2;
                m_tranlateTransform.Y = m_fieldOfViewMapItem.ActualHeight / 2;

                m_ellipseGeometry.Center = new Point(m_tranlateTransform.X, m_tranlateTransform.Y);
                drawingContext.DrawGeometry(m_fovBrush, null, m_ellipseGeometry);

                // The ellipse fill goes first, then the path's own fill and its outline on top.
                drawingContext.DrawGeometry(m_path.Fill, m_pathPen, m_path.Data);

                drawingContext.Pop();
            }

            if (!m_displayFoV)
            {
                base.OnRender(drawingContext);
            }

            // Keeps the thumbs following the redrawn wedge.
            UpdateThumbsPosition();
        }

        private void RefreshFovWithMapItemps(List<ShapeItem> items, List<ShapeItem> shapesFilter = null)
        {
            // Until CreateFieldOfView has made m_rtArc, nothing is computed.
            if (items == null || m_rtArc == null)
            {
                return;
            }

            Action refreshFieldOfView = () =>
            {
                var shapesData = new Dictionary<ShapeItem, FovShapePoints>();

                // Disposed or with no shapes, the plain wedge is computed with no blockers.
                if (!m_isDisposed && items.Count > 0)
                {
                    var mapHost = m_fieldOfViewMapItem.MapHost;
                    var map = mapHost != null ? mapHost.GetMap() : m_fieldOfViewMapItem.MapInstance.GetMap();
                    var position = m_fieldOfViewMapItem.Location;
                    var fovPixelLocation = m_mapEngine.CoordinateToPixel(new Coordinate(position.Latitude, position.Longitude));

                    if (map != null && fovPixelLocation.HasValue)
                    {
                        var fovPointPixel = fovPixelLocation.Value;
                        // Only shapes with at least one edge touching the circle of reach around
                        // the camera's pixel are kept. Each kept shape stores its distinct vertex
                        // pixels, and Proximity stays 0.
                        var radius = ComputeCurrentDistance();

                        // Creating a enclosing circle to prevent considering points outside the FoV as blocking, may happen with HFoV > 60°
                        var enclosingCircleGeometry = new EllipseGeometry(fovPointPixel, radius, radius);

                        // Filter out the map item that does not block FOV
                        foreach (var shape in items.Where(x => x.BlockFieldOfView))
                        {
                            var segments = GetSegmentFromItemInReach(shape);
                            var points = new HashSet<Point>();
                            var proximity = 0.0;
                            var intersect = false;

                            foreach (var edge in segments)
                            {
                                var lineGeometry = new LineGeometry(edge.PointA, edge.PointB);
                                var detail = enclosingCircleGeometry.FillContainsWithDetail(lineGeometry);
                                intersect |= !(detail == IntersectionDetail.Empty);
                                points.Add(edge.PointA);
                                points.Add(edge.PointB);
                            }

                            if (intersect)
                            {
                                shapesData.Add(shape, new FovShapePoints
                                {
                                    Proximity = proximity,
                                    ActualPoints = points.ToList(),
                                });
                            }
                        }
                    }

                    // With a filter, the wedge is recomputed only when one of the filtered shapes
                    // is among those touching the reach circle, so edits to shapes away from this
                    // camera cost nothing.
                    if (shapesFilter == null || shapesFilter.Any(shape => shapesData.ContainsKey(shape)))
                    {
                        ComputeNewFov(shapesData);
                    }
                }
                else
                {
                    ComputeNewFov(shapesData);
                }
            };

            if (Dispatcher.CheckAccess())
            {
                refreshFieldOfView();
            }
            else
            {
                // Calls from background threads are marshalled to the UI thread, since the
                // geometry objects belong to it.
                Dispatcher.BeginInvoke(refreshFieldOfView);
            }
        }

        private double CalculateProximity(Point origin, List<Segment> segments)
        {
            // Returns the smallest distance from origin to any segment endpoint, or
            // double.MaxValue for an empty list.
            var proximity = double.MaxValue;
            foreach (var segment in segments)
            {
                var segmentStart = new Segment(origin, segment.PointA);
                var segmentEnd = new Segment(origin, segment.PointB);

                proximity = Math.Min(proximity, segmentStart.GetLength());
                proximity = Math.Min(proximity, segmentEnd.GetLength());
            }

            return proximity;
        }

        /// <summary>
        /// Provided with a pixel in the map, tries to find a distance in meters.
        /// </summary>
        /// <param name="distance">The distance.</param>
        internal void SetLength(double distance)
        {
            // Example: a scale of 2 px/m turns 50 px into 25 m. Blind-spot mode stores the result
            // as MaxDistance, other modes as Distance; either way the wedge is redrawn.
            var distanceInMeters = ComputeCurrentDistanceFromPixelToMeters(distance);

            if (BlindSpotDetectionEnabled)
            {
                m_fieldOfViewMapItem.MaxDistance = distanceInMeters;
            }
            else
            {
                m_fieldOfViewMapItem.Distance = distanceInMeters;
            }

            UpdateFieldOfView();
        }

        private List<Segment> GetSegmentFromItemInReach(ShapeItem shapeItem)
        {
            // Returns null for null or non-blocking shapes. RefreshFovWithMapItemps passes only
            // blocking ones, but FilterOutShapesOutsideFov indexes the result directly.
            if (shapeItem == null)
            {
                return null;
            }

            if (!shapeItem.BlockFieldOfView)
            {
                return null;
            }

            var segmentsForMapItem = new List<Segment>();

            // Points hold longitude in X and latitude in Y. Each vertex is converted to pixels and
            // then rotated around the shape's own pixel position by its Rotation, so edges match
            // what the map draws.
            var itemPixelPosition = m_mapEngine.CoordinateToPixel(new Coordinate(shapeItem.Latitude, shapeItem.Longitude));

            for (var i = 0; i < shapeItem.Points.Count - 1; i++)
            {
                var firstPointOfSegment = new Coordinate(shapeItem.Points[i].Y, shapeItem.Points[i].X);
                var firstPointOfSegmentPositionInPixel = m_mapEngine.CoordinateToPixel(firstPointOfSegment).Value;
                var firstPointActualPosition = Mapping.Interface.Utils.GeoTools.GetRotatedPoint(firstPointOfSegmentPositionInPixel, itemPixelPosition.Value, shapeItem.Rotation);

                var secondPointOfSegment = new Coordinate(shapeItem.Points[i + 1].Y, shapeItem.Points[i + 1].X);
                var secondPointOfSegmentPositionInPixel = m_mapEngine.CoordinateToPixel(secondPointOfSegment).Value;
                var secondPointActualPosition = Mapping.Interface.Utils.GeoTools.GetRotatedPoint(secondPointOfSegmentPositionInPixel, itemPixelPosition.Value, shapeItem.Rotation);

                var segment = new Segment(firstPointActualPosition, secondPointActualPosition);
                segmentsForMapItem.Add(segment);
            }

            // Closed shapes with more than two vertices get an edge from last back to first;
            // polylines stay open. Example: four vertices give 4 edges as a polygon and 3 as a
            // polyline, and two vertices give 1.
            if (shapeItem.Points.Count > 2)
            {
                if (shapeItem is not PolygonShapeItem { IsPolyline: true })
                {
                    var lastIndex = shapeItem.Points.Count - 1;
                    var firstPointOfSegment = new Coordinate(shapeItem.Points[lastIndex].Y, shapeItem.Points[lastIndex].X);
                    var firstPointOfSegmentPositionInPixel = m_mapEngine.CoordinateToPixel(firstPointOfSegment).Value;

                    var firstPointActualPosition = Mapping.Interface.Utils.GeoTools.GetRotatedPoint(firstPointOfSegmentPositionInPixel, itemPixelPosition.Value, shapeItem.Rotation);

                    var secondPointOfSegment = new Coordinate(shapeItem.Points[0].Y, shapeItem.Points[0].X);
                    var secondPointOfSegmentPositionInPixel = m_mapEngine.CoordinateToPixel(secondPointOfSegment).Value;
                    var secondPointActualPosition = Mapping.Interface.Utils.GeoTools.GetRotatedPoint(secondPointOfSegmentPositionInPixel, itemPixelPosition.Value, shapeItem.Rotation);

                    var segment = new Segment(firstPointActualPosition, secondPointActualPosition);
                    segmentsForMapItem.Add(segment);
                }
            }

            return segmentsForMapItem;
        }

        private void ComputeNewFov(Dictionary<ShapeItem, FovShapePoints> shapesData)
        {
            if (m_mapEngine != null)
            {
                var positionInPixel = m_mapEngine.CoordinateToPixel(new Coordinate(m_fieldOfViewMapItem.Latitude, m_fieldOfViewMapItem.Longitude));
                if (positionInPixel == null)
                {
                    return;
                }

                var origin = positionInPixel.Value;
                // Angles here follow the segment rotation used below. Example: Angle 0 and a
                // 60-degree view give 240 to 300. A zoom of 2 narrows this to 30 degrees around
                // the middle, 255 to 285. The AngleOfView > m_zoom test stops narrowing when the
                // zoom exceeds the angle.
                var startAngle = 270 - AngleOfView / 2 - Angle;
                var endAngle = 270 + AngleOfView / 2 - Angle;

                if (m_zoom > 1 && AngleOfView > m_zoom)
                {
                    var middleAngle = (startAngle + endAngle) / 2;
                    var newDegree = AngleOfView / m_zoom;
                    startAngle = middleAngle - newDegree / 2;
                    endAngle = middleAngle + newDegree / 2;
                }

                var distance = ComputeCurrentDistance();
                // The unrotated ray has reach length along +X. It is rotated by angle - 180 to get
                // the wedge's two edges, and the copies keep startSegment usable as the base ray
                // for filtering.
                var fovStart = new Point(origin.X + distance, origin.Y);
                var startSegment = new Segment(origin, fovStart);
                var fovStartSegment = new Segment(origin, fovStart);
                fovStartSegment.Rotate(startAngle - 180);

                var endPointEdge = new Point(origin.X + distance, origin.Y);
                var endSegment = new Segment(origin, endPointEdge);
                endSegment.Rotate(endAngle - 180);

                // The start angle is shifted by -90 and wrapped once above -180. DisplayPath
                // measures each point against it to choose between small and large arcs.
                var modulo = startAngle - 90;
                if (modulo < -180)
                {
                    modulo += 360;
                }

                // Steps run in this order: filtering empties the vertex lists of shapes outside
                // the wedge, so projection produces no shadow points for them, and
                // DisplayFieldOfView then skips them.
                if (AngleOfView < 359)
                {
                    FilterOutShapesOutsideFov(shapesData, startAngle, endAngle, startSegment, distance, fovStartSegment, endSegment);
                }

                // Fill in shapes data
                FillElevationShapePoints(shapesData, startSegment.PointA);

                // Go through all items.
                DisplayFieldOfView(shapesData, fovStartSegment, endSegment, origin, modulo, distance);
            }
        }

        private void FilterOutShapesOutsideFov(Dictionary<ShapeItem, FovShapePoints> shapesData, double startAngle, double endAngle, Segment startSegment, double distance, Segment fovStart, Segment fovEnd)
        {
            var origin = startSegment.PointA;

            // We find the triangles representing our FoV
            var trianglesPointsList = new List<Point>();
            // The wedge is approximated by triangles from the origin. Rays are sampled every
            // degree and every 45th kept, plus those within a degree of the end and the exact end.
            // Example: 60 degrees keeps the offsets 0, 45, 59, 60 and 60. Each tip is pushed out
            // 1.5 times: a 45-degree chord sits at cos 22.5 = 0.924 of the reach, so 1.386 after
            // scaling, and the triangles cover the arc.
            var triangles = new List<Segment>();
            var i = 0;
            for (var angle = startAngle; angle <= endAngle; angle++)
            {
                var segment = new Segment(startSegment.PointA, startSegment.PointB);
                segment.Rotate(angle - 180);
                if (i % 45 == 0 || angle + 1 >= endAngle)
                {
                    trianglesPointsList.Add(segment.PointB);
                }

                i++;
            }

            var lastSegment = new Segment(startSegment.PointA, startSegment.PointB);
            lastSegment.Rotate(endAngle - 180);
            trianglesPointsList.Add(lastSegment.PointB);

            for (var j = 0; j < trianglesPointsList.Count() - 1; j++)
            {
                var pointAT = MultiplySegmentBy(1.5, new Segment(startSegment.PointA, trianglesPointsList[j])).PointB;
                var pointBT = MultiplySegmentBy(1.5, new Segment(startSegment.PointA, trianglesPointsList[j + 1])).PointB;
                triangles.Add(new Segment(pointAT, pointBT));
            }

            foreach (var shape in shapesData)
            {
                // A shape stays when a vertex within reach lies in a triangle, or when one of its
                // edges crosses either wedge edge. Otherwise its vertex list is emptied but the
                // shape stays in the dictionary.
                var shapeInReach = false;
                foreach (var point in shape.Value.ActualPoints)
                {
                    var segment = new Segment(origin, point);
                    var pointInReach = segment.GetLength() <= distance;
                    shapeInReach |= pointInReach && IsPointInOneOfTriangles(point, triangles, origin);
                }

                if (!shapeInReach)
                {
                    var segments = this.GetSegmentFromItemInReach(shape.Key);
                    for (var j = 0; j < segments.Count; j++)
                    {
                        var segment = segments[j];
                        var shapeVisible = segment.Intersects(fovStart) || segment.Intersects(fovEnd);
                        shapeInReach = shapeVisible;

                        if (shapeVisible)
                        {
                            break;
                        }
                    }
                }

                if (!shapeInReach)
                {
                    shape.Value.ActualPoints = new List<Point>();
                }
            }
        }

        private static bool IsPointInOneOfTriangles(Point point, List<Segment> segments, Point origin)
        {
            // Returns true at the first triangle, made of origin and one chord, that contains the
            // point.
            var intersect = false;

            foreach (var segment in segments)
            {
                // Check if the point is in one of our FoV triangle
                intersect = IsPointInTriangle(point, origin, segment.PointA, segment.PointB);

                if (intersect)
                {
                    break;
                }
            }

            return intersect;
        }

        private PathGeometry GetPathGeometry(List<Point> points, Point origin, double startAngle, double radius, Point? startingPoint = null)
        {
            var geometry = new PathGeometry();

            // The points become a closed figure placed relative to the camera, because DisplayPath
            // subtracts the origin. A startingPoint of (0,0) therefore starts the figure at the
            // camera itself.
            var pathFigure = new PathFigure
            {
                IsClosed = true,
                Segments = DisplayPath(points, origin, startAngle, radius, out var realStartingPoint),
                StartPoint = startingPoint ?? realStartingPoint,
            };

            geometry.Figures.Add(pathFigure);
            return geometry;
        }

        private static Segment MultiplySegmentBy(double factor, Segment segment)
        {
            // Null gives NaN endpoints, which DisplayPath skips. Otherwise B moves away from A by
            // the factor: A(0,0), B(2,4) times 1.5 gives (3,6).
            if (segment == null)
            {
                return new Segment(new Point(double.NaN, double.NaN), new Point(double.NaN, double.NaN));
            }

            return new Segment(segment.PointA, new Point((segment.PointB.X - segment.PointA.X) * factor + segment.PointA.X, (segment.PointB.Y - segment.PointA.Y) * factor + segment.PointA.Y));
        }

        private static double Sign(Point p1, Point p2, Point p3)
        {
            // Twice the signed area of the triangle p1, p2, p3; its sign tells which side of the
            // line through p2 and p3 p1 lies on.
            return (p1.X - p3.X) * (p2.Y - p3.Y) - (p2.X - p3.X) * (p1.Y - p3.Y);
        }

        private static bool IsPointInTriangle(Point pt, Point v1, Point v2, Point v3)
        {
            // The point is inside when all three signs agree, whatever the winding of the
            // vertices. Example: triangle (0,0),(4,0),(0,4) with point (1,1) gives 4, 8 and 4, all
            // positive, so inside. Point (5,5) gives 20 then -24, so outside. A zero sign counts
            // as not negative.
            var d1 = Sign(pt, v1, v2) < 0;
            var d2 = Sign(pt, v2, v3) < 0;
            var d3 = Sign(pt, v3, v1) < 0;

            return d1 == d2 && d2 == d3;
        }

        private void DisplayFieldOfView(Dictionary<ShapeItem, FovShapePoints> shapesData, Segment fovStartSegment, Segment fovEndSegment, Point itemPoint, double startAngle, double radius)
        {
            var geometry = new GeometryGroup
            {
                FillRule = FillRule.EvenOdd,
            };
            var shadowing = new GeometryGroup
            {
                FillRule = FillRule.EvenOdd,
            };
            m_fieldOfViewGeometry.Geometry1 = geometry;
            m_fieldOfViewGeometry.Geometry2 = shadowing;
            var finalFoV = new CombinedGeometry
            {
                GeometryCombineMode = GeometryCombineMode.Union,
            };

            // Display shape using ground intersection
            geometry.Children.Add(finalFoV);
            // The wedge runs from the camera to the end-edge tip, arcs to the start-edge tip and
            // closes back. Until shapes are processed, geometry holds only this figure.
            var listeSegment = new List<Point>() { fovEndSegment.PointB, fovStartSegment.PointB };
            var fieldOfViewGeometry = GetPathGeometry(listeSegment, itemPoint, startAngle, radius, new Point(0, 0));
            finalFoV.Geometry1 = fieldOfViewGeometry;
            finalFoV.Geometry2 = null;

            var finalGeometry = new CombinedGeometry(GeometryCombineMode.Union, null, null);
            var shadows = new CombinedGeometry(GeometryCombineMode.Union, null, null);

            // Items blocking without altitude come first, then items by descending altitude.
            foreach (var item in shapesData.OrderByDescending(item => item.Key.BlockFieldOfView && !item.Key.BlockFieldOfViewUsingAltitude).ThenByDescending(item => item.Key.Altitude))
            {
                // Shapes that block without altitude go first, then by descending altitude.
                // Shadows only accumulate, so each later, lower shape has the shadows of earlier
                // ones taken out of its visible part.
                var shapeItem = item.Key;

                // Shapes the filter emptied have no projected points and are skipped.
                if (item.Value.BlockedAreaPoints.Any())
                {
                    var blockedPoints = item.Value.ActualPoints;
                    // The outline is the union of the strips between each edge and its projection,
                    // while the blocked area is the shape's own footprint. A null outline, meaning
                    // a single strip, drops the shape.
                    var blockedAreaOutline = this.GetBlockedAreaPointsGeometry(shapeItem, item.Value, itemPoint, startAngle, radius);

                    if (blockedAreaOutline != null)
                    {
                        var blockedArea = this.GetPathGeometry(blockedPoints, itemPoint, startAngle, radius);

                        var fovPoint = m_mapEngine.CoordinateToPixel(m_fieldOfViewMapItem.Location);
                        var geoMetry = shapeItem.GetDbGeoMetry();
                        // A point decimal separator keeps the WKT parseable under any culture. For
                        // example it writes POINT(412.5 300.25) rather than POINT(412,5 300,25).
                        var numberFormat = new NumberFormatInfo
                        {
                            NumberDecimalSeparator = ".",
                        };

                        var point = DbGeometry.FromText(string.Format("POINT({0} {1})", fovPoint.Value.X.ToString(numberFormat), fovPoint.Value.Y.ToString(numberFormat)), DbGeography.DefaultCoordinateSystemId);

                        Geometry newItemFovShape = null;
                        var aboveFov = shapeItem.BlockFieldOfViewUsingAltitude && shapeItem.Altitude < m_fieldOfViewMapItem.Altitude;
                        // The flag named aboveFov here is true for altitude-blocking shapes lower
                        // than the camera. When the camera's pixel falls inside any other shape,
                        // the footprint minus its shadow strips is shown.
                        if ((!aboveFov || !shapeItem.BlockFieldOfViewUsingAltitude) && geoMetry != null && geoMetry.Contains(point))
                        {
                            // The field of view is inside the item
                            newItemFovShape = new CombinedGeometry(GeometryCombineMode.Exclude, blockedArea, blockedAreaOutline);
                        }
                        // Display shapes
                        else if (shapeItem is PolygonShapeItem { IsPolyline: true })
                        {
                            // For polylines, both their own strips and earlier shadows are taken
                            // out.
                            newItemFovShape = new CombinedGeometry(GeometryCombineMode.Exclude, blockedArea, blockedAreaOutline);
                            newItemFovShape = new CombinedGeometry(GeometryCombineMode.Exclude, newItemFovShape, shadows);
                        }
                        else if (aboveFov)
                        {
                            // Lower altitude-blocking shapes show their footprint minus earlier
                            // shadows, because the camera sees over them onto their tops.
                            newItemFovShape = new CombinedGeometry(GeometryCombineMode.Exclude, blockedArea, shadows);
                        }

                        // Display on the layout's groundGeometry
                        if (newItemFovShape != null)
                        {
                            // Visible shape parts are collected into finalGeometry; empty starts
                            // are replaced instead of united with an empty geometry.
                            finalGeometry = finalGeometry.IsEmpty()
                                ? new CombinedGeometry(GeometryCombineMode.Union, newItemFovShape, null)
                                : new CombinedGeometry(GeometryCombineMode.Union, finalGeometry, newItemFovShape);
                        }

                        // Prepare shadows
                        blockedAreaOutline = new CombinedGeometry(GeometryCombineMode.Union, blockedAreaOutline, blockedArea);
                        // Strips and footprint together form this shape's shadow, which is added
                        // to the running union.
                        shadows = shadows.IsEmpty()
                            ? blockedAreaOutline.Clone()
                            : new CombinedGeometry(GeometryCombineMode.Union, shadows, blockedAreaOutline);
                    }
                }
            }

            // Under even-odd, area covered by two children drops out. So Geometry1 is the
            // wedge-plus-shadows minus shadows, meaning the wedge less its shadows. Geometry2 is
            // the wedge against the wedge less the visible parts, meaning the visible parts inside
            // the wedge. Their union is the lit area.
            if (shapesData.Count > 0)
            {
                finalFoV.Geometry1 = fieldOfViewGeometry;
                finalFoV.Geometry2 = shadows;
                geometry.Children.Add(shadows);

                shadowing.Children.Add(fieldOfViewGeometry);
                var shape = new CombinedGeometry(GeometryCombineMode.Exclude, fieldOfViewGeometry, finalGeometry);
                shadowing.Children.Add(shape);
            }

            UpdateTransformGroup();

            // The wedge points are already placed at their bearing, so the rotation set by
            // UpdateTransformGroup is zeroed and only the translate to the item's centre stays.
            m_rtArc.Angle = 0;
            // The gradient circle matches the reach in pixels.
            m_ellipseGeometry.RadiusX = radius;
            m_ellipseGeometry.RadiusY = radius;

            RefreshArcPoints();

            InvalidateVisual();
        }

        private CombinedGeometry GetBlockedAreaPointsGeometry(ShapeItem shape, FovShapePoints shapePoints, Point origin, double startAngle, double radius)
        {
            CombinedGeometry combinedGeometry = null;
            PathGeometry antecedent = null;
            var blockedPoints = shapePoints.BlockedAreaPoints;
            var actualPoints = shapePoints.ActualPoints;

            // For each vertex i this builds a quad of projected i, actual i, actual i+1 and
            // projected i+1: the shadow behind edge i. Index i+1 wraps to 0 for closed shapes and
            // the loop stops after the wrap. Polylines stop before the wrap. Example: four
            // vertices give strips 0-1, 1-2, 2-3 and 3-0.
            for (var i = 0; i < blockedPoints.Count;)
            {
                if (i == blockedPoints.Count - 1 && shape is PolygonShapeItem { IsPolyline: true })
                {
                    // Polylines don't have a closed outline
                    break;
                }

                var listOutlinePoints = new List<Point>
                {
                    blockedPoints[i],
                    actualPoints[i],
                };

                if (++i >= blockedPoints.Count)
                {
                    i = 0;
                }

                listOutlinePoints.Add(actualPoints[i]);
                listOutlinePoints.Add(blockedPoints[i]);

                var outline = this.GetPathGeometry(listOutlinePoints, origin, startAngle, radius);
                // The first strip is only kept as antecedent; the union begins with the second. A
                // shape that yields only one strip therefore returns null.
                if (combinedGeometry != null)
                {
                    combinedGeometry = new CombinedGeometry(GeometryCombineMode.Union, combinedGeometry, outline);
                }
                else if (antecedent != null)
                {
                    combinedGeometry = new CombinedGeometry(GeometryCombineMode.Union, antecedent, outline);
                }

                antecedent = outline;
                if (i == 0)
                {
                    break;
                }
            }

            return combinedGeometry;
        }

        #region Private methods
        /// <summary>
        /// Displays from list points.
        /// </summary>
        /// <param name="points">The points to display.</param>
        /// <param name="fieldOfViewPoint">The field of view point.</param>
        /// <param name="startAnglePoint">The start angle of view.</param>
        /// <param name="radius">The radius of field of view.</param>
        /// <param name="startPoint">The start point.</param>
        private PathSegmentCollection DisplayPath(List<Point> points, Point fieldOfViewPoint, double startAnglePoint, double radius, out Point startPoint)
        {
            // Each point becomes a segment relative to the camera. A point at the same distance
            // from the camera as the one before it, within 0.1 px, becomes an arc of the given
            // radius, unless the segment before was already an arc. Otherwise it becomes a line.
            // NaN points and the points right after them are drawn as lines.
            startPoint = new Point(0, 0);

            var pathSegmentCollection = new PathSegmentCollection();

            var maxPoints = points.Count;
            var wasArc = false;
            for (var index = 0; index < maxPoints; index++)
            {
                var p = points[index];

                // NaN points come from MultiplySegmentBy on a null segment.
                if (double.IsNaN(p.X) || double.IsNaN(p.Y))
                {
                    // Undefined points are skipped.
                    continue;
                }

                var isBigArc = false;
                PathSegment item;
                var previousPoint = index > 0 ? points[index - 1] : new Point(double.NaN, double.NaN);
                var radiusActual = 0.0;

                if (!double.IsNaN(previousPoint.X))
                {
                    var segment = new Segment(fieldOfViewPoint, p);
                    var previousSegment = new Segment(fieldOfViewPoint, previousPoint);

                    var segmentLength = segment.GetLength();

                    var previousLength = previousSegment.GetLength();

                    if (Math.Abs(segmentLength - previousLength) < 0.1)
                    {
                        // The chord length is used only as a non-zero flag meaning both points lie
                        // on the arc.
                        radiusActual = new Segment(p, previousPoint).GetLength();
                    }

                    // isBigArc is used to determine if the angle of the current arc (between the current point
                    // and the previous one) is bigger than 180 degrees or not.
                    var startAngle = GetAngleFromStartAngle(segment, startAnglePoint);
                    var endAngle = GetAngleFromStartAngle(previousSegment, startAnglePoint);

                    // Bearings are measured from the start angle. Example: 10 and 250 degrees
                    // differ by 240, so the arc is drawn as the large one.
                    isBigArc = Math.Abs(startAngle - endAngle) > 180;
                }

                var offsetNewPoint = new Point(p.X - fieldOfViewPoint.X, p.Y - fieldOfViewPoint.Y);
                if (index == 0)
                {
                    // The first point is reported as the figure's start, and a zero-length line to
                    // it is also added.
                    startPoint = offsetNewPoint;
                }
                if (index != 0 && !radiusActual.Equals(0) && !wasArc)
                {
                    item = new ArcSegment
                    {
                        Point = offsetNewPoint,
                        SweepDirection = SweepDirection.Clockwise,
                        IsLargeArc = isBigArc,
                        Size = new Size(Math.Abs(radius), Math.Abs(radius)),
                    };
                    wasArc = true;
                }
                else
                {
                    item = new LineSegment { Point = offsetNewPoint };
                    wasArc = false;
                }

                pathSegmentCollection.Add(item);
            }

            return pathSegmentCollection;
        }

        private void FillElevationShapePoints(Dictionary<ShapeItem, FovShapePoints> shapesData, Point originPoint)
        {
            foreach (var shapesDatum in shapesData)
            {
                var shapeItem = shapesDatum.Key;
                var fovShapePoint = shapesDatum.Value;
                var itemAltitude = shapeItem.Altitude;
                // The flag named aboveFov here is true for shapes that block without altitude and
                // for shapes at least as tall as the camera. Their heights are replaced by 500 and
                // 496 so the projection runs far past the vertex.
                var aboveFov = !shapeItem.BlockFieldOfViewUsingAltitude || shapeItem.Altitude >= m_fieldOfViewMapItem.Altitude;

                var blockedPoints = new List<Point>();
                fovShapePoint.BlockedAreaPoints = blockedPoints;
                foreach (var pointToProject in fovShapePoint.ActualPoints)
                {
                    // A vertex sharing the camera's X or Y would make xDelta zero, or give a zero
                    // run in the slope. Moving the origin 1 px on that axis keeps both divisions
                    // finite.
                    var originPointPoisition = new Point(pointToProject.X.Equals(originPoint.X) ? originPoint.X - 1 : originPoint.X, pointToProject.Y.Equals(originPoint.Y) ? originPoint.Y - 1 : originPoint.Y);

                    // Slightly offset the origin from planimetric position so that slopes are relatively infinite. This can be an issue if shape is fully vertical, that is to say have same position than camera.
                    // Create slope line segment to share with other blocked areas' points; altitude has to start at Fov altitude.
                    var slopeLineSegment = new Segment(new Point(originPointPoisition.X, m_fieldOfViewMapItem.Altitude), new Point(pointToProject.X, itemAltitude));
                    var yA = slopeLineSegment.PointA.Y;
                    var yB = slopeLineSegment.PointB.Y;
                    if (aboveFov)
                    {
                        yA = ElevationBlockedArea;
                        yB = yA - 4;
                    }

                    var yDelta = yA - yB;
                    // This works in a vertical plane of (x, height). Extending the line from
                    // camera height through the vertex top down to the ground gives xPoint.
                    // Example: camera at x 0 and 10 m, vertex at x 20 and 5 m: delta 5,
                    // coefficient 4, xPoint = 20 + 5 * 4 = 40, so the shadow reaches twice as far.
                    // A zero-height vertex gives xPoint 20 and no shadow.
                    var coefficientY = (slopeLineSegment.PointB.X - slopeLineSegment.PointA.X) / yDelta;

                    // For tall shapes the coefficient is run / 4 and yB is 496, so xPoint is about
                    // 125 times the run. A 20 px run gives 20 + 496 * 5 = 2500.
                    var xPoint = slopeLineSegment.PointB.X + ((yB) * coefficientY);

                    var planeSegment = new Segment(originPointPoisition, pointToProject);
                    var xDelta = planeSegment.PointA.X - planeSegment.PointB.X;

                    // compute point to collect on the slope
                    coefficientY = (planeSegment.PointA.Y - planeSegment.PointB.Y) / xDelta;
                    // The ground point lies on the plan line from origin through the vertex at
                    // xPoint. Example: origin (0,0) and vertex (20,10) have slope 0.5, so xPoint
                    // 2500 gives y = 10 + 2480 * 0.5 = 1250.
                    var yPoint = planeSegment.PointB.Y + ((xPoint - pointToProject.X) * coefficientY);

                    blockedPoints.Add(new Point(xPoint, yPoint));
                }
            }
        }

        /// <summary>
        /// Gets the angle from start angle.
        /// </summary>
        /// <param name="segment">The segment.</param>
        /// <param name="startAngle">The start angle.</param>
        /// <returns>Angle from segment and start angle</returns>
        private static double GetAngleFromStartAngle(Segment segment, double startAngle)
        {
            // depending of the start angle, we may have slight imprecision that have a direct effect on the fov angle,we add some small margin
            var angle = segment.GetRotationFromVerticalAxis() - startAngle;
            // Wraps into about 0..360 with a 0.005-degree margin: -0.001 stays as it is instead of
            // becoming 359.999, which would wrongly turn a small arc large. Example: -10 becomes
            // 350 and 360 becomes 0.
            if (angle < -0.005)
            {
                angle += 360;
            }
            else if (angle > 359.995)
            {
                angle -= 360;
            }

            return angle;
        }

        /// <summary>
        /// Computes the current distance from pixel to meters.
        /// </summary>
        /// <param name="distance">The distance.</param>
        /// <returns>Distance in meters</returns>
        private double ComputeCurrentDistanceFromPixelToMeters(double distance)
        {
            var ratioInDistance = ComputerCurrentRatio();
            // The ratio is pixels per meter, as ComputeCurrentDistance uses it. Without an engine
            // the ratio is 0 and this division gives infinity, or NaN for a zero distance.
            return distance / ratioInDistance;
        }

        /// <summary>
        /// Computes the current distance in pixel
        /// </summary>
        /// <remarks>The latitude used in <see cref="M:ComputerCurrentRatio"/> is the one used in <see cref="T:Lantedor.Platform.Maps.Items.FieldOfViewMapItem"/>.</remarks>
        /// <returns>Distance in pixel</returns>
        private double ComputeCurrentDistance()
        {
            if (m_mapEngine != null)
            {
                var maxDistance = m_fieldOfViewMapItem.MaxDistance;
                var distance = Distance;
                // Example: Distance 40 m, MaxDistance 30 m and 2 px/m give 30 times 2 = 60 px.
                if (distance > maxDistance)
                {
                    distance = maxDistance;
                }

                var ratioInDistance = ComputerCurrentRatio();
                return distance * ratioInDistance;
            }

            return 0;
        }

        /// <summary>
        /// Computers the current ratio.
        /// </summary>
        private double ComputerCurrentRatio()
        {
            // The scale is taken at the camera's latitude, so distances far from it in a large
            // view use the camera's scale.
            return m_mapEngine != null ?
                       m_mapEngine.GetScale(m_fieldOfViewMapItem.Latitude) :
                       0;
        }

        /// <summary>
        /// Updates the field of view visibility.
        /// </summary>
        /// <param name="showFieldOfView">if set to <c>true</c> [show field of view].</param>
        internal void UpdateFieldOfViewVisibility(bool showFieldOfView)
        {
            // Collapsed removes the wedge from layout, and the thumbs follow because
            // UpdateThumbsVisibility checks this element's own Visibility.
            Visibility = showFieldOfView ? Visibility.Visible : Visibility.Collapsed;
            UpdateThumbsVisibility();
        }
        #endregion

        internal void UpdateThumbsVisibility()
        {
            var converter = new BoolToVisibilityConverter
            {
                TargetVisibility = Visibility.Hidden,
            };

            if (m_fieldOfViewMapItem != null)
            {
                // Thumbs show only in designer mode with this element selected and visible, and
                // either computing is off or blind-spot detection is on (equivalent to !Compute ||
                // BlindSpot). The converter is set with Hidden as its TargetVisibility.
                var visibility = m_fieldOfViewMapItem.IsInDesignerMode && IsSelected;
                visibility &= !m_fieldOfViewMapItem.ComputeFieldOfView || (m_fieldOfViewMapItem.ComputeFieldOfView && this.BlindSpotDetectionEnabled);
                Visibility thumbsVisibility = (Visibility)converter.Convert(visibility && Visibility == Visibility.Visible, typeof(bool), null, null);
                foreach (var arcPointThumb in m_fieldOfViewArcThumbs)
                {
                    arcPointThumb.Visibility = thumbsVisibility;
                }
            }
        }

        private void Init()
        {
            // Privilege and license are read once per instance; later grants or revocations do not
            // affect an existing adorner.
            m_hasPrivilege = m_proxy.SecurityManager.IsPrivilegeGranted(Privilege.BasicPtzOperations);
            IsLicenseValid = FeatureManager.FeatureAvailabilityManager.Instance.IsAvailable(new[] { "39889E92-6622-44E2-B08D-3D7C3FC50D03" });
        }

        private void UpdateFovBrush()
        {
            // A new pen on every call discards the dashed, thicker pen used while aiming. This
            // happens even when m_path is still null.
            m_pathPen = new Pen(Brushes.Black, 0.3)
            {
                DashStyle = DashStyles.Solid,
            };

            if (m_path == null)
            {
                return;
            }

            // The colour follows the camera type (non-fixed cameras get the PTZ colours), and
            // blind-spot detection switches to the solid brushes with a 1-wide outline.
            if (BlindSpotDetectionEnabled)
            {
                m_fovBrush = s_fovBrushFixedBlindSpotDetection;
                m_pathPen.Thickness = 1;
            }
            else
            {
                m_fovBrush = s_fovBrushFixed;
            }

            if (m_fieldOfViewMapItem != null)
            {
                if (!m_fieldOfViewMapItem.IsFixed)
                {
                    if (BlindSpotDetectionEnabled)
                    {
                        m_fovBrush = s_fovBrushPTZBlindSpotDetection;
                    }
                    else
                    {
                        m_fovBrush = s_fovBrushPTZ;
                    }
                }
            }
        }

        /// <summary>
        /// Update the IsHitTestVisible of this Fov element if the user tries to click where the Fov is supposed to be
        /// </summary>
        private void UpdateIsHitTestVisible()
        {
            if (m_fieldOfViewMapItem == null)
            {
                return;
            }

            // Fixed cameras always let clicks pass through to the map. PTZ wedges take clicks
            // outside designer mode, or in designer mode only while their item is selected.
            this.IsHitTestVisible = !m_fieldOfViewMapItem.IsFixed && (!m_fieldOfViewMapItem.IsInDesignerMode || m_fieldOfViewMapItem.IsSelected);
        }

        private static RadialGradientBrush CreateFovBrush(Color color, double radius = 0.5, double opacity = 0.5)
        {
            // The colour fades from full at the centre to fully transparent at the given radius,
            // as a fraction of the filled shape's bounds. Freezing makes the shared static brush
            // usable from any thread and any instance.
            var fovBrush = new RadialGradientBrush
            {
                Center = new Point(0.5, 0.5),
                GradientOrigin = new Point(0.5, 0.5),
                RadiusX = radius,
                RadiusY = radius,
                Opacity = opacity,
            };

            var gs1 = new GradientStop
            {
                Color = color,
                Offset = 0.0,
            };
            fovBrush.GradientStops.Add(gs1);

            var gs2 = new GradientStop
            {
                Color = Color.FromArgb(0, color.R, color.G, color.B),
                Offset = 1.0,
            };
            fovBrush.GradientStops.Add(gs2);
            fovBrush.Freeze();
            return fovBrush;
        }

        /// <summary>
        /// Builds the arc thumb.
        /// </summary>
        /// <param name="thumbLocation">The thumb location.</param>
        private FieldOfViewArcThumb BuildArcThumbAdorner(ArcPointLocation thumbLocation)
        {
            // Start and End thumbs attach to the map item; Middle also gets this adorner. Thumbs
            // are kept only in designer mode, and they get a presenter only when an adorner layer
            // exists.
            FieldOfViewArcThumb thumb = null;

            switch (thumbLocation)
            {
                case ArcPointLocation.Start:
                {
                    var thumbStart = new FieldOfViewArcThumbStart
                    {
                        Cursor = Cursors.SizeAll,
                        AnchorPointThumbSize = 7,
                        ThumbLocation = thumbLocation,
                    };

                    thumbStart.SetAdornedElement(m_fieldOfViewMapItem);
                    thumb = thumbStart;
                    break;
                }

                case ArcPointLocation.Middle:
                {
                    var thumbMiddle = new FieldOfViewArcThumbMiddle
                    {
                        Cursor = Cursors.SizeAll,
                        AnchorPointThumbSize = 7,
                        ThumbLocation = thumbLocation,
                    };

                    thumbMiddle.SetFieldOfViewAdorner(this, m_fieldOfViewMapItem);
                    thumb = thumbMiddle;
                    break;
                }

                case ArcPointLocation.End:
                {
                    var thumbEnd = new FieldOfViewArcThumbEnd
                    {
                        Cursor = Cursors.SizeAll,
                        AnchorPointThumbSize = 7,
                        ThumbLocation = thumbLocation,
                    };

                    thumbEnd.SetAdornedElement(m_fieldOfViewMapItem);
                    thumb = thumbEnd;
                    break;
                }
            }

            if (m_fieldOfViewMapItem != null && m_fieldOfViewMapItem.IsInDesignerMode && thumb != null)
            {
                m_fieldOfViewArcThumbs.Add(thumb);
                var layer = AdornerLayer.GetAdornerLayer(this);
                if (layer != null)
                {
                    // Create the Adorned object container
                    var adornedElementArc = new AdornerContentPresenter(this, thumb);
                    layer.Add(adornedElementArc);
                    m_fieldOfViewArcThumbsPresenter.Add(adornedElementArc);
                }
            }

            return thumb;
        }

        /// <summary>
        /// Creates the field of view.
        /// </summary>
        private void CreateFieldOfView()
        {
            // Builds a first wedge whose sizes use Distance directly: a line to (Distance, 0),
            // then an arc to the view angle. Example: 90 degrees and 10 give the arc end (0, 10),
            // a small arc; 200 degrees would make it large. DisplayFieldOfView replaces this
            // figure on its first run.
            m_path = new Path();

            UpdateFovBrush();

            var ugeo = new GeometryGroup
            {
                FillRule = FillRule.EvenOdd,
            };

            m_fieldOfViewGeometry = new CombinedGeometry(GeometryCombineMode.Union, ugeo, null);

            m_path.Data = m_fieldOfViewGeometry;

            var pf1 = new PathFigure
            {
                StartPoint = new Point(0, 0),
                IsClosed = true,
            };

            var angleOfViewInDegrees = AngleOfView;
            m_lineSegment = new LineSegment();
            m_lineSegment.Point = new Point(m_fieldOfViewMapItem.Distance, 0);

            m_arcSegment = new ArcSegment();
            m_arcSegment.IsLargeArc = angleOfViewInDegrees >= 180;
            m_arcSegment.Point = new Point(Math.Cos(angleOfViewInDegrees * Math.PI / 180) * m_fieldOfViewMapItem.Distance, Math.Sin(angleOfViewInDegrees * Math.PI / 180) * m_fieldOfViewMapItem.Distance);
            m_arcSegment.Size = new Size(m_fieldOfViewMapItem.Distance, m_fieldOfViewMapItem.Distance);
            m_arcSegment.SweepDirection = SweepDirection.Clockwise;

            var pg1 = new PathGeometry();

            pf1.Segments.Add(m_lineSegment);
            pf1.Segments.Add(m_arcSegment);

            pg1.Figures.Add(pf1);

            var cg1 = new CombinedGeometry(GeometryCombineMode.Union, pg1, null);
            ugeo.Children.Add(cg1);

            var transformGroup = CreateTransformGroup();

            m_path.Data.Transform = transformGroup;

            // The item holds the same Path instance, so geometry changes made here are visible
            // through it.
            m_fieldOfViewMapItem.FieldOfView = m_path;
            m_pathPen = new Pen(Brushes.Black, 0.3);

            m_ellipseGeometry = new EllipseGeometry(new Point(m_fieldOfViewMapItem.Width / 2, m_fieldOfViewMapItem.Height / 2), m_fieldOfViewMapItem.Distance, m_fieldOfViewMapItem.Distance);

            // The first real computation; until m_mapEngine is set it returns early.
            UpdateFieldOfView();
        }

        /// <summary>
        /// Creates the transform group.
        /// </summary>
        private TransformGroup CreateTransformGroup()
        {
            // Children apply in order: rotate around the local origin, which is the camera, then
            // translate to the item's centre. Example: Angle 0 and a 60-degree view rotate by 240.
            var transformGroup = new TransformGroup();

            m_tranlateTransform = new TranslateTransform
            {
                X = m_fieldOfViewMapItem.Width / 2,
                Y = m_fieldOfViewMapItem.Height / 2,
            };

            m_rtArc = new RotateTransform
            {
                Angle = ((270 + Angle) - AngleOfView / 2) % 360,
            };

            transformGroup.Children.Add(m_rtArc);
            transformGroup.Children.Add(m_tranlateTransform);

            return transformGroup;
        }

        /// <summary>
        /// Updates the transform group.
        /// </summary>
        private void UpdateTransformGroup()
        {
            // Returns until CreateTransformGroup has run. DisplayFieldOfView zeroes the rotation
            // right after calling this.
            if (m_tranlateTransform == null || m_rtArc == null)
            {
                return;
            }

            m_tranlateTransform.X = m_fieldOfViewMapItem.Width / 2;
            m_tranlateTransform.Y = m_fieldOfViewMapItem.Height / 2;
            m_rtArc.Angle = ((270 + Angle) - AngleOfView / 2) % 360;
        }

        private Point GetArcPoint(ArcPointLocation arcPointLocation)
        {
            double startAngle;
            switch (arcPointLocation)
            {
                case ArcPointLocation.Start:
                    // 270 points up on screen, where angles grow clockwise with y pointing down.
                    // Example: Angle 0, a 60-degree view and 100 px reach put the middle thumb at
                    // (0, -100) from centre and the start thumb at (-50, -86.6). The full angle is
                    // used, so zoom does not move the thumbs.
                    startAngle = (270 + (Angle - AngleOfView / 2)) % 360;
                    break;
                case ArcPointLocation.Middle:
                    startAngle = (270 + Angle) % 360;
                    break;
                case ArcPointLocation.End:
                    startAngle = (270 + Angle + AngleOfView / 2) % 360;
                    break;
                default:
                    startAngle = 0;
                    break;
            }

            var startAngleRadians = startAngle * Math.PI / 180;
            var computeCurrentDistance = ComputeCurrentDistance();

            var x = Math.Cos(startAngleRadians) * computeCurrentDistance;
            var y = Math.Sin(startAngleRadians) * computeCurrentDistance;

            x += m_fieldOfViewMapItem.ActualWidth / 2;
            y += m_fieldOfViewMapItem.ActualHeight / 2;

            return new Point(x, y);
        }

        private List<Point> GetArcPoints()
        {
            var startPoint = GetArcPoint(ArcPointLocation.Start);
            var middlePoint = GetArcPoint(ArcPointLocation.Middle);
            var endPoint = GetArcPoint(ArcPointLocation.End);

            return new List<Point> { startPoint, middlePoint, endPoint };
        }

        /// <summary>
        /// Initializes the thumbs.
        /// </summary>
        private void InitThumbs()
        {
            // One thumb per ArcPointLocation value; the enum's value order decides the thumb order
            // ArrangeOverride relies on.
            m_visualChildren = new VisualCollection(this);

            m_fieldOfViewArcThumbsPresenter.Clear();
            if (m_path != null)
            {
                foreach (ArcPointLocation arcPointLocation in Enum.GetValues(typeof(ArcPointLocation)))
                {
                    BuildArcThumbAdorner(arcPointLocation);
                }

                UpdateThumbsVisibility();
            }
        }

        /// <summary>
        /// Points come from Angle, AngleOfView and the current pixel reach, so they go stale when
        /// zoom level or distance change without a call here.
        /// </summary>
        private void RefreshArcPoints()
        {
            m_arcPoints = GetArcPoints();
        }

        /// <summary>
        /// Updates the FoV from pan and tilt.
        /// </summary>
        /// <param name="pan">The pan.</param>
        /// <param name="tilt">The tilt.</param>
        /// <param name="zoom"></param>
        private void UpdateFromCoordinates(double pan, double tilt, double zoom)
        {
            var previousPan = m_pan;
            var previousTilt = m_tilt;
            var previousZoom = m_zoom;

            // We do not display the animation while camera is moving
            if (m_inFoVAnimation)
            {
                // Device reports during the blink and the 2.2 s pause are dropped, not queued.
                return;
            }

            UpdateFovBrush();
            if (m_fieldOfViewMapItem.IsInDesignerMode && !ComputeFieldOfView)
            {
                m_fieldOfViewMapItem.Pan = pan;
                return;
            }

            var offsetFromFixedCamera = ComputeFieldOfView ? m_initialOffset : m_fieldOfViewMapItem.Offset;
            // This is the inverse of the pan in MovePtzToPixelCoordinates. Example: pan -60,
            // offset 100, hardware offset 10 give 390 % 360 = 30. Adding 360 first keeps the
            // result positive for pans down to -360.
            Angle = (360 + pan + offsetFromFixedCamera - m_fieldOfViewMapItem.HardwareOffset) % 360;

            // When the device reports a zero tilt after a move requested by the user,
            // the requested tilt is reversed and sent again.
            if (m_isLastUpdateByUser)
            {
                // The resend happens once, because the flag is cleared right after and a later
                // zero report is taken as it is.
                if (tilt.Equals(0) && !m_tilt.Equals(0))
                {
                    m_tilt *= -1;
                    OnPtzChanged();
                }

                m_isLastUpdateByUser = false;
            }

            m_fieldOfViewMapItem.IsReversed = tilt < 0;
            // A negative tilt marks the camera as reversed, and the magnitude is clamped to 0..90.
            m_fieldOfViewMapItem.Tilt = Math.Abs(tilt) > 90 ? 90 : Math.Abs(tilt);

            var angle = Math.Abs(m_fieldOfViewMapItem.Tilt * Math.PI / 180);
            // Ground distance is the altitude over the tangent of the tilt. Example: 5 m at 45
            // degrees gives 5 m. At 90 degrees it is near 0, and at 0 degrees it is huge and then
            // capped at MaxDistance.
            var distance = (m_fieldOfViewMapItem.Altitude) * Math.Tan(Math.PI / 2 - angle);

            // The FoV should not be longer than the max distance.
            if (distance > m_fieldOfViewMapItem.MaxDistance)
            {
                distance = m_fieldOfViewMapItem.MaxDistance;
            }

            m_distance = distance;

            var zoomValue = (double)1;
            // A zero zoom report is treated as 1.
            if (zoom != 0)
            {
                zoomValue = zoom;
            }

            m_fieldOfViewMapItem.Pan = pan;
            m_tilt = m_fieldOfViewMapItem.Tilt;
            m_pan = m_fieldOfViewMapItem.Pan;
            m_zoom = zoomValue;

            // Unchanged values skip the redraw. A changed Angle alone has already redrawn through
            // its setter.
            if (previousPan.Equals(m_pan) && previousTilt.Equals(m_tilt) && previousZoom.Equals(m_zoom))
            {
                return;
            }

            UpdateFieldOfView();
        }

        private void UpdateThumbsPosition()
        {
            // Only a selected adorner with at least one presenter asks its adorner layer to
            // re-place the adorners of this element.
            if (!m_isSelected)
            {
                return;
            }

            if (m_fieldOfViewArcThumbsPresenter == null)
            {
                return;
            }

            var item = m_fieldOfViewArcThumbsPresenter.FirstOrDefault();
            if (item == null)
            {
                return;
            }

            var layer = AdornerLayer.GetAdornerLayer(item);
            layer?.Update(this);
        }
        #endregion

        /// <summary>
        /// Per-shape scratch data. ActualPoints are vertex pixels, emptied when the shape is
        /// outside the wedge. BlockedAreaPoints are their ground projections at matching indexes,
        /// and Proximity stays 0 as filled here.
        /// </summary>
        private class FovShapePoints
        {
            public double Proximity { get; set; }

            public List<Point> ActualPoints { get; set; } = new List<Point>();

            public List<Point> BlockedAreaPoints { get; set; } = new List<Point>();
        }
    }
}
