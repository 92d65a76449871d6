/*
 * Popup body for a bookmark: shows its text and the event time converted to a chosen time zone.
 * Initialize either takes a BookmarkEvent and converts through the camera's time zone, or takes
 * the time, text, camera and optional time zone directly. Either way it writes Value, Message and
 * Timestamp for the bindings. The constructor swaps the image for a vector shape when the compact
 * feature set is active.
 */
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.PlaybackTimeline;
using Lantedor.Utils;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.Timeline.Events
{
    /// <summary>
    /// Interaction logic for BookmarkPopupCtl.xaml
    /// </summary>
    public partial class BookmarkPopupCtl : UserControl
    {
        #region Properties

        #region Value Property

        /// <summary>
        /// Dependency property for <see cref="Value"/>
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(string), typeof(BookmarkPopupCtl));

        #endregion

        #region Message Property

        /// <summary>
        /// Dependency property for <see cref="Message"/>
        /// </summary>
        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register("Message", typeof(string), typeof(BookmarkPopupCtl));

        #endregion

        #region Timestamp Property

        /// <summary>
        /// Dependency property for <see cref="Timestamp"/>
        /// </summary>
        public static readonly DependencyProperty TimestampProperty =
            DependencyProperty.Register("Timestamp", typeof(string), typeof(BookmarkPopupCtl));

        #endregion

        #region Event Property

        public string Value
        {
            get
            {
                return (string)GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }

        public string Message
        {
            get
            {
                return (string)GetValue(MessageProperty);
            }
            set
            {
                SetValue(MessageProperty, value);
            }
        }

        public string Timestamp
        {
            get
            {
                return (string)GetValue(TimestampProperty);
            }
            set
            {
                SetValue(TimestampProperty, value);
            }
        }

        #endregion

        #endregion

        #region Methods

        #region Constructor

        public BookmarkPopupCtl()
        {
            InitializeComponent();
            // Checked only once, at construction; a later change of the flag does not update an
            // existing popup.
            if (Synergis.Windows.Data.FeatureManager.FeatureAvailabilityManager.IsSecurityCenterCompact)
            {
                m_image.Visibility = Visibility.Collapsed;
                m_shape.Visibility = Visibility.Visible;
            }
        }

        #endregion

        public void Initialize(IWorkspace workspace, BookmarkEvent playbackEvent)
        {
            // Passing a null time zone makes the other overload convert by camera.
            Initialize(workspace, playbackEvent.EventTime, playbackEvent.Notes, playbackEvent.Camera, null);
        }

        public void Initialize(IWorkspace workspace, DateTime eventTime, string text, Guid cameraId, TimeZoneInfo timeZone)
        {
            // Conversion order: an explicit timeZone wins. Without one, the camera's zone is used
            // if cameraId is not Guid.Empty. With no workspace, no ITimeZoneService, or neither a
            // zone nor a camera, the time is shown as given.
            DateTime tsEvent = eventTime;
            if (workspace != null)
            {
                var tzSrv = workspace.Services.Get<Synergis.Common.Interfaces.Services.ITimeZoneService>();
                if (tzSrv != null)
                {
                    if (timeZone == null)
                    {
                        if (cameraId != Guid.Empty)
                        {
                            tsEvent = tzSrv.ConvertTimeToLocal(eventTime, cameraId);
                        }
                    }
                    else
                    {
                        tsEvent = tzSrv.ConvertTimeToLocal(eventTime, timeZone);
                    }
                }
            }
            string stmsgts = tsEvent.ToShortTimeStringEx(CultureInfo.CurrentCulture);
            // Value combines both, so text Gate left open with a formatted time of 14:05 gives
            // Gate left open (14:05). Timestamp holds the bare time with no parentheses.
            Value = string.Format("{0} ({1})", text, stmsgts);
            Message = text;
            Timestamp = string.Format("{0}", stmsgts);


        }
        #endregion
    }
}
