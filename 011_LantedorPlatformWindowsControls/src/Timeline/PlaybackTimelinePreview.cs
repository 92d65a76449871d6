/*
 * Draws a compact WPF timeline preview that maps the span from BeginTime to EndTime linearly onto
 * the control's width. Sequences, events, blocking regions and tick marks each go on their own
 * visual layer. A presenter supplies the event lists and raises EventsReceived; received events
 * get their popup notifications wired to show or hide an overlay and are kept for later disposal.
 * ArrangeLayers clears and rebuilds all four layers and runs on every render-size change, while a
 * time zone change redraws only the ticks. The workspace and time zone service are taken once from
 * a monitor-context data context, and Dispose unwinds layers, events, presenter and subscriptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Lantedor.Diagnostics;
using Lantedor.Epsilon.Common.Interfaces.Monitors;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.PlaybackTimeline;
using Lantedor.Synergis.Common.Interfaces.Services;

namespace Lantedor.Platform.Windows.Controls.Timeline
{
    /// <summary>
    /// Multiplies a bound double by a factor passed as the converter parameter; for example value
    /// 200 with parameter "0.5" returns 100.
    /// </summary>
    [ValueConversion(typeof(double), typeof(double))]
    internal sealed class DoubleMultiplierConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double && parameter != null)
            {
                double valueToConvert = (double)value;
                // The parameter is parsed with the invariant culture so "0.5" reads the same in
                // every user locale; a parameter that is not a number makes double.Parse throw.
                double conversionFactor = double.Parse(parameter.ToString(), CultureInfo.InvariantCulture);
                return (valueToConvert * conversionFactor);
            }
            // Falls back to zero when the value is not a double or no parameter was given.
            return 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The conversion is one-way, so a binding that writes back through this converter
            // throws.
            throw new NotSupportedException();
        }
    }


    public sealed class EventApproachingEventArgs : EventArgs
    {
        public List<ITimelineEvent> Events { get; private set; }

        public EventApproachingEventArgs(List<ITimelineEvent> events)
        {
            Events = events;
        }
    }

    /// <summary>
    /// Payload of the presenter's EventsReceived; OnDataProvider_EventsReceived uses it to
    /// subscribe each event's popup and track it for disposal.
    /// </summary>
    public sealed class PlaybackEventReceivedEventArgs : EventArgs
    {
        public List<ITimelineEvent> Events { get; private set; }
        
        public PlaybackEventReceivedEventArgs(List<ITimelineEvent> events)
        {
            Events = events;
        }
    }

    /// <summary>
    /// Carries the Guid of the source whose events were cleared together with those events.
    /// </summary>
    public sealed class PlaybackEventsClearedEventArgs : EventArgs
    {
        public Guid Source { get; private set; }
        public IList<ITimelineEvent> Events { get; private set; }

        public PlaybackEventsClearedEventArgs(Guid source, IList<ITimelineEvent> events)
        {
            Source = source;
            Events = events;
        }
    }

    /// <summary>
    /// Carries the start and end of a seeked time range.
    /// </summary>
    public sealed class PlaybackEventsSeekedEventArgs : EventArgs
    {
        public DateTime StartTime { get; private set; }
        public DateTime EndTime { get; private set; }

        public PlaybackEventsSeekedEventArgs(DateTime start, DateTime end)
        {
            StartTime = start;
            EndTime = end;
        }
    }

    /// <summary>
    /// Preview version of the timeline
    /// </summary>
    public partial class PlaybackTimelinePreview : UserControl, IDisposable
    {
        /// <summary>
        /// Minimum pixel gap wanted between ticks; UpdateTickSpacing turns it into milliseconds for
        /// the current span and width.
        /// </summary>
        private const int TICK_SPACING = 10;
        /// <summary>
        /// Updated on every mouse move with the cursor's x position, so bindings can follow the
        /// pointer.
        /// </summary>
        public static readonly DependencyProperty PointedCenterOffsetProperty = DependencyProperty.Register("PointedCenterOffset", typeof(double), typeof(PlaybackTimelinePreview), new PropertyMetadata(0.0));
        /// <summary>
        /// Updated on every mouse move with the time under the cursor, computed by GetPosFromX.
        /// </summary>
        public static readonly DependencyProperty PointedTimeProperty = DependencyProperty.Register("PointedTime", typeof(DateTime), typeof(PlaybackTimelinePreview), new PropertyMetadata(DateTime.MinValue));
        #region Private Fields

        /// <summary>
        /// Supplies the Sequences, Events and Blocking lists read by the Arrange methods; Dispose
        /// sets it to null.
        /// </summary>
        private PlaybackTimelinePresenter m_presenter = new PlaybackTimelinePresenter();
        /// <summary>
        /// Events received from the presenter, kept so their popup handlers can be removed and they
        /// can be disposed; entries are removed as DisposeEvents handles them.
        /// </summary>
        private readonly List<ITimelineEvent> m_lstCleanupEvents = new List<ITimelineEvent>();
        /// <summary>
        /// Backing field for BeginTime; GetXFromPos reads the fields directly rather than the
        /// properties.
        /// </summary>
        private DateTime m_dtBeginTime;
        private DateTime m_dtEndTime;
        /// <summary>
        /// Chosen afresh by UpdateTickSpacing at each ArrangeTicks and read for spacing and
        /// major-tick frequency.
        /// </summary>
        private TickInterval m_tickInterval;
        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public PlaybackTimelinePreview()
        {
            InitializeComponent();
            // Subscribes to the presenter before any events can arrive, so none miss their popup
            // wiring.
            InitializeDataProvider();
            // The data context supplies the workspace and time zone service, which are not
            // available at construction.
            DataContextChanged += OnDataContextChanged;
            // Paired with the RemoveInstance call in the finalizer.
            MemoryProfiler.AddInstance(this);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Arrange all the layers
        /// </summary>
        public void ArrangeLayers()
        {
            // Each step clears its own layer before rebuilding from the presenter, so calling this
            // repeatedly does not duplicate visuals.
            ArrangeSequences();
            ArrangeTicks();
            ArrangeEvents();
            ArrangeBlocking();
        }

        #endregion

        #region Private Methods

        private void InitializeDataProvider()
        {
            SubscribeDataProvider();
        }

        private void SubscribeDataProvider()
        {
            m_presenter.EventsReceived += OnDataProvider_EventsReceived;
        }

        private void UnsubscribeDataProvider()
        {
            m_presenter.EventsReceived -= OnDataProvider_EventsReceived;
        }

        private void SubscribeTimeZoneService()
        {
            // Called from OnDataContextChanged once the service is resolved; with no service
            // nothing is subscribed.
            if (TimeZoneService != null)
            {
                TimeZoneService.Modified += OnServiceTimeZone_Modified;
            }
        }

        private void UnsubscribeTimeZoneService()
        {
            if (TimeZoneService != null)
            {
                TimeZoneService.Modified -= OnServiceTimeZone_Modified;
            }
        }

        private void ArrangeSequences()
        {
            // InsertEvent picks the target layer from each event through GetVisualsLayer, so an
            // item in Sequences that is a blocking event lands on the blocking layer, which this
            // clear does not touch.
            m_layerSequences.Clear();
            foreach (ITimelineEvent sequence in m_presenter.Sequences)
            {
                InsertEvent(sequence);
            }
        }

        private void ArrangeEvents()
        {
            m_layerEvents.Clear();
            foreach (ITimelineEvent evt in m_presenter.Events)
            {
                InsertEvent(evt);
            }
        }

        private void ArrangeBlocking()
        {
            m_layerBlocking.Clear();
            foreach (ITimelineEvent evt in m_presenter.Blocking)
            {
                InsertEvent(evt);
            }
        }

        /// <summary>
        /// Builds one DrawingVisual holding the dotted border lines, a light gradient over the top
        /// 40% of the height and a pair of tick marks for each interval step.
        /// </summary>
        private void ArrangeTicks()
        {
            m_layerTicks.Clear();

            DrawingVisual visual = new DrawingVisual();
            DrawingContext dc = visual.RenderOpen();

            var gridLineColor = Colors.DarkGray;
            // Alpha 102 of 255 makes the grid lines about 40% opaque.
            gridLineColor.A = 102; // Opacity 40% on a 0-255 scale

            // Lines surrounding the timeline.
            Pen linePen = new Pen(new SolidColorBrush(gridLineColor), ActualHeight * 0.045);
            linePen.DashStyle = DashStyles.Dot;
            // The two dotted lines run along the top edge and along the bottom of the canvas; pen
            // thickness is 4.5% of the control height.
            dc.DrawLine(linePen, new Point(0, 0), new Point(ActualWidth, 0));
            dc.DrawLine(linePen, new Point(0, InternalHeight), new Point(ActualWidth, InternalHeight));
            // Gradient runs from transparent at the bottom of the band to a faint white at its
            // top.
            LinearGradientBrush brush = new LinearGradientBrush(Color.FromArgb(0, 255, 255, 255), Color.FromArgb(92, 255, 255, 255),
                new Point(0, 1), new Point(0, 0));
            dc.DrawRectangle(brush, null, new Rect(new Point(0, 0), new Point(ActualWidth, ActualHeight * (40.0 / 100))));

            // Must run before the flags below, which read the interval it picks.
            UpdateTickSpacing();

            // Flags mark intervals under 200 ms, 10 s, 10 min and 4 h; each false flag adds the
            // next larger time unit of BeginTime to the offset below.
            bool MsTimeTick = m_tickInterval.MilliSec < 200;
            bool SecondTimeTick = m_tickInterval.MilliSec < 10000;
            bool MinuteTimeTick = m_tickInterval.MilliSec < 600000;
            bool HourTimeTick = m_tickInterval.MilliSec < 14400000;
            // The offset measures BeginTime from the start of a larger unit, so ticks land on
            // round times. With a 60000 ms interval and BeginTime 10:17:30.250 the offset is 250 +
            // 30*1000 + 17*60000 = 1050250 ms, so tick 0 is 10:00:00, tick 17 is 10:17:00 and tick
            // 18 at 10:18:00 is the first one drawn.
            long msFromMidnight = BeginTime.Millisecond;
            if (!MsTimeTick) msFromMidnight += BeginTime.Second * 1000;
            if (!SecondTimeTick) msFromMidnight += BeginTime.Minute * 60000;
            if (!MinuteTimeTick) msFromMidnight += BeginTime.Hour * 3600000;
            if (!HourTimeTick) msFromMidnight += BeginTime.Day * 86400000L;

            DateTimeFormatInfo info = CultureInfo.CurrentCulture.DateTimeFormat;
            string format = info.ShortTimePattern;
            if (HourTimeTick && !MinuteTimeTick && !SecondTimeTick)
            {
                format = info.AMDesignator != string.Empty ? "h tt" : "HH";
            }
            else if (HourTimeTick && MinuteTimeTick && !SecondTimeTick)
            {
                format = info.AMDesignator != string.Empty ? "h:mm" : "HH:mm";
            }
            else if (HourTimeTick && MinuteTimeTick && SecondTimeTick)
            {
                format = info.AMDesignator != string.Empty ? "h:mm:ss" : "HH:mm:ss";
            }


            TimeSpan ts = EndTime - BeginTime;
            // Adding the offset widens the count so ticks reach EndTime even though counting
            // starts before BeginTime.
            double divisions = (ts.TotalMilliseconds + msFromMidnight) / m_tickInterval.MilliSec; // number of rectangles

            for (int i = 0; i <= divisions; ++i)
            {
                DateTime tick = BeginTime + TimeSpan.FromMilliseconds((long)i * m_tickInterval.MilliSec - msFromMidnight);
                double x = GetXFromPos(tick);
                // Minor ticks are 11% of the control height and major ticks 22%; a MajorTick of
                // zero means no major ticks and keeps the modulo from dividing by zero.
                double tickHeight = ActualHeight * (11 / 100.0);

                if ((m_tickInterval.MajorTick != 0) && (i % m_tickInterval.MajorTick == 0))
                {
                    tickHeight = ActualHeight * (22 / 100.0);
                }
                // Index 0 and every tick left of the visible area are skipped; each tick is drawn
                // twice, hanging from the top edge and rising from the canvas bottom.
                if (i > 0 && x >= 0)
                {
                    dc.DrawLine(new Pen(new SolidColorBrush(Colors.Gray), 1), new Point(x, 0), new Point(x, 0 + tickHeight));
                    dc.DrawLine(new Pen(new SolidColorBrush(Colors.Gray), 1), new Point(x, InternalHeight - tickHeight), new Point(x, InternalHeight));
                }
            }

            // The drawing context must be closed to commit its content before the visual is added
            // to the layer.
            dc.Close();

            m_layerTicks.AddChild(visual);
        }

        private void DisposeEvents()
        {
            DisposeEvents(null);
        }

        /// <summary>
        /// A null type disposes every tracked event; otherwise only events whose runtime type
        /// equals the given type exactly, not subclasses.
        /// </summary>
        private void DisposeEvents(Type type)
        {
            // Iterates over a copy because matching entries are removed from the list inside the
            // loop.
            foreach (ITimelineEvent evt in m_lstCleanupEvents.ToArray())
            {
                if (type == null || evt.GetType() == type)
                {
                    UnsubscribeEvent(evt);
                    evt.Dispose();
                    m_lstCleanupEvents.Remove(evt);
                }
            }
        }


        /// <summary>
        /// Convert a x coordinate to a time in the current interval
        /// </summary>
        /// <param name="nX">X coordonates</param>
        /// <returns>Time in the interval represented by the x coordinate</returns>
        private DateTime GetPosFromX(double nX)
        {
            // Inverse of GetXFromPos, but scaled by the canvas width: with 10:00 to 11:00 over 600
            // px, x 150 gives 150 * 3600000 / 600 = 900000 ms, so 10:15.
            DateTime startTime = BeginTime;
            TimeSpan interval = EndTime - startTime;

            DateTime dt = startTime + new TimeSpan(0, 0, 0, 0, (int)(nX * interval.TotalMilliseconds / InternalWidth));

            return dt;
        }

        /// <summary>
        /// Convert a time to a x coordinate in the preview.
        /// </summary>
        /// <param name="dtPos">DateTime in the preview</param>
        /// <returns>X position generated by the date time</returns>
        private double GetXFromPos(DateTime dtPos)
        {
            // A zero-length span would divide by zero below, so every time maps to x 0.
            if (m_dtEndTime == m_dtBeginTime) return 0;

            TimeSpan beginFromPos = dtPos - m_dtBeginTime;
            TimeSpan beginFromEnd = m_dtEndTime - m_dtBeginTime;

            // Times outside the span give negative x or x beyond the width; with 10:00 to 11:00
            // over 600 px, 10:30 maps to 300.
            double nX = beginFromPos.TotalMilliseconds * ActualWidth / beginFromEnd.TotalMilliseconds;

            return nX;
        }

        private void InsertEvent(ITimelineEvent timelineEvent)
        {
            // detect if its a sequence
            bool isSequence = PlaybackTimelinePresenter.IsSequence(timelineEvent);

            // Events start as a 3 px strip spanning the canvas height at their time; sequences are
            // widened below to cover their duration.
            Rect locationWithEventSize = new Rect(0, 0, 3, InternalHeight);

            // event is the first event
            locationWithEventSize.X = GetXFromPos(timelineEvent.EventTime);
            if (isSequence)
            {
                // Width never goes negative, even when the end maps left of the start.
                locationWithEventSize.Width = Math.Max(0, GetXFromPos(timelineEvent.EventTime + timelineEvent.Duration) - locationWithEventSize.Left);
            }

            double eventPosX = locationWithEventSize.X;
            // Clips an item that starts left of the view but reaches into it: x -40 with width 100
            // becomes x 0 with width 60; items that lie fully left keep their negative x.
            if (eventPosX < 0 && locationWithEventSize.Width + eventPosX >= 0)
            {
                locationWithEventSize.Width += eventPosX;
                locationWithEventSize.X = 0;
                eventPosX = 0;
            }

            // The event builds its own visual from the slot and the milliseconds-per-pixel factor;
            // with no info or no visual nothing is drawn.
            VisualInfo graphicVisualInfo = timelineEvent.GetVisual(locationWithEventSize, ConversionFactor);
            if (graphicVisualInfo == null) return;

            Visual visualElement = graphicVisualInfo.Visual;
            if (visualElement == null) return;

            // A specific size from the event wins; otherwise the width is read from the visual's
            // Width property.
            double graphicWidth = graphicVisualInfo.IsSpecificSize ? graphicVisualInfo.Size.Width : (double)visualElement.GetValue(WidthProperty);





            // Left puts the graphic wholly left of the event point, Center centres it on the
            // point, and any other alignment keeps its left edge on the point.
            switch (graphicVisualInfo.AlignmentX)
            {
                case AlignmentX.Left:
                    eventPosX -= graphicWidth;
                    break;
                case AlignmentX.Center:
                    eventPosX -= graphicWidth / 2;
                    break;
            }



            double graphicHeight = 0; // Initial value
            graphicHeight = graphicVisualInfo.IsSpecificSize ? graphicVisualInfo.Size.Height : (double)visualElement.GetValue(HeightProperty);





            double graphicPositionY = 0; // Initial value
            // Top alignment, or any case not listed, leaves the graphic at the top of the canvas.
            switch (graphicVisualInfo.AlignmentY)
            {
                case AlignmentY.Center:
                    graphicPositionY = InternalHeight / 2 - graphicHeight / 2;
                    break;

                case AlignmentY.Bottom:
                    graphicPositionY = InternalHeight - graphicHeight;
                    break;
            }

            // Position is given as Canvas attached properties on the visual itself.
            visualElement.SetValue(Canvas.LeftProperty, eventPosX);
            visualElement.SetValue(Canvas.TopProperty, graphicPositionY);

            // Insertion goes to the layer matching the event kind, not the layer being rebuilt by
            // the caller.
            VisualsLayer visualsLayer = GetVisualsLayer(timelineEvent);
            visualsLayer.AddChild(visualElement);
        }

        private VisualsLayer GetVisualsLayer(ITimelineEvent timelineEvent)
        {
            // Blocking is checked first, so an event that is both blocking and a sequence goes to
            // the blocking layer.
            if (PlaybackTimelinePresenter.IsBlockingEvent(timelineEvent))
                return m_layerBlocking;
            if (PlaybackTimelinePresenter.IsSequence(timelineEvent))
                return m_layerSequences;

            return m_layerEvents;
        }

        private void UpdateTickSpacing()
        {
            TimeSpan displayInterval = (EndTime - BeginTime);
            Double timelineTickSpacing = TICK_SPACING; // 10 is the default tick spacing width, in pixels.
            // Milliseconds covered by 10 px over the width less 2 px; a one-hour span on a 602 px
            // control gives 10 * 3600000 / 600 = 60000.
            Double msMagnitude = timelineTickSpacing * displayInterval.TotalMilliseconds / (ActualWidth - (2 * 1));

            List<TickInterval> tickIntervals = PlaybackTimeline.TickIntervals;

            // Picks the first table entry, in index order, whose MilliSec is strictly greater than
            // that magnitude, and the last entry when none is.
            for (int i = 0; i < tickIntervals.Count; i++)
            {
                if (i < (tickIntervals.Count - 1))
                {
                    if (msMagnitude < tickIntervals[i].MilliSec)
                    {
                        m_tickInterval = tickIntervals[i];
                        return;
                    }
                    if (msMagnitude >= tickIntervals[i].MilliSec)
                    {
                        if (msMagnitude < tickIntervals[i + 1].MilliSec)
                        {
                            m_tickInterval = tickIntervals[i + 1];
                            return;
                        }
                    }
                }
                else
                {
                    m_tickInterval = tickIntervals[i];
                    return;
                }
            }
        }
        #endregion

        #region Protected Methods

        /// <inheritdoc />
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // Every layer is rebuilt on resize because all positions and tick heights depend on
            // the actual width and height.
            ArrangeLayers();
        }

        #endregion

        #region Popups

        /// <summary>
        /// Each event tracked in m_lstCleanupEvents is subscribed here and unsubscribed in
        /// DisposeEvents.
        /// </summary>
        private void SubscribeEvent(ITimelineEvent timelineEvent)
        {
            if (timelineEvent != null)
            {
                timelineEvent.Popup += OnPlaybackEvent_Popup;
            }
        }

        private void UnsubscribeEvent(ITimelineEvent timelineEvent)
        {
            if (timelineEvent != null)
            {
                timelineEvent.Popup -= OnPlaybackEvent_Popup;
            }
        }

        /// <summary>
        /// Displays metadata overlays.
        /// </summary>
        private void ShowPopup(ITimelineEvent timelineEvent)
        {
            if (timelineEvent == null) throw new ArgumentNullException();

            // The popup content is built anew from the event on each show, and the grid is cleared
            // so only one item is displayed.
            UIElement popupContent = timelineEvent.GetPopupContent(Workspace);
            m_gridPopup.Children.Clear();
            m_gridPopup.Children.Add(popupContent);

            var X = GetXFromPos(timelineEvent.EventTime);
            // Events left of the visible span anchor the popup at the left edge.
            if (X < 0)
            {
                X = 0;
            }
            m_popup.Focusable = false;
            // StaysOpen keeps the popup up on outside clicks; it closes when the event reports it
            // hidden or the control loses focus.
            m_popup.StaysOpen = true;
            m_popup.PlacementTarget = m_border;
            // Placed at the event's x relative to the border and raised by the popup's last
            // measured height so it sits above the timeline.
            m_popup.PlacementRectangle = new Rect(X, -m_popup.ActualHeight, 0, 0);
            m_popup.IsOpen = true;
        }

        private void HidePopup()
        {
            m_popup.IsOpen = false;
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            HidePopup();
        }
        #endregion Popups ---------------------------------------------------------------------------------------------

        #region Event Handlers

        private void OnCanvasMouseMove(
           object sender,
           MouseEventArgs e)
        {
            // Position is taken relative to the whole control, and both dependency properties are
            // updated from it.
            var point = e.GetPosition(this);
            PointedTime = GetPosFromX(point.X);
            PointedCenterOffset = point.X;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Get Timezone service from monitors context if it was not gotten from Workspace service
            var monitorsContext = DataContext as IMonitorContext;
            // The Workspace null check makes this run only for the first context carrying a
            // workspace; later data context changes keep the original workspace and service.
            if (monitorsContext != null && monitorsContext.Workspace != null && Workspace == null)
            {
                Workspace = monitorsContext.Workspace;
                // The workspace is cast to a second workspace interface to reach its service
                // container.
                TimeZoneService = ((global::Lantedor.Workspace.IWorkspace)monitorsContext.Workspace).Services.Get<ITimeZoneService>();
                SubscribeTimeZoneService();
            }
        }

        private void OnPlaybackEvent_Popup(object sender, PopupEventArgs e)
        {
            // Only notifications raised by timeline events are acted on; IsVisible chooses between
            // showing and hiding.
            var timelineEvent = sender as ITimelineEvent;
            if (timelineEvent != null)
            {
                if (e.IsVisible)
                {
                    ShowPopup(timelineEvent);
                }
                else
                {
                    HidePopup();
                }
            }
        }

        private void OnDataProvider_EventsReceived(object sender, PlaybackEventReceivedEventArgs e)
        {
            // An event received twice is subscribed and listed twice, and the disposal loop visits
            // each copy, so both handlers are removed.
            foreach (ITimelineEvent timelineEvent in e.Events)
            {
                SubscribeEvent(timelineEvent);
                m_lstCleanupEvents.Add(timelineEvent);
            }
        }

        private void OnServiceTimeZone_Modified(object sender, EventArgs e)
        {
            // Only the tick layer is redrawn here on a time zone change.
            ArrangeTicks();
        }

        #endregion

        #region IDisposable Implementation 

        protected virtual void Dispose(bool disposing)
        {
            // With disposing false, as from the finalizer, nothing is released here.
            if (disposing)
            {
                // Dispose layers
                foreach (VisualsLayer layer in Layers)
                {
                    if (layer != null)
                    {
                        layer.Dispose();
                    }
                }

                // Dispose events
                DisposeEvents();

                // Assign to null data providers
                if (m_presenter != null)
                {
                    // Unsubscribes before disposing the presenter, then nulls it so a second
                    // Dispose skips this block.
                    UnsubscribeDataProvider();
                    m_presenter.Dispose();
                    m_presenter = null;
                }

                if (TimeZoneService != null)
                {
                    UnsubscribeTimeZoneService();
                    TimeZoneService = null;
                }

                // Detaching this handler means a later data context change can no longer
                // resubscribe the time zone service.
                DataContextChanged -= OnDataContextChanged;
            }
        }

        #endregion IDisposable Implementation -------------------------------------------------------------------------
        #region Properties Definition

        /// <summary>
        /// Assigning this property directly does not subscribe to Modified; only
        /// OnDataContextChanged does that.
        /// </summary>
        public ITimeZoneService TimeZoneService { get; set; }
        private global::Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; set; }

        public PlaybackTimelinePresenter DataProvider => m_presenter;

        /// <summary>
        /// Beginning time(left) of the timeline.
        /// </summary>
        public DateTime BeginTime
        {
            get { return m_dtBeginTime; }
            set { m_dtBeginTime = value; }
        }

        /// <summary>
        /// End time (right) of the timeline.
        /// </summary>
        public DateTime EndTime
        {
            get { return m_dtEndTime; }
            set { m_dtEndTime = value; }
        }

        private IEnumerable<VisualsLayer> Layers
        {
            get
            {
                // A new list is built on each call, and Dispose null-checks each entry.
                return new List<VisualsLayer>() { m_layerEvents, m_layerSequences, m_layerTicks, m_layerBlocking };
            }
        }

        /// <summary>
        /// Conversion factor calculated from the size (width) of the timeline's container and the size
        /// of the requested time frame. e.g. (EndTime - BeginTime).
        /// </summary>
        internal double ConversionFactor
        {
            get
            {
                // A zero width returns 1 instead of dividing by zero; otherwise this is
                // milliseconds per pixel, for example one hour over 600 px gives 6000.
                if (this.ActualWidth == 0) return 1;

                return (this.EndTime - this.BeginTime).TotalMilliseconds / this.ActualWidth;
            }
        }

        /// <summary>
        /// Gets the actual height of the timeline's available display area.
        /// </summary>
        private Double InternalHeight => m_canvas.ActualHeight;

        /// <summary>
        /// Used only by GetPosFromX, whereas GetXFromPos scales by the control's own width.
        /// </summary>
        private Double InternalWidth => m_canvas.ActualWidth;

        /// <summary>
        /// Gets or sets the pointed center offset.
        /// </summary>
        public Double PointedCenterOffset
        {
            get { return (double)GetValue(PointedCenterOffsetProperty); }
            set { SetValue(PointedCenterOffsetProperty, value); }
        }

        /// <summary>
        /// Gets or sets the pointed time.
        /// </summary>
        public DateTime PointedTime
        {
            get { return (DateTime)GetValue(PointedTimeProperty); }
            set { SetValue(PointedTimeProperty, value); }
        }

        #endregion Properties Definition ------------------------------------------------------------------------------
        #region Destructors

        /// <summary>
        /// Destructor
        /// </summary>
        ~PlaybackTimelinePreview()
        {
            // Passing false leaves managed resources alone during finalization; the instance is
            // then removed from the memory profiler.
            Dispose(false);
            // Uninstrument to memory profiler
            MemoryProfiler.RemoveInstance(this);
        }

        #endregion Destructors ----------------------------------------------------------------------------------------

        #region IDisposable Members

        /// <summary>
        /// Dispose this instance
        /// </summary>
        public void Dispose()
        {
            // Releases managed resources; the instance is removed from the memory profiler only in
            // the finalizer.
            Dispose(true);
        }

        #endregion IDisposable Members --------------------------------------------------------------------------------
    }
}
